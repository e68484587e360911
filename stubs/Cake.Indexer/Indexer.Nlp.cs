// Stand-in for the CAKE indexer (the maker's NLP engine), its text indexing: IndexText splits a
// text into sentences and tokens, matches the tokens to the engine's terms (the indexable
// patterns) and, by simple rules, reads each clause as subject / verb / object, adding to the
// artifact one relationship per clause: an LTL condition after a term of the condition cluster
// ("if", "when"), else an LTL action (action clauses joined by "and" / "or" make one "and" / "or"
// action); negation and unary-operator terms of the clause join it.
// Written from the callers (020, 021).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cake.Engine;
using Cake.Indexer.PatternsTree;

namespace Cake.Indexer
{
    public partial class Indexer
    {
        private Pattern conditionPattern;
        private Pattern actionPattern;

        /// <summary>
        /// Indexes the text into the artifact: one AuthoringInfo per sentence, with every token
        /// (AbsolutePosition = index in the sentence) and the term it matched, if any.
        /// </summary>
        public List<AuthoringInfo> IndexText(string text, Artifact artifact)
        {
            var result = new List<AuthoringInfo>();
            if (string.IsNullOrWhiteSpace(text) || Repository == null)
                return result;
            conditionPattern = conditionPattern ?? new Pattern { InternalCode = Repository.NextCode(), Name = "condition" };
            actionPattern = actionPattern ?? new Pattern { InternalCode = Repository.NextCode(), Name = "action" };
            foreach (string sentence in Regex.Split(text, @"(?<=[.!?;])\s+|\r?\n").Where(s => !string.IsNullOrWhiteSpace(s)))
            {
                var info = new AuthoringInfo { Text = sentence.Trim(), Artifact = artifact };
                info.InputPhrase.AddRange(Tokenize(info.Text));
                if (artifact != null)
                    ReadClauses(info.InputPhrase, artifact);
                result.Add(info);
            }
            return result;
        }

        /// <summary>Words and commas; the longest run of words (up to three) naming a pattern is one token.</summary>
        private List<InputInfo> Tokenize(string sentence)
        {
            var words = Regex.Matches(sentence, @"[\p{L}\p{N}_/'-]+|,").Cast<Match>().Select(m => m.Value).ToList();
            var tokens = new List<InputInfo>();
            for (int i = 0; i < words.Count;)
            {
                Term term = null;
                int length = 1;
                for (int n = Math.Min(3, words.Count - i); n >= 1 && term == null; n--)
                {
                    if (IndexablePatterns.TryGetValue(string.Join(" ", words.Skip(i).Take(n)), out term))
                        length = n;
                }
                var inputTerm = term == null ? null : new InputTerm { Term = term, Clusters = new HashSet<SemanticItem>(term.Clusters) };
                tokens.Add(new InputInfo { AbsolutePosition = tokens.Count, Text = string.Join(" ", words.Skip(i).Take(length)), InputTerm = inputTerm, SelectedCandidate = new Candidate { InputTerm = inputTerm } });
                i += length;
            }
            return tokens;
        }

        private bool InCluster(InputInfo token, SemanticItem semantic)
        {
            return token.InputTerm != null && semantic != null && token.InputTerm.Clusters.Any(c => c == semantic || c.AllParentSemanticItems().Contains(semantic));
        }

        private bool IsVerb(InputInfo token)
        {
            Term_Tag kind = token.InputTerm?.Term.Kind;
            return kind != null && (kind == Repository.VerbToBEType || kind == Repository.VerbType);
        }

        /// <summary>
        /// Cuts the sentence into clauses at commas and at link terms (or / and); a clause after a
        /// condition term is a condition until a comma or an action term ("then") ends the
        /// condition part. Each clause with subject, verb and object gives a relationship; an
        /// action clause after a link term joins the action before it, which becomes an "or" /
        /// "and" action.
        /// </summary>
        private void ReadClauses(List<InputInfo> tokens, Artifact artifact)
        {
            bool inCondition = false;
            SemanticItem link = null;
            RSHP last = null;
            var clause = new List<InputInfo>();
            foreach (InputInfo token in tokens.Concat(new InputInfo[] { null }))
            {
                bool isComma = token != null && token.Text == ",";
                bool startsCondition = token != null && InCluster(token, Repository.Semantics_LTL_State_Condition);
                bool startsAction = token != null && InCluster(token, Repository.Semantics_LTL_State_Action);
                bool isLink = token != null && (InCluster(token, Repository.Semantics_LTL_Links_Or) || InCluster(token, Repository.Semantics_LTL_Links_And));
                if (token == null || isComma || startsCondition || startsAction || isLink)
                {
                    RSHP joined = !inCondition && link != null && last?.PatternThatProducesThisRSHP == actionPattern ? last : null;
                    RSHP added = AddClause(clause, inCondition, artifact, joined);
                    if (added != null && added == joined)
                        joined.Kind = link;
                    last = added ?? last;
                    link = isLink ? (InCluster(token, Repository.Semantics_LTL_Links_Or) ? Repository.Semantics_LTL_State_or_Action : Repository.Semantics_LTL_State_and_Action) : null;
                    clause.Clear();
                    if (startsCondition)
                        inCondition = true;
                    else if (startsAction || isComma)
                        inCondition = false;
                }
                else
                    clause.Add(token);
            }
        }

        /// <summary>The relationship of the clause (new, or the given one it joins), or null when the clause has none.</summary>
        private RSHP AddClause(List<InputInfo> clause, bool isCondition, Artifact artifact, RSHP joined = null)
        {
            InputInfo verb = clause.FirstOrDefault(IsVerb);
            if (verb == null)
                return null;
            Func<InputInfo, bool> isContent = t => t.InputTerm != null && !IsVerb(t) && t.InputTerm.Term.Kind != Repository.StopWordType && !InCluster(t, Repository.Semantics_LTL_Generation) && !InCluster(t, Repository.Semantics_LTL_Unary_Operators);
            InputInfo subject = clause.Where(t => t.AbsolutePosition < verb.AbsolutePosition).LastOrDefault(isContent);
            InputInfo obj = clause.Where(t => t.AbsolutePosition > verb.AbsolutePosition).FirstOrDefault(isContent);
            if (subject == null || obj == null)
                return null;
            var rshp = joined ?? new RSHP(artifact, isCondition ? Repository.Semantics_LTL_State_Condition : Repository.Semantics_LTL_State_Action) { PatternThatProducesThisRSHP = isCondition ? conditionPattern : actionPattern };
            var parts = new List<Tuple<InputInfo, int>> { Tuple.Create(subject, 1), Tuple.Create(verb, 0), Tuple.Create(obj, 2) };
            foreach (InputInfo token in clause.Where(t => InCluster(t, Repository.Semantics_LTL_Unary_Operators)))
                parts.Add(Tuple.Create(token, InCluster(token, Repository.Semantics_LTL_Unary_Operators_Negation) ? 3 : 4));
            foreach (var part in parts.OrderBy(p => p.Item1.AbsolutePosition))
                new KE(rshp, part.Item1.InputTerm.Term, part.Item2, part.Item1.AbsolutePosition);
            return rshp;
        }
    }
}
