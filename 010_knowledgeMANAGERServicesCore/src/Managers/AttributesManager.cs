/*
 * Stores and compares per-term statements (MetaAsQuestion) and attributes (MetaAsAttribute), each
 * kept as one serialized dictionary keyed by id inside a term meta tagged "Statement" or
 * "AttributeForTerm". Add and remove methods read that meta, change the dictionary, write the
 * serialized text back and call SaveIncremental on the meta's artifact, or create the meta when
 * the term has none. The "Available" methods load the term's own dictionary and, for a term
 * outside the pivot language, the dictionary of its pivot translation. A private comparer then
 * sorts entries into answered, not answered, edited and removed, and the caller drops removed
 * entries from the term's stored dictionary.
 */
using Cake.Engine;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Utils;
using Newtonsoft.Json;
using SRL.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace knowledgeMANAGER.Services.Core.Managers
{
    /// <summary>
    /// Holds no fields, so each call works only on the term and engine it is given.
    /// </summary>
    public class AttributesManager
    {
        /// <summary>
        /// Returns an empty list when the term has no "Statement" meta, but null when the meta's
        /// text deserializes to null.
        /// </summary>
        public List<MetaAsQuestion> GetStatements(CAKEEngine engine, Term term)
        {
            List<MetaAsQuestion> result = null;
            result = new List<MetaAsQuestion>();
            // Distinct runs before the tag match, so only the first "Statement" meta is read even
            // if the term carries several.
            Meta metaStatements = term.GetMetasOfThisTerm()?
                .Distinct()?
                .FirstOrDefault(metaToFind => string.Compare("Statement", metaToFind.TagAsString) == 0);

            Dictionary<string, MetaAsQuestion> statements = new Dictionary<string, MetaAsQuestion>();

            if (metaStatements != null)
            {
                var currentMetaStatements = metaStatements.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>();
                result = currentMetaStatements?.Values?.ToList();
            }
            return result;
        }

        /// <summary>
        /// Returns null when termId is not in engine.Terms, unlike the term overload, which returns
        /// an empty list for a term without statements.
        /// </summary>
        public List<MetaAsQuestion> GetStatements(CAKEEngine engine, int termId)
        {
            List<MetaAsQuestion> result = null;
            if (engine.Terms.TryGetValue(termId, out Term term))
            {
                result = GetStatements(engine, term);
            }
            return result;
        }

        /// <summary>
        /// Inserts or replaces a statement by its id and returns it, or returns null when no meta
        /// could be created. For example, stored {"a": x} plus a statement with id "a" gives {"a":
        /// statement}, while id "b" gives two entries.
        /// </summary>
        public MetaAsQuestion AddStatement(MetaAsQuestion statement, Term term, CAKEEngine engine)
        {
            bool isCompress = false;
            Dictionary<string, MetaAsQuestion> statements = new Dictionary<string, MetaAsQuestion>();
            MetaAsQuestion attrAdded = null;

            // Here the tag match uses Where plus FirstOrDefault with no Distinct, and term may be
            // null without throwing at this point.
            Meta metaStatements = term?.GetMetasOfThisTerm()?
                .Where(metaToFind => string.Compare("Statement", metaToFind.TagAsString) == 0)?
                .FirstOrDefault();


            // A meta without an artifact has no way to save, so that case falls to the creation
            // branch below, just like a missing meta.
            if (metaStatements != null && metaStatements.Artifact != null)
            {
                //deserialize from Meta
                statements = metaStatements.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>();

                // Dictionary.Add throws on a duplicate key, so an existing id is removed first and
                // then re-added with the new value.
                if (statements.ContainsKey(statement.id))
                {
                    statements.Remove(statement.id);
                    statements.Add(statement.id, statement);
                    attrAdded = statement;
                }
                else
                {
                    statements.Add(statement.id, statement);
                    attrAdded = statement;
                }

                // The out flag from Serialize is ignored on this branch; the serialized text is
                // written back whatever it holds.
                metaStatements.ValueAsString = statements.Serialize(true, out isCompress);
                metaStatements.Artifact?.SaveIncremental();
            }
            else
            {
                // On the creation branch the dictionary holds only the new statement, so a new
                // meta never keeps earlier content.
                statements.Add(statement.id, statement);
                string serializedStatements = statements.Serialize(true, out isCompress);
                // A meta is created only when Serialize reports true through its out flag;
                // otherwise nothing is stored and null is returned.
                if (isCompress)
                {
                    term.CreateSimpleMetaInThisTerm("Statement", serializedStatements);
                    attrAdded = statement;
                }
            }

            return attrAdded;
        }


        /// <summary>
        /// Same upsert as AddStatement, but for attributes under the "AttributeForTerm" tag;
        /// AddAtributeForTerm below follows the same steps.
        /// </summary>
        public MetaAsAttribute AddAttribute(MetaAsAttribute attr, Term term, CAKEEngine engine)
        {
            bool isCompress = false;
            Dictionary<string, MetaAsAttribute> attributes = new Dictionary<string, MetaAsAttribute>();
            MetaAsAttribute attrAdded = null;

            Meta metadata = term?.GetMetasOfThisTerm()?
                .Where(metaToFind => string.Compare("AttributeForTerm", metaToFind.TagAsString) == 0)?
                .FirstOrDefault();


            // As for statements, a meta must exist and have an artifact before the existing
            // dictionary is read and saved in place.
            if (metadata != null && metadata.Artifact != null)
            {
                //deserialize from Meta
                attributes = metadata.ValueAsString.Deserialize<Dictionary<string, MetaAsAttribute>>();

                // Remove then Add replaces the attribute that has the same id, so ids stay unique
                // in the stored dictionary.
                if (attributes.ContainsKey(attr.id))
                {
                    attributes.Remove(attr.id);
                    attributes.Add(attr.id, attr);
                    attrAdded = attr;
                }
                else
                {
                    attributes.Add(attr.id, attr);
                    attrAdded = attr;
                }

                metadata.ValueAsString = attributes.Serialize(true, out isCompress);
                metadata.Artifact?.SaveIncremental();

            }
            else
            {
                attributes.Add(attr.id, attr);
                string serializedStatements = attributes.Serialize(true, out isCompress);

                // Without a true flag from Serialize, no meta is created and the method returns
                // null.
                if (isCompress)
                {
                    term.CreateSimpleMetaInThisTerm("AttributeForTerm", serializedStatements);
                    attrAdded = attr;
                }

            }

            return attrAdded;
        }


        /// <summary>
        /// Compares the term's stored statements with those of its pivot-language translation and
        /// hands back four lists. It also removes from the term's stored dictionary any statement
        /// the pivot no longer has. The return value is true unless that save step sets it to
        /// Serialize's out flag.
        /// </summary>
        public bool GetStatementsAvailable(CAKEEngine engine, Term term,
            out List<MetaAsQuestion> answered, out List<MetaAsQuestion> notAnswered,
            out List<MetaAsQuestion> edited, out List<MetaAsQuestion> removed)
        {
            bool result = true;
            answered = new List<MetaAsQuestion>();
            notAnswered = new List<MetaAsQuestion>();
            edited = new List<MetaAsQuestion>();
            removed = new List<MetaAsQuestion>();

            string currentStatements = string.Empty;
            Dictionary<string, MetaAsQuestion> current = new Dictionary<string, MetaAsQuestion>();
            Dictionary<string, MetaAsQuestion> original = new Dictionary<string, MetaAsQuestion>();

            // If this text fails to deserialize, the empty try/catch leaves current as an empty
            // dictionary, so every pivot statement then counts as not answered.
            Meta metaCurrentStatements = term.GetMetasOfThisTerm()?
                .Distinct()?
                .FirstOrDefault(metaToFind => string.Compare("Statement", metaToFind.TagAsString) == 0);

            if (metaCurrentStatements != null)
            {
                try
                {
                    //deserialize from Meta
                    current = metaCurrentStatements.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>();
                }
                catch { }
            }

            //get statements form pivot term if exists
            if (!term.IsPivotLanguage() && term.TranslationInPivot != null)
            {
                // From here on term is the pivot term: for a synonym its first head term,
                // otherwise the pivot translation itself.
                term = term.TranslationInPivot.IsSynonym ? term.TranslationInPivot.FirstHeadTerm() : term.TranslationInPivot;
                try
                {
                    Meta metaStatements = term.GetMetasOfThisTerm()?.Where(meta => string.Compare("Statement", meta.TagAsString) == 0)?.FirstOrDefault();
                    // When the pivot term has no "Statement" meta, the null-conditional chain sets
                    // original to null, and neither branch below runs.
                    original = metaStatements?.ValueAsString.Deserialize<Dictionary<string, MetaAsQuestion>>();
                }
                catch { }
            }

            DictionaryComparisonMetaAsQuestionResult difs = new DictionaryComparisonMetaAsQuestionResult();
            //if current dictionary is empty, we not answer any question, all pivot question not answered
            if ((current?.Count == 0 && original?.Count > 0))
            {
                foreach (var kvp in original.Values)
                {
                    difs.NotAnswered.Add(kvp);
                }
            }
            //if not, we compare
            else if (current?.Count > 0 && original?.Count > 0)
            {
                // Only when both sides have entries are they compared key by key; in every other
                // case difs keeps its default lists.
                difs = CompareMetaAsQuestionDictionaries(current, original);
            }


            //Remove from current dictionary erased statement
            if (difs.Removed.Count > 0)
            {
                // Each removed entry is dropped from current by its id, which is the key used when
                // the dictionary was built.
                foreach (var kvp in difs.Removed)
                {
                    current.Remove(kvp.id);
                }

                try
                {
                    // Writing back the smaller dictionary saves the removals for this term, and
                    // Serialize's out flag becomes the method's return value. Any exception here,
                    // including a missing meta, is swallowed.
                    metaCurrentStatements.ValueAsString = current.Serialize(true, out result);
                    metaCurrentStatements.Artifact?.SaveIncremental();
                }
                catch { }
            }

            //Update status for destination language if pivot question is edited (update pivot question string or modify traffic ligth position (response))
            if (difs.Edited.Count > 0)
            {
                // These objects are the pivot entries filled with the term's answers, so marking
                // them Reported also changes the items returned in the edited list.
                foreach (var kvp in difs.Edited)
                {
                    kvp.Status = TermStatus.Reported;
                    // This updates current in memory only; the save step above has already run
                    // before these assignments.
                    current[kvp.id] = kvp;
                }
            }


            // The HashSets are copied into new lists, replacing the empty lists that were assigned
            // at the start of the method.
            notAnswered = difs.NotAnswered?.ToList();
            removed = difs.Removed?.ToList();
            edited = difs.Edited?.ToList();
            answered = difs.Answered?.ToList();

            return result;
        }

        /// <summary>
        /// When termId is not found, returns true with four empty lists.
        /// </summary>
        public bool GetStatementsAvailable(CAKEEngine engine, int termId,
            out List<MetaAsQuestion> answered, out List<MetaAsQuestion> notAnswered,
            out List<MetaAsQuestion> edited, out List<MetaAsQuestion> removed)
        {
            bool result = true;
            answered = new List<MetaAsQuestion>();
            notAnswered = new List<MetaAsQuestion>();
            edited = new List<MetaAsQuestion>();
            removed = new List<MetaAsQuestion>();

            if (engine.Terms.TryGetValue(termId, out Term term))
            {
                result = GetStatementsAvailable(engine, term, out answered, out notAnswered, out edited, out removed);
            }

            return result;
        }


        /// <summary>
        /// Sorts the two dictionaries by key. For example, current {a, b} and original {b', c},
        /// where b' is not equal to b, gives Removed {a}, Edited {b' carrying b's answers},
        /// Answered {} and NotAnswered {c}.
        /// </summary>
        private DictionaryComparisonMetaAsQuestionResult CompareMetaAsQuestionDictionaries(Dictionary<string, MetaAsQuestion> current, Dictionary<string, MetaAsQuestion> original)
        {
            var result = new DictionaryComparisonMetaAsQuestionResult { NotAnswered = new HashSet<MetaAsQuestion>(), Removed = new HashSet<MetaAsQuestion>(), Edited = new HashSet<MetaAsQuestion>(), Answered = new HashSet<MetaAsQuestion>() };

            //iterate over current statement to get erased or edited in pivot term
            foreach (var kvp in current)
            {
                //if not exists, erased from pivot
                if (!original.ContainsKey(kvp.Key))
                {
                    // A key the pivot no longer holds means the statement was deleted in the pivot
                    // term.
                    result.Removed.Add(kvp.Value);
                }
                else
                {
                    //if exisits and are edited we return especific list with edited reported
                    if (!kvp.Value.Equals(original[kvp.Key]))
                    {
                        // Equality is MetaAsQuestion.Equals; an unequal pair yields the pivot's
                        // version carrying this term's answers.
                        MetaAsQuestion edited = MockAnswerUsingEditedPivotForMetaAsQuestion(original, kvp);
                        result.Edited.Add(edited);
                    }
                    else
                    { result.Answered.Add(kvp.Value); }
                }
            }
            //and iterate over pivot statements, to get new questions
            foreach (var kvp in original)
            {
                // Keys found only in the pivot are statements this term has not answered yet.
                if (!current.ContainsKey(kvp.Key)) { result.NotAnswered.Add(kvp.Value); }
            }

            return result;
        }

        /// <summary>
        /// Takes the pivot dictionary's own entry, not a copy, and overwrites its response, case
        /// law, doctrinal, range and legislative fields with the term's values. This keeps the
        /// pivot's question text and puts the term's answers on it, and the change also shows in
        /// the original dictionary.
        /// </summary>
        private static MetaAsQuestion MockAnswerUsingEditedPivotForMetaAsQuestion(Dictionary<string, MetaAsQuestion> original, KeyValuePair<string, MetaAsQuestion> kvp)
        {
            var edited = original[kvp.Key];
            edited.response = kvp.Value.response;
            edited.caseLawResponse = kvp.Value.caseLawResponse;
            edited.caseLawRationale = kvp.Value.caseLawRationale;
            edited.caseLawNational = kvp.Value.caseLawNational;
            edited.doctrinalResponse = kvp.Value.doctrinalResponse;
            edited.doctrinalRationale = kvp.Value.doctrinalRationale;
            edited.doctrinalNational = kvp.Value.doctrinalNational;
            edited.lrRangeResponse = kvp.Value.lrRangeResponse;
            edited.lrRangeRationale = kvp.Value.lrRangeRationale;
            edited.lrRangeNational = kvp.Value.lrRangeNational;
            edited.legislativeResponse = kvp.Value.legislativeResponse;
            edited.legislativeRationale = kvp.Value.legislativeRationale;
            edited.legislativeNational = kvp.Value.legislativeNational;
            return edited;
        }

        /// <summary>
        /// Same upsert steps as AddAttribute under the "AttributeForTerm" tag; sessionId is not
        /// read here.
        /// </summary>
        public MetaAsAttribute AddAtributeForTerm(string sessionId, Term term, MetaAsAttribute attribute)
        {
            Dictionary<string, MetaAsAttribute> atributes = new Dictionary<string, MetaAsAttribute>();
            MetaAsAttribute attrAdded = null;

            Meta metaCurrentAttributesForTerm = term?.GetMetasOfThisTerm()?
                .Where(metaToFind => string.Compare("AttributeForTerm", metaToFind.TagAsString) == 0)?
                .FirstOrDefault();


            if (metaCurrentAttributesForTerm != null && metaCurrentAttributesForTerm.Artifact != null)
            {
                //deserialize from Meta
                atributes = metaCurrentAttributesForTerm.ValueAsString.Deserialize<Dictionary<string, MetaAsAttribute>>();

                if (atributes.ContainsKey(attribute.id))
                {
                    atributes.Remove(attribute.id);
                    atributes.Add(attribute.id, attribute);
                    attrAdded = attribute;
                }
                else
                {
                    atributes.Add(attribute.id, attribute);
                    attrAdded = attribute;
                }

                metaCurrentAttributesForTerm.ValueAsString = atributes.Serialize(true, out bool result);
                metaCurrentAttributesForTerm.Artifact?.SaveIncremental();
            }
            else
            {
                atributes.Add(attribute.id, attribute);
                string serializedAttributes = atributes.Serialize(true, out bool result);
                // The meta is created only when Serialize sets its out flag to true; otherwise the
                // method returns null.
                if (result)
                {
                    term.CreateSimpleMetaInThisTerm("AttributeForTerm", serializedAttributes);
                    attrAdded = attribute;
                }
            }

            return attrAdded;
        }

        /// <summary>
        /// Returns the removed attribute, or null when the meta, its artifact or the id is missing;
        /// in those cases nothing is saved.
        /// </summary>
        public MetaAsAttribute RemoveAtributeForTerm(string sessionId, Term term, string attributeId)
        {
            MetaAsAttribute attrRemoved = null;
            Dictionary<string, MetaAsAttribute> atributes = new Dictionary<string, MetaAsAttribute>();

            // Unlike the add methods, term is not null-checked here, and GetMetasOfThisTerm is
            // called without a null-conditional.
            Meta metaCurrentAttributesForTerm = term.GetMetasOfThisTerm().Where(m => string.Compare("AttributeForTerm", m.TagAsString) == 0)?.FirstOrDefault();

            if (metaCurrentAttributesForTerm != null && metaCurrentAttributesForTerm.Artifact != null)
            {
                atributes = metaCurrentAttributesForTerm.ValueAsString.Deserialize<Dictionary<string, MetaAsAttribute>>();
                if (atributes.ContainsKey(attributeId))
                {
                    attrRemoved = atributes[attributeId];
                    atributes.Remove(attributeId);

                    // Serialization and save happen only when an entry was actually removed.
                    metaCurrentAttributesForTerm.ValueAsString = atributes.Serialize(true, out bool result);

                    metaCurrentAttributesForTerm.Artifact?.SaveIncremental();
                }
            }

            return attrRemoved;
        }

        /// <summary>
        /// Returns an empty list when no "AttributeForTerm" meta exists, and null when its text
        /// deserializes to null.
        /// </summary>
        public List<MetaAsAttribute> GetAtributesForTerm(CAKEEngine engine, Term term)
        {
            List<MetaAsAttribute> result = new List<MetaAsAttribute>();

            Meta metaCurrentAttributesForTerm = term.GetMetasOfThisTerm()?
                .Distinct()?
                .FirstOrDefault(metaToFind => string.Compare("AttributeForTerm", metaToFind.TagAsString) == 0);

            Dictionary<string, MetaAsAttribute> atributes = new Dictionary<string, MetaAsAttribute>();

            if (metaCurrentAttributesForTerm != null)
            {
                //deserialize from Meta
                Dictionary<string, MetaAsAttribute> currentAtributes = metaCurrentAttributesForTerm.ValueAsString.Deserialize<Dictionary<string, MetaAsAttribute>>();
                result = currentAtributes?.Values?.ToList();
            }
            return result;
        }

        /// <summary>
        /// Attribute version of GetStatementsAvailable, working with the same pivot lookup and
        /// removal save. Edited attributes are returned but not marked with a status or written
        /// back into current.
        /// </summary>
        public bool GetAtributesForTermAvailable(CAKEEngine engine, Term term,
            out List<MetaAsAttribute> answered, out List<MetaAsAttribute> notAnswered,
            out List<MetaAsAttribute> edited, out List<MetaAsAttribute> removed)
        {

            bool result = true;
            answered = new List<MetaAsAttribute>();
            notAnswered = new List<MetaAsAttribute>();
            edited = new List<MetaAsAttribute>();
            removed = new List<MetaAsAttribute>();

            string currentStatements = string.Empty;
            Dictionary<string, MetaAsAttribute> current = new Dictionary<string, MetaAsAttribute>();
            Dictionary<string, MetaAsAttribute> original = new Dictionary<string, MetaAsAttribute>();

            Meta metaCurrentStatements = term.GetMetasOfThisTerm()?
                .Distinct()?
                .FirstOrDefault(metaToFind => string.Compare("AttributeForTerm", metaToFind.TagAsString) == 0);

            // A deserialization failure is swallowed, leaving current empty, so all pivot
            // attributes are then reported as not answered.
            if (metaCurrentStatements != null)
            {
                try
                {
                    //deserialize from Meta
                    current = metaCurrentStatements.ValueAsString.Deserialize<Dictionary<string, MetaAsAttribute>>();
                }
                catch { }
            }

            //get statements form pivot term if exists
            if (!term.IsPivotLanguage() && term.TranslationInPivot != null)
            {
                // The pivot lookup follows the synonym's first head term, as the statement version
                // does.
                term = term.TranslationInPivot.IsSynonym ? term.TranslationInPivot.FirstHeadTerm() : term.TranslationInPivot;
                try
                {
                    Meta metaStatements = term.GetMetasOfThisTerm()?.Where(meta => string.Compare("AttributeForTerm", meta.TagAsString) == 0)?.FirstOrDefault();
                    original = metaStatements?.ValueAsString.Deserialize<Dictionary<string, MetaAsAttribute>>();
                }
                catch { }
            }

            DictionaryComparationResultAttributesForTerm difs = new DictionaryComparationResultAttributesForTerm();
            //if current dictionary is empty, we not answer any question, all pivot question not answered
            if ((current?.Count == 0 && original?.Count > 0))
            {
                foreach (var kvp in original.Values)
                {
                    difs.NotAnswered.Add(kvp);
                }
            }
            //if not, we compare
            else if (current?.Count > 0 && original?.Count > 0)
            {
                difs = CompareAttributesForTermDictionaries(current, original);
            }


            //Remove from current dictionary erased statement
            if (difs.Removed.Count > 0)
            {
                // Removed attributes are dropped by id, and the trimmed dictionary is saved to
                // this term's meta.
                foreach (var kvp in difs.Removed)
                {
                    current.Remove(kvp.id);
                }

                try
                {
                    // As for statements, the out flag of Serialize becomes the method's return
                    // value, and exceptions during the save are swallowed.
                    metaCurrentStatements.ValueAsString = current.Serialize(true, out result);
                    metaCurrentStatements.Artifact?.SaveIncremental();
                }
                catch { }
            }


            notAnswered = difs.NotAnswered?.ToList();
            removed = difs.Removed?.ToList();
            edited = difs.Edited?.ToList();
            answered = difs.Answered?.ToList();

            return result;
        }


        /// <summary>
        /// Same key-based split as CompareMetaAsQuestionDictionaries, using MetaAsAttribute.Equals
        /// to detect edits.
        /// </summary>
        private DictionaryComparationResultAttributesForTerm CompareAttributesForTermDictionaries(Dictionary<string, MetaAsAttribute> current, Dictionary<string, MetaAsAttribute> original)
        {
            var result = new DictionaryComparationResultAttributesForTerm { NotAnswered = new HashSet<MetaAsAttribute>(), Removed = new HashSet<MetaAsAttribute>(), Edited = new HashSet<MetaAsAttribute>(), Answered = new HashSet<MetaAsAttribute>() };

            //iterate over current statement to get erased or edited in pivot term
            foreach (var kvp in current)
            {
                //if not exists, erased from pivot
                if (!original.ContainsKey(kvp.Key))
                {
                    result.Removed.Add(kvp.Value);
                }
                else
                {
                    //if exisits and are edited we return especific list with edited reported
                    if (!kvp.Value.Equals(original[kvp.Key]))
                    {
                        MetaAsAttribute edited = MockAnswerUsingEditedPivotAttributesForTerm(original, kvp);
                        result.Edited.Add(edited);
                    }
                    else
                    { result.Answered.Add(kvp.Value); }
                }
            }
            //and iterate over pivot statements, to get new questions
            foreach (var kvp in original)
            {
                // Attributes present only in the pivot are returned as not answered.
                if (!current.ContainsKey(kvp.Key)) { result.NotAnswered.Add(kvp.Value); }
            }

            return result;
        }

        /// <summary>
        /// Starts from the pivot's entry and copies id, value, isVisible, additionalComments, url
        /// and euros from the term's attribute. Whatever the pivot entry holds beyond these six
        /// fields is kept.
        /// </summary>
        private static MetaAsAttribute MockAnswerUsingEditedPivotAttributesForTerm(Dictionary<string, MetaAsAttribute> original, KeyValuePair<string, MetaAsAttribute> kvp)
        {
            var edited = original[kvp.Key];
            edited.id = kvp.Value.id;
            edited.value = kvp.Value.value;
            edited.isVisible = kvp.Value.isVisible;
            edited.additionalComments = kvp.Value.additionalComments;
            edited.url = kvp.Value.url;
            edited.euros = kvp.Value.euros;
            return edited;
        }
    }
}
