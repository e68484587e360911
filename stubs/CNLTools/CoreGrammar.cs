// Stand-in for the CNL engine's grammars (part of the CNLTools stand-in, see CNLTools.cs): the
// core English sentence forms, their DL statements and back, and the DL text that Serializer
// writes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lordario.CNL.DL;
using ParseException = Maintain.Lordario.CNL.ParseException;

namespace Lordario.CNL
{
    static class CoreGrammar
    {
        // Slots of a sentence form: C a common name (lower case), V a verb, P a proper name
        // (capital), A the article; any other entry is a keyword.
        const string C = "<C>", V = "<V>", P = "<P>", A = "<A>";

        class Form
        {
            public string[] Slots;
            public Func<List<string>, Statement> Build;
        }

        static Subsumption Sub(Node c, Node d) { return new Subsumption(null) { C = c, D = d }; }
        static Atomic At(string id) { return new Atomic(null, id); }
        static SomeRestriction Some(string r, string c) { return new SomeRestriction(null) { R = At(r), C = At(c) }; }
        static ConceptNot Not(Node c) { return new ConceptNot(null) { C = c }; }
        static Statement Modal(Statement.Modality m, Statement s) { s.modality = m; return s; }

        // The modal words, written after the subject ("Every driver must hold a licence."), and the
        // modalities they give.
        static readonly Dictionary<string, Statement.Modality> modalWords = new Dictionary<string, Statement.Modality>
        {
            { "must", Statement.Modality.NEC }, { "should", Statement.Modality.PROB }, { "can", Statement.Modality.POS },
            { "must-not", Statement.Modality.NOTNEC }, { "should-not", Statement.Modality.NOTPROB }, { "can-not", Statement.Modality.NOTPOS },
        };

        // A verb after a modal word is in its bare form; the role is named by its form after a
        // singular subject: hold: holds, carry: carries, have: has.
        static string Singular(string verb) { return verb == "have" ? "has" : CNLTools.Inflect(verb, "PluralFormNoun"); }

        // Each Build gets the words that filled the C, V and P slots, in order.
        static readonly Form[] Forms = new[]
        {
            new Form { Slots = new[] { "every", C, "is", A, C }, Build = w => Sub(At(w[0]), At(w[1])) },
            new Form { Slots = new[] { "every", C, V, A, C }, Build = w => Sub(At(w[0]), Some(w[1], w[2])) },
            new Form { Slots = new[] { "no", C, "is", A, C }, Build = w => Sub(At(w[0]), Not(At(w[1]))) },
            new Form { Slots = new[] { "no", C, V, A, C }, Build = w => Sub(At(w[0]), Not(Some(w[1], w[2]))) },
            new Form { Slots = new[] { "nothing", "is", A, C, "and", "is", A, C }, Build = w => Sub(new ConceptAnd(null) { Exprs = { At(w[0]), At(w[1]) } }, new Bottom(null)) },
            new Form { Slots = new[] { P, "is", "the", "same", "as", P }, Build = w => new SameInstances(null, new InstanceList(null) { List = { new NamedInstance(null, w[0]), new NamedInstance(null, w[1]) } }, Statement.Modality.IS) },
            new Form { Slots = new[] { P, "is", A, C }, Build = w => new InstanceOf(null) { C = At(w[1]), I = new NamedInstance(null, w[0]) } },
            new Form { Slots = new[] { P, V, P }, Build = w => new RelatedInstances(null) { R = At(w[1]), I = new NamedInstance(null, w[0]), J = new NamedInstance(null, w[2]) } },
        }.Concat(modalWords.SelectMany(m => new[]
        {
            new Form { Slots = new[] { "every", C, m.Key, "be", A, C }, Build = w => Modal(m.Value, Sub(At(w[0]), At(w[1]))) },
            new Form { Slots = new[] { "every", C, m.Key, V, A, C }, Build = w => Modal(m.Value, Sub(At(w[0]), Some(Singular(w[1]), w[2]))) },
            new Form { Slots = new[] { "no", C, m.Key, "be", A, C }, Build = w => Modal(m.Value, Sub(At(w[0]), Not(At(w[1])))) },
            new Form { Slots = new[] { "no", C, m.Key, V, A, C }, Build = w => Modal(m.Value, Sub(At(w[0]), Not(Some(Singular(w[1]), w[2])))) },
        })).ToArray();

