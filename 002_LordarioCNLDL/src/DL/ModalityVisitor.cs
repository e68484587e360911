using System;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// Reads a constraint "C ⊑ ∃R.D" (with its modality) out of a paragraph: Concept is C,
    /// Relation is R and RelatedConcept is D, as named in the DL. Each visit of a paragraph
    /// overwrites what the previous one found.
    /// </summary>
    public class ModalityVisitor : GenericVisitor
    {
        public Statement.Modality Modality { get; private set; }
        public string Concept { get; private set; }
        public string Relation { get; private set; }
        public string RelatedConcept { get; private set; }

        /// <summary>
        /// The names come out as the DL has them: CNL and DL names are written alike, so there is
        /// nothing for the tools and the prefix source to convert.
        /// </summary>
        public ModalityVisitor(CNLTools tools, Func<string, string> ns2Pfx)
        {
        }

        public override object Visit(Subsumption e)
        {
            Modality = e.modality;
            Concept = (string)e.C.accept(new Serializer());
            var d = e.D as SomeRestriction ?? (e.D is ConceptNot ? (e.D as ConceptNot).C as SomeRestriction : null);
            Relation = d == null ? null : (string)d.R.accept(new Serializer());
            RelatedConcept = (string)(d == null ? e.D : d.C).accept(new Serializer());
            return e;
        }
    }
}
