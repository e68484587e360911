// Stand-in for the CNL engine's annotation manager as the ontology editor (023/025) reads it (part
// of the CNLTools stand-in, see CNLTools.cs): the annotations by subject.
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.CNL;
using Lordario.CNL.DL;

namespace Lordario.CNL
{
    public partial class AnnotationManager
    {
        /// <summary>The annotations of each annotated subject.</summary>
        public Dictionary<string, List<W3CAnnotation>> AnnotatedElements
        {
            get
            {
                var d = new Dictionary<string, List<W3CAnnotation>>();
                foreach (var e in entries)
                {
                    List<W3CAnnotation> l;
                    if (!d.TryGetValue(e.Item1, out l)) d[e.Item1] = l = new List<W3CAnnotation>();
                    l.Add(e.Item3);
                }
                return d;
            }
        }
    }
}
