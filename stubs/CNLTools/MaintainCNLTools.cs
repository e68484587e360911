// Stand-in for the legacy grammar's CNLTools (namespace Maintain.Lordario.CNL), the one that
// Maintain.Maintainer calls: its tables are lost like the current grammar's, so it reads the same
// core sentence forms as Lordario.CNL.CNLTools (CNLTools.cs), made with the legacy grammar's factory.
using System;

namespace Maintain.Lordario.CNL
{
    public class CNLTools : global::Lordario.CNL.CNLTools
    {
        public CNLTools(Type factory) : base(factory) { }
    }
}