        // The keywords, and those that open a sentence as written there ("Every", "No", "Nothing").
        public static readonly HashSet<string> Keywords = new HashSet<string>(
            Forms.SelectMany(f => f.Slots).Where(s => !s.StartsWith("<")).Concat(new[] { "a", "an" })
                .Concat(Forms.Select(f => f.Slots[0]).Where(s => !s.StartsWith("<")).Select(s => char.ToUpper(s[0]) + s.Substring(1))));

        static readonly Regex nameRg = new Regex(@"^[A-Za-z][A-Za-z0-9_-]*(\[[^\]\s]+\])?$");

        static bool Fits(string slot, string word)
        {
            if (slot == A) return word == "a" || word == "an";
            if (!slot.StartsWith("<")) return string.Equals(slot, word, StringComparison.OrdinalIgnoreCase);
            if (!nameRg.IsMatch(word) || Keywords.Contains(word.ToLower())) return false;
            return slot == P ? char.IsUpper(word[0]) : char.IsLower(word[0]);
        }

        /// <summary>
        /// Parses one sentence. When no form fits, the error points at the first word that none of
        /// the forms can take after the longest start they share with the sentence.
        /// </summary>
        public static Statement ParseSentence(string sentence, bool throwOnError)
        {
            var tokens = Regex.Matches(sentence, @"[^\s.]+(\.[^\s.]+)*|\.").Cast<Match>().ToList();
            bool stop = tokens.Count > 0 && tokens.Last().Value == ".";
            var words = stop ? tokens.Take(tokens.Count - 1).ToList() : tokens;
            int furthest = 0;
            bool complete = false;
            foreach (var f in Forms)
            {
                int i = 0;
                while (i < f.Slots.Length && i < words.Count && Fits(f.Slots[i], words[i].Value)) i++;
                if (i == f.Slots.Length && i == words.Count && stop)
                    return f.Build(Enumerable.Range(0, i).Where(k => f.Slots[k] == C || f.Slots[k] == V || f.Slots[k] == P).Select(k => words[k].Value).ToList());
                complete |= i == f.Slots.Length && i == words.Count;
                furthest = Math.Max(furthest, i);
            }
            if (!throwOnError) return null;
            if (furthest < words.Count)
                throw new ParseException("Syntax error: '" + words[furthest].Value + "' is not expected here.", 1, words[furthest].Index + 1, words[furthest].Index, sentence);
            int end = furthest < tokens.Count ? tokens[furthest].Index : sentence.Length;
            throw new ParseException(complete ? "Syntax error: the sentence does not end with a full stop." : "Syntax error: the sentence ends too early.", 1, end + 1, end, sentence);
        }

        static string Article(string word) { return "aeiouAEIOU".IndexOf(word[0]) >= 0 ? "an" : "a"; }

        static string Id(Node n) { return n is Atomic ? (n as Atomic).id : null; }

