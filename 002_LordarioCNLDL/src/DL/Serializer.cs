/*
 * Turns a parsed DL tree back into DL text through visitor dispatch. Serialize walks a paragraph's
 * statements, and each statement's Visit builds its text by calling S on its children. S goes
 * through the child's accept and back into the matching Visit here, so the recursion follows the
 * shape of the tree. Statement visits pass their text through Modal, which adds the modality
 * symbol. Concept visits pass their operands through P, which brackets conjunctions and
 * disjunctions so nesting survives the round to text. The class keeps no instance state, so one
 * instance can serialise any number of paragraphs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// Writes a DL tree as DL text, one statement a line: "cat ⊑ animal", "cat ⊑ ∃likes.mouse",
    /// "cat(Tom)", "likes(Tom, Jerry)", "Tom = Thomas", "cat ⊓ dog ⊑ ⊥"; a modal statement starts
    /// with its operator ("□ cat ⊑ animal"). Compound concepts are parenthesised.
    /// </summary>
    public class Serializer : GenericVisitor
    {
        /// <summary>
        /// The IS entry is empty, and Modal tests that length to write plain statements with no
        /// prefix and no leading space. A modality missing from this table makes Modal throw
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<Statement.Modality, string> ModalitySymbols = new Dictionary<Statement.Modality, string>
        {
            { Statement.Modality.IS, "" }, { Statement.Modality.NEC, "□" }, { Statement.Modality.PROB, "◊" },
            { Statement.Modality.POS, "◊◊" }, { Statement.Modality.NOTNEC, "~□" }, { Statement.Modality.NOTPROB, "~◊" },
            { Statement.Modality.NOTPOS, "~◊◊" },
        };

        /// <summary>The paragraph's statements each on its own line; lineEnds also ends the last one.</summary>
        public string Serialize(Paragraph p, bool lineEnds)
        {
            // Separators go before every statement but the first, so two statements with lineEnds
            // give "a\r\nb\r\n" and without it "a\r\nb". An empty paragraph gives "" either way.
            var sb = new StringBuilder();
            foreach (var s in p.Statements)
            {
                if (sb.Length > 0) sb.Append("\r\n");
                sb.Append(S(s));
            }
            if (lineEnds && sb.Length > 0) sb.Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// The cast holds because every override in this class returns a string. A child with no
        /// override of its own falls to Visit(Node) and yields its yytext.
        /// </summary>
        string S(Node n) { return (string)n.accept(this); }

        string List(IEnumerable<Node> nodes, string sep) { return string.Join(sep, nodes.Select(S)); }

        string Modal(Statement s, string text)
        {
            // A non-empty symbol is followed by one space, for example "□ cat ⊑ animal".
            var sym = ModalitySymbols[s.modality];
            return sym.Length == 0 ? text : sym + " " + text;
        }

        /// <summary>Puts parentheses round a compound concept.</summary>
        string P(Node n)
        {
            // Only ConceptAnd and ConceptOr are bracketed, because negation and restrictions
            // already bind tightly. So ¬(cat ⊓ dog) keeps its brackets, while ¬∃likes.mouse needs
            // none.
            var t = S(n);
            return n is ConceptAnd || n is ConceptOr ? "(" + t + ")" : t;
        }

        public override object Visit(Node e) { return e.yytext; }
        /// <summary>
        /// A nested paragraph never gets a trailing line end, so the caller controls the final
        /// newline.
        /// </summary>
        public override object Visit(Paragraph e) { return Serialize(e, false); }

        /// <summary>
        /// Both sides go through S, not P, so a top-level conjunction stays unbracketed, as in "cat
        /// ⊓ dog ⊑ ⊥".
        /// </summary>
        public override object Visit(Subsumption e) { return Modal(e, S(e.C) + " ⊑ " + S(e.D)); }
        public override object Visit(Equivalence e) { return Modal(e, List(e.Equivalents, " ≡ ")); }
        public override object Visit(Disjoint e) { return Modal(e, "disjoint(" + List(e.Disjoints, ", ") + ")"); }
        public override object Visit(DisjointUnion e) { return Modal(e, "disjointunion(" + e.name + ", " + List(e.Union, ", ") + ")"); }
        public override object Visit(HasKey e) { return Modal(e, "haskey(" + S(e.C) + ", " + List(e.Roles, ", ") + ")"); }
        /// <summary>
        /// Any non-Atomic class is bracketed here, including negations, as in "(¬cat)(Tom)". This
        /// is stricter than P.
        /// </summary>
        public override object Visit(InstanceOf e) { return Modal(e, (e.C is Atomic ? S(e.C) : "(" + S(e.C) + ")") + "(" + S(e.I) + ")"); }
        public override object Visit(RelatedInstances e) { return Modal(e, S(e.R) + "(" + S(e.I) + ", " + S(e.J) + ")"); }
        public override object Visit(InstanceValue e) { return Modal(e, S(e.R) + "(" + S(e.I) + ", " + S(e.V) + ")"); }
        /// <summary>
        /// The names are joined in list order, for example "Tom = Thomas = T".
        /// </summary>
        public override object Visit(SameInstances e) { return Modal(e, List(e.Instances.List, " = ")); }
        public override object Visit(SwrlStatement e) { return Modal(e, S(e.slp) + " → " + S(e.slc)); }
        /// <summary>
        /// args is a SwrlVarList, so the result reads like "p(?x) → exe(?x, ?y)".
        /// </summary>
        public override object Visit(ExeStatement e) { return Modal(e, S(e.slp) + " → exe(" + S(e.args) + ")"); }

        public override object Visit(Atomic e) { return e.id; }
        public override object Visit(Top e) { return "⊤"; }
        public override object Visit(Bottom e) { return "⊥"; }
        public override object Visit(ConceptNot e) { return "¬" + P(e.C); }
        public override object Visit(ConceptAnd e) { return string.Join(" ⊓ ", e.Exprs.Select(P)); }
        public override object Visit(ConceptOr e) { return string.Join(" ⊔ ", e.Exprs.Select(P)); }
        /// <summary>
        /// P brackets a compound filler, for example "∃likes.(mouse ⊔ cheese)".
        /// </summary>
        public override object Visit(SomeRestriction e) { return "∃" + S(e.R) + "." + P(e.C); }
        public override object Visit(OnlyRestriction e) { return "∀" + S(e.R) + "." + P(e.C); }
        /// <summary>
        /// A data bound is always bracketed, even a single one, as in "∃age.(≥ 18)", since BoundVal
        /// writes "Kind value" with a space.
        /// </summary>
        public override object Visit(SomeValueRestriction e) { return "∃" + S(e.R) + ".(" + S(e.B) + ")"; }
        /// <summary>
        /// The inverse mark is a suffix, as in "likes⁻".
        /// </summary>
        public override object Visit(RoleInversion e) { return S(e.R) + "⁻"; }
        public override object Visit(InstanceSet e) { return "{" + List(e.Instances, ", ") + "}"; }
        public override object Visit(NamedInstance e) { return e.name; }
        public override object Visit(InstanceList e) { return List(e.List, ", "); }

        public override object Visit(Value e) { return e.getVal(); }
        public override object Visit(Facet e) { return e.Kind + " " + S(e.V); }
        /// <summary>
        /// Facets are listed inside square brackets, for example "[≥ 1, &lt; 10]".
        /// </summary>
        public override object Visit(BoundFacets e) { return "[" + List(e.FL.List, ", ") + "]"; }
        public override object Visit(BoundVal e) { return e.Kind + " " + S(e.V); }
        /// <summary>
        /// Unlike concept combinations, bound combinations bracket themselves, so nested bounds
        /// need no P.
        /// </summary>
        public override object Visit(BoundOr e) { return "(" + List(e.List, " ⊔ ") + ")"; }
        public override object Visit(BoundAnd e) { return "(" + List(e.List, " ⊓ ") + ")"; }
        public override object Visit(BoundNot e) { return "¬" + S(e.B); }
        public override object Visit(TotalBound e) { return e.Kind; }
        public override object Visit(DTBound e) { return e.name; }
        public override object Visit(TopBound e) { return "⊤"; }
        public override object Visit(ValueSet e) { return "{" + List(e.Values, ", ") + "}"; }

        /// <summary>
        /// The atoms of a rule side are joined by ∧ in the order they are listed.
        /// </summary>
        public override object Visit(SwrlItemList e) { return List(e.list, " ∧ "); }
        public override object Visit(SwrlVarList e) { return List(e.list, ", "); }
        /// <summary>
        /// This follows the same bracketing rule as InstanceOf, so compound classes in rule atoms
        /// read the same way.
        /// </summary>
        public override object Visit(SwrlInstance e) { return (e.C is Atomic ? S(e.C) : "(" + S(e.C) + ")") + "(" + S(e.I) + ")"; }
        /// <summary>
        /// R is a plain string, so the role name is written as stored, with no visit.
        /// </summary>
        public override object Visit(SwrlRole e) { return e.R + "(" + S(e.I) + ", " + S(e.J) + ")"; }
        public override object Visit(SwrlDataProperty e) { return e.R + "(" + S(e.IO) + ", " + S(e.DO) + ")"; }
        public override object Visit(SwrlDataRange e) { return S(e.B) + "(" + S(e.DO) + ")"; }
        public override object Visit(SwrlSameAs e) { return "=(" + S(e.I) + ", " + S(e.J) + ")"; }
        public override object Visit(SwrlDifferentFrom e) { return "≠(" + S(e.I) + ", " + S(e.J) + ")"; }
        public override object Visit(SwrlBuiltIn e) { return e.builtInName + "(" + List(e.Values, ", ") + ")"; }
        public override object Visit(SwrlIVal e) { return e.I; }
        /// <summary>
        /// VAR is kept without the question mark, and it is added only here. VAR "x" becomes "?x".
        /// </summary>
        public override object Visit(SwrlIVar e) { return "?" + e.VAR; }
        /// <summary>
        /// Visiting the wrapped Value goes to Visit(Value), which returns getVal.
        /// </summary>
        public override object Visit(SwrlDVal e) { return S(e.Val); }
        public override object Visit(SwrlDVar e) { return "?" + e.VAR; }
    }
}
