using Tools;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// An annotation of a subject (a name, or a statement in DL text), of the given kind: property,
    /// value and language.
    /// </summary>
    [StatementAttr(StatementType.Informational)]
    public class DLAnnotationAxiom : Statement
    {
        public string subject;
        public string subjKind;
        public string annotName;
        public string value;
        public string language;

        public DLAnnotationAxiom(Parser yyp) : base(yyp) { }
    }
}

namespace Lordario.CNL.DL
{
    /// <summary>What a statement says: how the uploader (035) sorts statements into packages.</summary>
    public enum StatementType { ConceptDescription, Axiom, MemberList, Rule, Informational }

    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = true)]
    public class StatementAttr : System.Attribute
    {
        public StatementType type;

        public StatementAttr(StatementType type) { this.type = type; }
    }

    /// <summary>A comment of a text: informational, no knowledge.</summary>
    [StatementAttr(StatementType.Informational)]
    public class Annotation : Statement
    {
        public string txt;

        public Annotation(Parser yyp) : base(yyp) { }
    }
}