        /// <summary>The sentence of a statement in one of the core forms, or null.</summary>
        public static string ToEnglish(Statement s)
        {
            string x, y, r;
            if (s is Subsumption)
            {
                var sub = s as Subsumption;
                bool no = sub.D is ConceptNot;
                var d = no ? (sub.D as ConceptNot).C : sub.D;
                var and = sub.C as ConceptAnd;
                if (s.modality == Statement.Modality.IS && and != null && sub.D is Bottom && and.Exprs.Count == 2 && (x = Id(and.Exprs[0])) != null && (y = Id(and.Exprs[1])) != null)
                    return "Nothing is " + Article(x) + " " + x + " and is " + Article(y) + " " + y + ".";
                if ((x = Id(sub.C)) == null) return null;
                var q = no ? "No " : "Every ";
                var modal = modalWords.FirstOrDefault(m => m.Value == s.modality).Key;
                if ((y = Id(d)) != null)
                    return q + x + (modal == null ? " is " : " " + modal + " be ") + Article(y) + " " + y + ".";
                var some = d as SomeRestriction;
                if (some == null || (r = Id(some.R)) == null || (y = Id(some.C)) == null) return null;
                if (modal == null)
                    return q + x + " " + r + " " + Article(y) + " " + y + ".";
                var verb = CNLTools.Inflect(r, "PluralFormVerb");
                return Singular(verb) != r ? null : q + x + " " + modal + " " + verb + " " + Article(y) + " " + y + ".";
            }
            if (s.modality != Statement.Modality.IS) return null;
            if (s is InstanceOf && (y = Id((s as InstanceOf).C)) != null && (s as InstanceOf).I is NamedInstance)
                return ((s as InstanceOf).I as NamedInstance).name + " is " + Article(y) + " " + y + ".";
            var ri = s as RelatedInstances;
            if (ri != null && Id(ri.R) != null && ri.I is NamedInstance && ri.J is NamedInstance)
                return (ri.I as NamedInstance).name + " " + Id(ri.R) + " " + (ri.J as NamedInstance).name + ".";
            var same = s as SameInstances;
            if (same != null && same.Instances.List.Count == 2 && same.Instances.List.All(i => i is NamedInstance))
                return (same.Instances.List[0] as NamedInstance).name + " is the same as " + (same.Instances.List[1] as NamedInstance).name + ".";
            return null;
        }

        /// <summary>The slots that may follow the given words in the forms they start.</summary>
        public static IEnumerable<string> NextSlots(string start)
        {
            var w = start.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return Forms.Where(f => f.Slots.Length > w.Length && w.Select((x, i) => Fits(f.Slots[i], x)).All(b => b))
                .Select(f => f.Slots[w.Length]).Distinct().ToList();
        }

