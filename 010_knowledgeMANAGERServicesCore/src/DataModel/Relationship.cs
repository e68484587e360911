/*
 * Holds a relationship's id, type name, kind and member terms. The constructor copies the given
 * set into a new list, or leaves Members null when the set is null.
 */
using Cake.Engine;
using System.Collections.Generic;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class Relationship
    {
        public Relationship(int Id, string TypeName, string Kind, HashSet<Term> Members)
        {
            this.Id = Id;
            this.TypeName = TypeName;
            this.Kind = Kind;
            this.Members = Members != null ? Members.ToList() : null;
        }

        public int Id { get; set; }

        public string TypeName { get; set; }

        public string Kind { get; set; }

        public List<Term> Members { get; set; }
    }
}