        /// <summary>The shortest form starting with the given words, its slots filled with "thing", "has" and "John".</summary>
        public static string Example(string start)
        {
            var w = start.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var form = Forms.Where(f => f.Slots.Length >= w.Length && w.Select((x, i) => Fits(f.Slots[i], x)).All(b => b))
                .OrderBy(f => f.Slots.Length).FirstOrDefault();
            if (form == null) return null;
            var words = form.Slots.Select((s, i) => i < w.Length ? w[i] : s == C ? "thing" : s == V ? "has" : s == P ? "John" : s == A ? "a" : s).ToList();
            var text = string.Join(" ", words) + ".";
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        #region DL text

        static readonly Dictionary<string, Statement.Modality> modalities = Serializer.ModalitySymbols.Where(k => k.Value != "").ToDictionary(k => k.Value, k => k.Key);

        class DLReader
        {
            readonly List<Match> t;
            readonly string text;
            int p;

            public DLReader(string text)
            {
                this.text = text;
                t = Regex.Matches(text, @"~?◊◊|~?◊|~?□|[⊑≡⊓⊔¬∃∀⊤⊥(){},.=⁻]|[^\s⊑≡⊓⊔¬∃∀⊤⊥(){},.=⁻□◊~]+").Cast<Match>().ToList();
            }

            string Peek(int k = 0) { return p + k < t.Count ? t[p + k].Value : null; }

            string Next()
            {
                if (p >= t.Count) Fail("the statement ends too early");
                return t[p++].Value;
            }

            void Expect(string s) { if (Next() != s) { p--; Fail("'" + s + "' is expected"); } }

            void Fail(string what)
            {
                int pos = p < t.Count ? t[p].Index : text.Length;
                throw new ParseException("Syntax error: " + what + ".", 1, pos + 1, pos, text);
            }

            string Name()
            {
                var n = Next();
                if (!char.IsLetterOrDigit(n[0]) && n[0] != '_') { p--; Fail("a name is expected"); }
                return n;
            }

            public Statement ReadStatement()
            {
                var m = Statement.Modality.IS;
                if (Peek() != null && modalities.ContainsKey(Peek())) m = modalities[Next()];
                Statement s;
                if ((Peek(1) == "(" || Peek(1) == "⁻") && Peek() != "(")
                {
                    var r = Role();
                    Expect("(");
                    var i = new NamedInstance(null, Name());
                    if (Peek() == ",")
                    {
                        Next();
                        s = new RelatedInstances(null) { R = r, I = i, J = new NamedInstance(null, Name()) };
                    }
                    else
                        s = new InstanceOf(null) { C = r, I = i };
                    Expect(")");
                }
                else if (Peek(1) == "=")
                {
                    var l = new InstanceList(null);
                    l.List.Add(new NamedInstance(null, Name()));
                    while (Peek() == "=") { Next(); l.List.Add(new NamedInstance(null, Name())); }
                    s = new SameInstances(null, l, m);
                }
                else
                {
                    var c = Concept();
                    var op = Next();
                    if (op == "⊑")
                        s = Sub(c, Concept());
                    else if (op == "≡")
                    {
                        var e = new Equivalence(null);
                        e.Equivalents.Add(c);
                        e.Equivalents.Add(Concept());
                        while (Peek() == "≡") { Next(); e.Equivalents.Add(Concept()); }
                        s = e;
                    }
                    else { p--; Fail("'⊑' or '≡' is expected"); return null; }
                }
                if (p < t.Count) Fail("the statement should end here");
                s.modality = m;
                return s;
            }

            Node Concept()
            {
                var c = Conj();
                if (Peek() != "⊔") return c;
                var or = new ConceptOr(null) { Exprs = { c } };
                while (Peek() == "⊔") { Next(); or.Exprs.Add(Conj()); }
                return or;
            }

            Node Conj()
            {
                var c = Unary();
                if (Peek() != "⊓") return c;
                var and = new ConceptAnd(null) { Exprs = { c } };
                while (Peek() == "⊓") { Next(); and.Exprs.Add(Unary()); }
                return and;
            }

            Node Role()
            {
                Node r = At(Name());
                while (Peek() == "⁻") { Next(); r = new RoleInversion(null) { R = r }; }
                return r;
            }

            Node Unary()
            {
                var n = Peek();
                switch (n)
                {
                    case "¬": Next(); return Not(Unary());
                    case "⊤": Next(); return new Top(null);
                    case "⊥": Next(); return new Bottom(null);
                    case "∃":
                    case "∀":
                        Next();
                        var r = Role();
                        Expect(".");
                        var c = Unary();
                        return n == "∃" ? (Node)new SomeRestriction(null) { R = r, C = c } : new OnlyRestriction(null) { R = r, C = c };
                    case "(":
                        Next();
                        var e = Concept();
                        Expect(")");
                        return e;
                    case "{":
                        Next();
                        var set = new InstanceSet(null);
                        set.Instances.Add(new NamedInstance(null, Name()));
                        while (Peek() == ",") { Next(); set.Instances.Add(new NamedInstance(null, Name())); }
                        Expect("}");
                        return set;
                    default:
                        return At(Name());
                }
            }
        }

        /// <summary>Parses DL text, one statement a line; null (or a ParseException) when a line is not DL.</summary>
        public static Paragraph ParseDL(string dl, bool throwOnError)
        {
            var para = new Paragraph(null);
            foreach (var line in dl.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(l => l.Trim().Length > 0))
            {
                try
                {
                    para.Statements.Add(new DLReader(line.Trim()).ReadStatement());
                }
                catch (ParseException)
                {
                    if (throwOnError) throw;
                    return null;
                }
            }
            return para;
        }

        #endregion
    }
}
