/*
 * Turns natural-language requirement sentences into LTL formula strings in one of two output
 * styles, Modes.Acacia or Modes.Strix. Every public Transform overload forwards to a
 * Transform_Private overload, and the SRL and string batch forms end in the single-string one.
 * That path indexes the sentence into relationships and tokens, orders the relationships by word
 * position, and prunes those covered by a larger pattern. Process_Operators then joins condition
 * and action predicates built by GetPredicateFromRelationship. Term caches keep one variable name
 * per synonym or antonym group. _GeneratedStatements records every result, an End relationship
 * rewrites earlier results in it, and the SRL artifact list is realigned to that history.
 */
using Cake.Transformations.Transformations.LTL.Resources;
using Cake.Engine;
using Cake.Indexer;
using Cake.Indexer.PatternsTree;
using SRL.DataManagement;
using SRL.ResourceShape;
using SRL.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Cake.Transformations.Transformations.LTL.Implementation
{
    internal partial class NLP2LTL
    {
        #region ConstantsAndProperties
        /// <summary>
        /// Operator texts written into the formula. The binary ones carry their own surrounding
        /// spaces, so ProcessToExtractPredicate adds no extra space next to them. The one-letter
        /// unary operators are placed in front of an opening parenthesis by
        /// GetPredicateFromRelationship.
        /// </summary>
        public const string IMPLICATION = " -> ";
        public const string EQUIVALENCE = " <-> ";
        public const string ALWAYS_G = "G";
        public const string EVENTUALY_F = "F";
        public const string NEGATION = "!";
        public const string NEXT_X = "X";
        public const string RELEASE_R = "R";
        public const string UNTIL_U = "U";
        public const string OR = " || ";
        public const string AND = " && ";
        public const string EXCLUSIVE_DISJUNCTION = "^";
        private const string END = "End";
        /// <summary>
        /// Placeholders left inside a predicate until SetValues fills them. {0} marks a term used
        /// as written and {1} a term reached through an antonym. Leaving them open lets a negation
        /// or an End relationship swap the two before the final values go in.
        /// </summary>
        private const string TRUE_VALUES_FORMAT = "{0}";
        private const string FALSE_VALUES_FORMAT = "{1}";
        /// <summary>
        /// Values SetValues puts into the placeholders. Modes.Acacia writes them as they are, while
        /// Modes.Strix turns "1" into no prefix and "0" into the "!" prefix.
        /// </summary>
        private const string TRUE_VALUE = "1";
        private const string FALSE_VALUE = "0";
        /// <summary>
        /// Predicate shapes for each mode. With system Pump and state On, the Acacia form gives
        /// "Pump_On={0}", and the Strix form, fed lower-cased names, gives "{0}pump_on". The
        /// additional forms put the subKind in the middle, as in "Pump_End_On={0}" and
        /// "{0}pump_end_on".
        /// </summary>
        private const string ATOMIC_PREDICATE_FORMAT_ACACIA = "{0}_{1}={2}";
        private const string ATOMIC_PREDICATE_FORMAT_STRIX = "{2}{0}_{1}";
        private const string ADDITIONAL_PREDICATE_FORMAT_ACACIA = "{0}_{1}_{2}={3}";
        private const string ADDITIONAL_PREDICATE_FORMAT_STRIX = "{3}{0}_{1}_{2}";
        public const string OPEN_PARENTHESIS = "(";
        public const string CLOSE_PARENTHESIS = ")";
        private const string SPACE = " ";
        /// <summary>
        /// JOIN_WITH_COMMA separates names in the variable lists. nameArtifactFormat names a new
        /// SRL artifact as the source artifact's name, a dash, and the new identifier.
        /// </summary>
        private const string JOIN_WITH_COMMA = "{0}, {1}";
        private const string nameArtifactFormat = "{0} - {1}";

        /// <summary>
        /// Set only from the indexer's Repository in the constructor, so it is null whenever the
        /// indexer is null.
        /// </summary>
        private CAKEEngine _Engine = null;
        private Cake.Indexer.Indexer _Indexer = null;
        /// <summary>
        /// Caches keyed by a term's normalized name, lower-cased under Modes.Strix. The first term
        /// stored for a name wins, and GetTermToUse also looks up synonyms and antonyms here, so
        /// later sentences reuse the same variable. They last until Dispose, across every Transform
        /// call.
        /// </summary>
        private Dictionary<string, Term> _SystemsUsedByName = null;
        private Dictionary<string, Term> _StatesUsedByName = null;
        /// <summary>
        /// Every string result in call order, including empty ones. Transform_Private hands out a
        /// copy of it as the history, and SetAdditionalPredicate may replace it with rewritten
        /// statements.
        /// </summary>
        private HashSet<string> _GeneratedStatements = null;
        /// <summary>
        /// Created on the first SRL artifact transform and realigned by that overload against
        /// _GeneratedStatements. Dispose does not touch it.
        /// </summary>
        private List<SRL.ResourceShape.Artifact> _InternalAllTransformationsSoFarAsSRLArtifact = null;
        /// <summary>
        /// Chooses the predicate syntax and the casing of names in all generated text. Set by the
        /// constructor and by SetMode.
        /// </summary>
        private Modes _Mode = Modes.Acacia;

        /// <summary>
        /// These semantic items are read from the engine on every access and come back null when
        /// there is no engine. Checks such as IsCondition therefore test them for null before
        /// comparing internal codes.
        /// </summary>
        private SemanticItem LTL_GenerationType
        {
            get
            {
                return _Engine?.Semantics_LTL_Generation;
            }
        }
        private SemanticItem ConditionType
        {
            get
            {
                return _Engine?.Semantics_LTL_State_Condition;
            }
        }
        private SemanticItem ConditionORType
        {
            get
            {
                return _Engine?.Semantics_LTL_State_Or_Condition;
            }
        }
        private SemanticItem ConditionANDType
        {
            get
            {
                return _Engine?.Semantics_LTL_State_And_Condition;
            }
        }
        private SemanticItem ActionType
        {
            get
            {
                return _Engine?.Semantics_LTL_State_Action;
            }
        }
        private SemanticItem ActionORType
        {
            get
            {
                return _Engine?.Semantics_LTL_State_or_Action;
            }
        }
        private SemanticItem ActionANDType
        {
            get
            {
                return _Engine?.Semantics_LTL_State_and_Action;
            }
        }
        private SemanticItem Always_G
        {
            get
            {
                return _Engine?.Semantics_LTL_Unary_Operators_Always;
            }
        }
        private SemanticItem Eventualy_F
        {
            get
            {
                return _Engine?.Semantics_LTL_Unary_Operators_Eventually;
            }
        }
        private SemanticItem Negation
        {
            get
            {
                return _Engine?.Semantics_LTL_Unary_Operators_Negation;
            }
        }
        private SemanticItem Next_X
        {
            get
            {
                return _Engine?.Semantics_LTL_Unary_Operators_Next;
            }
        }
        private SemanticItem Release_R
        {
            get
            {
                return _Engine?.Semantics_LTL_Unary_Operators_Release;
            }
        }
        private SemanticItem Until_U
        {
            get
            {
                return _Engine?.Semantics_LTL_Unary_Operators_Until;
            }
        }
        private SemanticItem OrLink
        {
            get
            {
                return _Engine?.Semantics_LTL_Links_Or;
            }
        }
        private SemanticItem AndLink
        {
            get
            {
                return _Engine?.Semantics_LTL_Links_And;
            }
        }
        private SemanticItem Equivalence
        {
            get
            {
                return _Engine?.Semantics_LTL_Equivalent;
            }
        }
        private SemanticItem EndSubType
        {
            get
            {
                return _Engine?.Semantics_LTL_End;
            }
        }

        #endregion ConstantsAndProperties

        #region PublicMethods
        /// <summary>
        /// The engine comes from the indexer, so the single indexer argument supplies both.
        /// InitCaches then gives the instance empty term caches and an empty history.
        /// </summary>
        public NLP2LTL(Cake.Indexer.Indexer indexer, Modes mode)
        {
            _Indexer = indexer;
            _Engine = null;
            _Mode = mode;
            if (_Indexer != null)
            {
                _Engine = _Indexer.Repository;
            }
            InitCaches();
        }
        private void InitCaches()
        {
            _SystemsUsedByName = new Dictionary<string, Term>();
            _StatesUsedByName = new Dictionary<string, Term>();
            _GeneratedStatements = new HashSet<string>();
        }
        /// <summary>
        /// Drops the engine, the indexer, the term caches and the string history. The SRL artifact
        /// list stays as it is.
        /// </summary>
        public void Dispose()
        {
            _Engine = null;
            _Indexer = null;
            if (_SystemsUsedByName != null)
            {
                _SystemsUsedByName.Clear();
                _SystemsUsedByName = null;
            }
            if (_StatesUsedByName != null)
            {
                _StatesUsedByName.Clear();
                _StatesUsedByName = null;
            }
            if (_GeneratedStatements != null)
            {
                _GeneratedStatements.Clear();
                _GeneratedStatements = null;
            }
        }
        /// <summary>
        /// Only later output changes. Cache keys keep the casing of the mode in force when they
        /// were stored, so a key stored under Modes.Acacia will not match the lower-cased lookup
        /// name used under Modes.Strix.
        /// </summary>
        public bool SetMode(Modes mode)
        {
            _Mode = mode;
            return _Mode == mode;
        }
        /// <summary>
        /// The SRL overloads and the string batch all end in the single-string Transform_Private,
        /// which does the actual work.
        /// </summary>
        public string Transform(string inputsAsString, ref string inputVariables, ref string outputVariables, ref string log, out IEnumerable<string> allTransformationsSoFar)
        {
            return Transform_Private(inputsAsString, ref inputVariables, ref outputVariables, ref log, out allTransformationsSoFar);
        }
        public IEnumerable<string> Transform(IEnumerable<string> inputsAsString, 
            ref Dictionary<string, Tuple<string, string>> inputAndOutputVariablesByResult, ref string log, out IEnumerable<string> allTransformationsSoFar)
        {
            return Transform_Private(inputsAsString, ref inputAndOutputVariablesByResult, ref log, out allTransformationsSoFar);
        }
        public Cake.Engine.Artifact Transform(Cake.Engine.Artifact inputAsCakeArtifact, ref string log, out IEnumerable<Cake.Engine.Artifact> allTransformationsSoFar)
        {
            return Transform_Private(inputAsCakeArtifact, ref log, out allTransformationsSoFar);
        }
        public IEnumerable<Cake.Engine.Artifact> Transform(IEnumerable<Cake.Engine.Artifact> inputsAsCakeArtifacts, ref string log, out IEnumerable<Cake.Engine.Artifact> allTransformationsSoFar)
        {
            return Transform_Private(inputsAsCakeArtifacts, ref log, out allTransformationsSoFar);
        }
        public SRL.ResourceShape.Artifact Transform(SRL.ResourceShape.Artifact inputAsSRLArtifact, ref string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
        {
            return Transform_Private(inputAsSRLArtifact, ref log, out allTransformationsSoFar);
        }
        public IEnumerable<SRL.ResourceShape.Artifact> Transform(IEnumerable<SRL.ResourceShape.Artifact> inputsAsSRLArtifacts, ref string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
        {
            return Transform_Private(inputsAsSRLArtifacts, ref log, out allTransformationsSoFar);
        }
        #endregion PublicMethods

        #region Transformations
        /// <summary>
        /// Produces one formula for one sentence and records it. The result is "" when the input is
        /// blank, the indexer or engine is missing, or indexing yields no relationships or no
        /// tokens. That empty result is still added to _GeneratedStatements, and log is overwritten
        /// only when a message was produced.
        /// </summary>
        private string Transform_Private(string inputAsString, ref string inputVariables, ref string outputVariables, ref string log, out IEnumerable<string> allTransformationsSoFar)
        {
            StringBuilder ltl = new StringBuilder();
            string result;
            StringBuilder msj = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(inputAsString))
            {
                if (_Indexer != null && _Engine != null)
                {
                    #region Tokenize with Indexer and get the RSHPs
                    List<AuthoringInfo> authoringInfos;
                    //Create artifact based on the input, to tokenize in Indexer
                    Cake.Engine.Artifact artifact = new Cake.Engine.Artifact(_Engine, string.Format("LTL - Transformation ({0})", Guid.NewGuid().ToString()), _Engine.ObjectArtifactType, string.Empty, null, _Engine.WorkingLanguage);
                    //refresh the PatternTree
                    _Indexer.RefreshPatternsTreeWithAllIndexablePatterns();
                    // The sentence is indexed into a scratch artifact named with a fresh GUID. The
                    // pattern tree is refreshed first so that every indexable pattern takes part.
                    // Relationships land on the artifact, and the tokens come back in the
                    // authoring infos.
                    authoringInfos = _Indexer.IndexText(inputAsString, artifact);
                    #endregion

                    #region Generate the LTL statement based on the RSHPs and the input phrase
                    // Only the first authoring info's input phrase is used. The relationships are
                    // sorted by word position before pruning, because Process_Operators depends on
                    // that order to place the implication arrow and the links.
                    if (artifact != null && artifact.RSHPs?.Count > 0 && authoringInfos?.FirstOrDefault()?.InputPhrase?.Count > 0)
                    {
                        var x = GetSortedRelationshipsByPosition(artifact.RSHPs);
                        x = RemoveSubRelationships(x);
                        ltl.Append(Process_Operators(x, authoringInfos.FirstOrDefault().InputPhrase, ref inputVariables, ref outputVariables));
                    }
                    else
                    {
                        // A lack of relationships is reported before a lack of tokens. When both
                        // are missing, only the relationship message is logged.
                        if (artifact != null && !(artifact.RSHPs?.Count > 0))
                        {
                            msj.AppendLine(string.Format(LTLResources.RSHPsIsNullOrEmptyFormat, inputAsString)); 
                        }
                        else if (authoringInfos != null && !(authoringInfos.FirstOrDefault()?.InputPhrase?.Count > 0))
                        {
                            msj.AppendLine(string.Format(LTLResources.TokensIsNullOrEmptyFormat, inputAsString));
                        }
                    }
                    #endregion
                }
                else
                {
                    // Because _Engine comes from the indexer, a missing indexer also leaves
                    // _Engine null. This branch then reports the engine message rather than the
                    // indexer one.
                    if (_Engine == null)
                    {
                        msj.AppendLine(LTLResources.EngineIsNull);
                    }
                    else if (_Indexer == null)
                    {
                        msj.AppendLine(LTLResources.IndexerIsNull);
                    }
                }
            }
            else
            {
                msj.AppendLine(LTLResources.InputStringNull);
            }
            if (msj.Length > 0)
            {
                log = msj.ToString();
            }
            result = ltl.ToString();
            // A result already in the history is not added twice. The caller gets a new HashSet
            // built from the history, so later rewrites of _GeneratedStatements do not change the
            // set the caller already holds.
            _GeneratedStatements.Add(result);
            allTransformationsSoFar = new HashSet<string>(_GeneratedStatements);
            return result;
        }
        /// <summary>
        /// inputVariables and outputVariables are shared across the loop and only grow, so the
        /// tuple stored for each result lists the variables of that sentence and of every earlier
        /// one in the batch. A result already in the dictionary keeps its first tuple, and blank
        /// results are dropped. A null or empty batch returns an empty list and leaves
        /// allTransformationsSoFar null; otherwise it is the history after the last sentence.
        /// </summary>
        public IEnumerable<string> Transform_Private(IEnumerable<string> inputsAsString,
            ref Dictionary<string, Tuple<string, string>> inputAndOutputVariablesByResult, ref string log, out IEnumerable<string> allTransformationsSoFar)
        {
            allTransformationsSoFar = null;
            List<string> result = new List<string>();
            string inputVariables = string.Empty;
            string outputVariables = string.Empty;
            StringBuilder logToReturn = new StringBuilder();
            if (inputsAsString != null && inputsAsString.Count() > 0)
            {
                if (inputAndOutputVariablesByResult == null)
                {
                    inputAndOutputVariablesByResult = new Dictionary<string, Tuple<string, string>>();
                }
                string transformedResult;
                foreach (string inputAsString in inputsAsString)
                {
                    transformedResult = Transform_Private(inputAsString, ref inputVariables, ref outputVariables, ref log, out allTransformationsSoFar);
                    if (!string.IsNullOrWhiteSpace(transformedResult))
                    {
                        result.Add(transformedResult);
                        if (!inputAndOutputVariablesByResult.ContainsKey(transformedResult))
                        {
                            inputAndOutputVariablesByResult.Add(transformedResult, new Tuple<string, string>(inputVariables, outputVariables));
                        }
                    }
                    // log goes into each call by reference and keeps its value when a call reports
                    // nothing. Each non-blank value present after a call is collected, and the
                    // joined text replaces log at the end.
                    if (!string.IsNullOrWhiteSpace(log))
                    {
                        logToReturn.AppendLine(log);
                    }
                }
            }
            if (logToReturn.Length > 0)
            {
                log = logToReturn.ToString();
            }
            return result;
        }
        /// <summary>
        /// Runs the single-artifact transform on each input and keeps the non-null results.
        /// allTransformationsSoFar comes from the last call, and the collected log lines replace
        /// log.
        /// </summary>
        private IEnumerable<Cake.Engine.Artifact> Transform_Private(IEnumerable<Cake.Engine.Artifact> inputsAsCakeArtifacts, ref string log, out IEnumerable<Cake.Engine.Artifact> allTransformationsSoFar)
        {
            allTransformationsSoFar = null;
            List<Cake.Engine.Artifact> result = new List<Cake.Engine.Artifact>();
            StringBuilder logToReturn = new StringBuilder();
            if (inputsAsCakeArtifacts != null && inputsAsCakeArtifacts.Count() > 0)
            {
                Cake.Engine.Artifact transformedResult;
                foreach (Cake.Engine.Artifact input in inputsAsCakeArtifacts)
                {
                    transformedResult = Transform_Private(input, ref log, out allTransformationsSoFar);
                    if (transformedResult != null)
                    {
                        result.Add(transformedResult);
                    }
                    if (!string.IsNullOrWhiteSpace(log))
                    {
                        logToReturn.AppendLine(log);
                    }
                }
            }
            if (logToReturn.Length > 0)
            {
                log = logToReturn.ToString();
            }
            return result;
        }
        /// <summary>
        /// Wraps the formula for one SRL artifact as a new work-product artifact. It also keeps
        /// each artifact of _InternalAllTransformationsSoFarAsSRLArtifact with its own formula of
        /// the string history returned from the string transform.
        /// </summary>
        private SRL.ResourceShape.Artifact Transform_Private(SRL.ResourceShape.Artifact inputAsSRLArtifact, ref string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
        {
            SRL.ResourceShape.Artifact artifactTransformed = null;
            allTransformationsSoFar = null;
            if (_InternalAllTransformationsSoFarAsSRLArtifact == null)
            {
                _InternalAllTransformationsSoFarAsSRLArtifact = new List<SRL.ResourceShape.Artifact>();
            }
            if (inputAsSRLArtifact != null)
            {
                string ltl;
                string inputVariables = string.Empty;
                string outputVariables = string.Empty;
                IEnumerable<string> allTransformationsSoFarAsStrings;
                // The history is copied before the string transform so that GetFormulasByArtifact
                // can find where each kept artifact's formula stood before an End rewrite changed
                // it.
                List<string> statementsBefore = _GeneratedStatements.ToList();
                ltl = Transform_Private(inputAsSRLArtifact.Description, ref inputVariables, ref outputVariables, ref log, out allTransformationsSoFarAsStrings);
                if (!string.IsNullOrWhiteSpace(ltl))
                {
                    // The new work-product artifact holds the formula as its description and
                    // carries the variables and the source identifier as properties. The input
                    // artifact is marked as processed only when a formula came out.
                    artifactTransformed = new SRL.ResourceShape.Artifact();
                    if (string.IsNullOrWhiteSpace(artifactTransformed.Identifier))
                    {
                        artifactTransformed.Identifier = Guid.NewGuid().ToString();
                    }
                    artifactTransformed.Name = string.Format(nameArtifactFormat, inputAsSRLArtifact.Name, artifactTransformed.Identifier);
                    artifactTransformed.Type = SRLShapeConstants.EngineeringStudioWorkproductArtifactType;
                    artifactTransformed.Description = ltl;
                    artifactTransformed.AddProperty(new SRL.ResourceShape.Property("inputVariables", inputVariables));
                    artifactTransformed.AddProperty(new SRL.ResourceShape.Property("outputVariables", outputVariables));
                    artifactTransformed.AddProperty(new SRL.ResourceShape.Property("fromArtifactIds", Cake.Transformations.Utils.UtilsForTransformations.GetIdentifierFromArtifact(inputAsSRLArtifact)));
                    inputAsSRLArtifact.AddProperty(new SRL.ResourceShape.Property("ProcessedByTransformation", true.ToString()));
                }

                bool updatedFound = false;
                // updatedFound is set only when the internal list is built from scratch. In that
                // case artifactTransformed is already among the added artifacts, because its
                // formula was just added to the history. In the other branches it is appended
                // after realignment.
                if(artifactTransformed != null && allTransformationsSoFarAsStrings != null && allTransformationsSoFarAsStrings.Count() > 0)
                {
                    // Branches on internal list size versus history size. Each artifact is paired
                    // with the formula that now stands where its own stood in the history before
                    // this call.
                    if(_InternalAllTransformationsSoFarAsSRLArtifact.Count < allTransformationsSoFarAsStrings.Count())
                    {
                        // Take a first SRL call with history ["G(Pump_On=1)", "Pump_On=1 ->
                        // Fan_On=1"], where the second entry is this call's result. The first
                        // entry becomes a new artifact named after this input, the second reuses
                        // artifactTransformed, and both join the list. Blank history entries are
                        // skipped.
                        if (_InternalAllTransformationsSoFarAsSRLArtifact.Count == 0)
                        {
                            SRL.ResourceShape.Artifact artifact;
                            foreach (string result in allTransformationsSoFarAsStrings.Where(s => !string.IsNullOrWhiteSpace(s)))
                            {
                                artifact = result == ltl ? artifactTransformed : new SRL.ResourceShape.Artifact() {  Type = SRLShapeConstants.EngineeringStudioWorkproductArtifactType };
                                if (string.IsNullOrWhiteSpace(artifact.Identifier))
                                {
                                    artifact.Identifier = Guid.NewGuid().ToString();
                                }
                                artifact.Name = string.Format(nameArtifactFormat, inputAsSRLArtifact.Name, artifact.Identifier);
                                artifact.Description = result;
                                _InternalAllTransformationsSoFarAsSRLArtifact.Add(artifact);
                                updatedFound = true;
                            }
                        }
                        else
                        {
                            // The list is shorter than the history but not empty. The kept
                            // artifacts get their realigned formulas, and artifactTransformed is
                            // appended below because updatedFound stays false.
                            var allTransformationsSoFarAsStringsAsList = GetFormulasByArtifact(statementsBefore, allTransformationsSoFarAsStrings);
                            for (int index =0; index < _InternalAllTransformationsSoFarAsSRLArtifact.Count; index ++)
                            {
                                _InternalAllTransformationsSoFarAsSRLArtifact[index].Description = allTransformationsSoFarAsStringsAsList[index];
                            }
                        }
                    }
                    else if(_InternalAllTransformationsSoFarAsSRLArtifact.Count == allTransformationsSoFarAsStrings.Count())
                    {
                        // The same realignment runs when the list already matches the history in
                        // size. The new artifact is still appended afterwards, so the list can end
                        // up longer than the history.
                        var allTransformationsSoFarAsStringsAsList = GetFormulasByArtifact(statementsBefore, allTransformationsSoFarAsStrings);
                        for (int index = 0; index < _InternalAllTransformationsSoFarAsSRLArtifact.Count; index++)
                        {
                            _InternalAllTransformationsSoFarAsSRLArtifact[index].Description = allTransformationsSoFarAsStringsAsList[index];
                        }
                    }
                    else if(_InternalAllTransformationsSoFarAsSRLArtifact.Count > allTransformationsSoFarAsStrings.Count() && allTransformationsSoFarAsStrings.Count() != 0)
                    {
                        // GetFormulasByArtifact returns one formula per kept artifact, so this
                        // loop covers the whole internal list even though the history is shorter.
                        var allTransformationsSoFarAsStringsAsList = GetFormulasByArtifact(statementsBefore, allTransformationsSoFarAsStrings);
                        for (int index = 0; index < allTransformationsSoFarAsStringsAsList.Count; index++)
                        {
                            _InternalAllTransformationsSoFarAsSRLArtifact[index].Description = allTransformationsSoFarAsStringsAsList[index];
                        }
                    }
                }
                if (artifactTransformed != null && !updatedFound)
                {
                    _InternalAllTransformationsSoFarAsSRLArtifact.Add(artifactTransformed);
                }
            }
            // The caller receives the internal list itself, so later SRL transforms keep changing
            // what it sees.
            allTransformationsSoFar = _InternalAllTransformationsSoFarAsSRLArtifact;
            return artifactTransformed;
        }
        /// <summary>
        /// The formula of each SRL artifact kept so far, by the artifact's index. The history keeps
        /// its order when an End predicate rewrites it, so an artifact's formula is the one that
        /// now stands where its description stood before the call.
        /// </summary>
        private List<string> GetFormulasByArtifact(List<string> statementsBefore, IEnumerable<string> statementsAfter)
        {
            List<string> after = statementsAfter.ToList();
            List<string> formulas = new List<string>();
            int position;
            foreach (SRL.ResourceShape.Artifact artifact in _InternalAllTransformationsSoFarAsSRLArtifact)
            {
                // Suppose an artifact's description "Pump_On=1 -> Fan_On=1" stood at index 0
                // before the call. It now takes whatever is at index 0 afterwards, such as
                // "(Pump_On=1 && Pump_End_On=0) -> Fan_On=1". A description that is not found, or
                // whose index is past the end of the new history, is kept as it was.
                position = statementsBefore.IndexOf(artifact.Description);
                formulas.Add(position >= 0 && position < after.Count ? after[position] : artifact.Description);
            }
            return formulas;
        }
        /// <summary>
        /// Runs the single SRL transform on each input and keeps the non-null results.
        /// allTransformationsSoFar ends up as the internal list after the last call, or null for a
        /// null or empty batch.
        /// </summary>
        private IEnumerable<SRL.ResourceShape.Artifact> Transform_Private(IEnumerable<SRL.ResourceShape.Artifact> inputsAsSRLArtifacts, ref string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
        {
            allTransformationsSoFar = null;
            List<SRL.ResourceShape.Artifact> result = new List<SRL.ResourceShape.Artifact>();
            StringBuilder logToReturn = new StringBuilder();
            if (inputsAsSRLArtifacts != null && inputsAsSRLArtifacts.Count() > 0)
            {
                SRL.ResourceShape.Artifact transformedResult;
                foreach (SRL.ResourceShape.Artifact input in inputsAsSRLArtifacts)
                {
                    transformedResult = Transform_Private(input, ref log, out allTransformationsSoFar);
                    if (transformedResult != null)
                    {
                        result.Add(transformedResult);
                    }
                    if (!string.IsNullOrWhiteSpace(log))
                    {
                        logToReturn.AppendLine(log);
                    }
                }
            }
            if (logToReturn.Length > 0)
            {
                log = logToReturn.ToString();
            }
            return result;
        }
        /// <summary>
        /// Renders ordered relationships into a formula. Conditions and actions keep separate
        /// counters, so a link operator is only searched between two conditions or between two
        /// actions, never across the boundary. In an implication, " -&gt; " is placed before the
        /// first action predicate. Returns "" unless at least one relationship is of the LTL
        /// generation kind.
        /// </summary>
        private string Process_Operators(TRCHashSet<RSHP> rshps, List<InputInfo> inputPhrase, ref string inputVariables, ref string outputVariables)
        {
            StringBuilder conditions = new StringBuilder(); //Builder for the('condictions')
            StringBuilder nextConditions = new StringBuilder(); //Builder for the condictions after actions.
            int conditionsPosition = 0;
            int actionPosition = 0;
            RSHP lastRSHP = null;
            // isImplication only needs at least one condition and one action somewhere in the set.
            // Without it no arrow is written, and the first action follows the conditions after a
            // single space.
            bool isImplication = IsImplication(rshps);
            string variables;
            // isFirstAction records that an action came before any condition, and isFirstCondition
            // that a condition came first. Once either is true the other can no longer be set.
            // That choice decides whether later conditions are spliced in front of the stashed
            // action text.
            bool isFirstAction = false;
            bool isFirstCondition = false;
            if (IsLTL(rshps))
            {
                foreach (RSHP rshp in rshps)
                {
                    // Handles an action written before its condition. For "B when A", the action
                    // gives " -> B". The condition then stashes that text, writes "A", and
                    // re-appends the stash, which yields "A -> B". Each later condition takes the
                    // stash off the end again, so "B when A or C" yields "A || C -> B".
                    if (IsCondition(rshp))
                    {
                        if (!isFirstAction)
                        {
                            isFirstCondition = true;
                        }
                        else
                        {
                            if (nextConditions.Length == 0)
                            {
                                nextConditions.Append(conditions.ToString());
                            }
                            conditions.Remove(conditions.Length - nextConditions.Length, nextConditions.Length);
                        }
                        variables = string.Empty;
                        ProcessToExtractPredicate(ref conditionsPosition, ref variables, rshp, lastRSHP, inputPhrase, ref conditions);
                        // The sentence-wide list grows by whole strings. New names are appended
                        // after ", " unless inputVariables already contains them as a substring,
                        // and that test also skips an empty variables string.
                        if (string.IsNullOrWhiteSpace(inputVariables))
                        {
                            inputVariables = variables;
                        }
                        else if (!inputVariables.Contains(variables))
                        {
                            inputVariables = string.Format(JOIN_WITH_COMMA, inputVariables, variables);
                        }
                        if (!isFirstCondition)
                        {
                            conditions.Append(nextConditions.ToString());
                        }
                    }
                    else if (IsAction(rshp))
                    {
                        if (!isFirstCondition)
                        {
                            isFirstAction = true;
                        }
                        // The arrow is written only before the first action. With conditions
                        // first, "if A then B" gives "A", then "A -> ", then "A -> B", and no
                        // space is added because the arrow already ends with one.
                        if (isImplication && actionPosition == 0)
                        {
                            conditions.Append(IMPLICATION); // Adding the ImplicationOperator
                        }
                        variables = string.Empty;
                        // Action predicates go into the same builder as the conditions.
                        // outputVariables grows in the same way as inputVariables.
                        ProcessToExtractPredicate(ref actionPosition, ref variables, rshp, lastRSHP, inputPhrase, ref conditions);
                        if (string.IsNullOrWhiteSpace(outputVariables))
                        {
                            outputVariables = variables;
                        }
                        else if (!outputVariables.Contains(variables))
                        {
                            outputVariables = string.Format(JOIN_WITH_COMMA, outputVariables, variables);
                        }
                    }
                    // lastRSHP is the previous relationship of either kind. The link search for a
                    // later condition or action therefore starts at the last word of whichever
                    // relationship came just before it.
                    lastRSHP = rshp;
                }
            }
            return conditions.ToString();
        }
        /// <summary>
        /// Increments the caller's per-kind counter, builds the predicate and appends it to result.
        /// From the second relationship of a kind onwards, the words between the previous
        /// relationship and this one are searched for a link. If none is found, the two predicates
        /// are separated by a single space instead.
        /// </summary>
        private void ProcessToExtractPredicate(ref int numberOfRSHPProcessed, ref string variables, RSHP rshp, RSHP lastRSHP,
            List<InputInfo> inputPhrase, ref StringBuilder result) 
        {
            numberOfRSHPProcessed++;
            string predicate = GetPredicateFromRelationship(rshp, ref variables);
            #region Check to add OR/AND between the first condition and the restOfConditions of this 'if'
            if (result == null)
            {
                result = new StringBuilder();
            }
            if (numberOfRSHPProcessed > 1)
            {
                int last = GetPositionOfLastKe(lastRSHP);
                int first = GetPositionOfFirstKe(rshp);
                string link = SearchLinkOrEqivalentOperatorBetweenPositions(last, first, inputPhrase);
                result.Append(link);
            }
            // A space is added only between two non-empty texts that do not already meet at a
            // space, so " -> " and " || " never get a doubled space.
            if (result?.Length>0 && 
                predicate?.Length>0 &&
                !result.ToString().EndsWith(SPACE) &&
                !predicate.ToString().StartsWith(SPACE))
            {
                result.Append(SPACE);
            }
            result.Append(predicate);
            #endregion Check to add OR/AND between the first condition and the restOfConditions of this 'if'
        }
        /// <summary>
        /// Because the object RSHP don't have the information to know if it has a OR/AND in the input phrase ('If A and B' -> [A], [B]), 
        /// I need to search the OR/AND in the positions between two task relationships ([A], [B]) and generate that relationship ([C=A && B]).
        /// </summary>
        /// <param name="firstPosition">Start position in the inputPhrase that will be analyzed</param>
        /// <param name="lastPosition">End position in the inputPhrase that will be analyzed</param>
        /// <param name="inputPhrase">Input phrase to analyze based on the positions</param>
        /// <returns></returns>
        private string SearchLinkOrEqivalentOperatorBetweenPositions(int firstPosition, int lastPosition, List<InputInfo> inputPhrase)
        {
            string link = string.Empty;
            if (_Indexer?.Repository != null && firstPosition >= 0 && lastPosition >= 0 && inputPhrase?.Count > 0)
            {
                // Positions are used as indexes into the phrase sorted by AbsolutePosition, and
                // both ends are inclusive. The first token whose clusters hold an OR or AND link
                // wins, with OR tested first, and an equivalence is accepted when there is no
                // link. Setting i to Count ends the loop. A -1 position or no matching token gives
                // "".
                inputPhrase = inputPhrase.OrderBy(t => t.AbsolutePosition).ToList();
                InputInfo inputInfo = null;
                for (int i = firstPosition; i < inputPhrase.Count && i <= lastPosition; i++)
                {
                    inputInfo = inputPhrase[i];
                    if (inputInfo != null)
                    {
                        link = GetLink(inputInfo?.InputTerm?.Clusters);
                        if (string.IsNullOrWhiteSpace(link))
                        {
                            link = GetEquivalentOperator(inputInfo?.InputTerm?.Clusters);
                        }
                        if (!string.IsNullOrWhiteSpace(link))
                        {
                            i = inputPhrase.Count;
                        }
                    }
                }
            }
            return link;
        }
        /// <summary>
        /// Builds the text for one relationship from its words, ordered by position and then by
        /// concept order. Concept order 1 picks the system term, and each order-2 state term then
        /// adds a predicate; orders 3 and 5 negate, and order 4 wraps the text in a unary operator.
        /// Pump and On give "Pump_On={0}" and finally "Pump_On=1", or "Pump_On=0" when reached
        /// through an antonym.
        /// </summary>
        private string GetPredicateFromRelationship(RSHP rshp, ref string variables)
        {
            StringBuilder predicate = new StringBuilder();
            Term systemUsed = null;
            Term tokenUsed;
            string link;
            string predicateToAdd;
            string atomicPredicate = string.Empty;
            string additionalPredicate = string.Empty;
            bool wasSet = false;
            bool fromAntonym = false;
            bool isEndSubType = false;
            string subKind = string.Empty;
            #region Extract the values from the empty KE and the subKind, in order to determinate if is and implication (with End subType for LTL) or an Equivalence
            if (rshp != null)
            {
                // link is the relationship's own OR or AND kind. It is written after every state
                // predicate, and the trailing copy is removed later. States Low and High of system
                // Tank therefore join as "Tank_Low={0} || Tank_High={0}", which becomes
                // "Tank_Low=1 || Tank_High=1".
                link = GetLink(rshp);
                foreach (var item in rshp.KEs_OrderedByPositionFirstAndFinallyConceptOrder)
                {
                    if (item?.Term != null)
                    {
                        if(item.Concept_order==0)
                        {
                            // The concept-order-0 word is tested as a verb. End handling and
                            // subKind are read only when that word is not a form of the verb to
                            // be. Under the Japanese tokenizer, a term counts as to-be if it is in
                            // that kind's term table or in the Japanese to-be semantics. A missing
                            // table leaves hasToGenerate false.
                            bool hasToGenerate = false;
                            if (_Engine.NeedsJapaneseTokenizer)
                            {
                                hasToGenerate = _Engine.TermsByKindAndChildren(_Engine.VerbToBEType)?.ContainsKey(item.Term.InternalCode) == false;
                                if (hasToGenerate)
                                {
                                    hasToGenerate = !(_Engine.Semantics_VerbToBe_JP?.Terms()?.Contains(item.Term)).GetValueOrDefault(false);
                                }
                            }
                            else
                            {
                                hasToGenerate = item.Term.Kind?.InternalCode != _Engine.VerbToBEType.InternalCode;
                            }
                            if (hasToGenerate)
                            {
                                isEndSubType = IsEndSubType(rshp);
                                // The subKind text is lower-cased for Modes.Strix so it matches
                                // the lower-cased names in the additional predicate.
                                subKind = rshp?.SubKind?.ToString();
                                switch(_Mode)
                                {
                                    case Modes.Strix:
                                        subKind = subKind?.ToLowerInvariant();
                                        break;
                                }
                            }
                        }
                        if (item.Concept_order == 1)
                        {
                            // fromAntonym is shared by the system and state lookups of this
                            // relationship and is never reset here. An antonym match on either one
                            // switches to the {1} placeholder in every state predicate that
                            // follows.
                            systemUsed = GetTermToUse(item, ref _SystemsUsedByName, ref fromAntonym);
                        }
                        if (item.Concept_order == 2)
                        {
                            tokenUsed = GetTermToUse(item, ref _StatesUsedByName, ref fromAntonym);
                            // A state word met before any system word adds no predicate, because
                            // systemUsed is still null.
                            if (systemUsed != null && tokenUsed != null)
                            {
                                #region Generate the conditional predicate that represent Predicate_System__v [action] (Sys1_BLU=1 -> ...)
                                if (fromAntonym)
                                {
                                    switch(_Mode)
                                    {
                                        case Modes.Acacia:
                                            atomicPredicate = string.Format(ATOMIC_PREDICATE_FORMAT_ACACIA, systemUsed.NormalizedNameFormat, tokenUsed.NormalizedNameFormat, FALSE_VALUES_FORMAT);
                                            break;
                                        case Modes.Strix:
                                            atomicPredicate = string.Format(ATOMIC_PREDICATE_FORMAT_STRIX, systemUsed.NormalizedNameFormat.ToLowerInvariant(), tokenUsed.NormalizedNameFormat.ToLowerInvariant(), FALSE_VALUES_FORMAT);
                                            break;
                                    }
                                }
                                else
                                {
                                    switch(_Mode)
                                    {
                                        case Modes.Acacia:
                                            atomicPredicate = string.Format(ATOMIC_PREDICATE_FORMAT_ACACIA, systemUsed.NormalizedNameFormat, tokenUsed.NormalizedNameFormat, TRUE_VALUES_FORMAT);
                                            break;
                                        case Modes.Strix:
                                            atomicPredicate = string.Format(ATOMIC_PREDICATE_FORMAT_STRIX, systemUsed.NormalizedNameFormat.ToLowerInvariant(), tokenUsed.NormalizedNameFormat.ToLowerInvariant(), TRUE_VALUES_FORMAT);
                                            break;
                                    }
                                }
                                switch(_Mode)
                                {
                                    case Modes.Acacia:
                                        // Each predicate also records its variable name, such as
                                        // "Pump_On", appended after ", " when variables already
                                        // holds text.
                                        if (string.IsNullOrWhiteSpace(variables))
                                        {
                                            variables = string.Format("{0}_{1}", systemUsed.NormalizedNameFormat, tokenUsed.NormalizedNameFormat); 
                                        }
                                        else if(!variables.Contains(string.Format("{0}, {1}_{2}", variables, systemUsed.NormalizedNameFormat, tokenUsed.NormalizedNameFormat)))
                                        {
                                            variables = string.Format("{0}, {1}_{2}", variables, systemUsed.NormalizedNameFormat, tokenUsed.NormalizedNameFormat);
                                        }
                                        break;
                                    case Modes.Strix:
                                        if (string.IsNullOrWhiteSpace(variables))
                                        {
                                            variables = string.Format("{0}_{1}", systemUsed.NormalizedNameFormat.ToLowerInvariant(), tokenUsed.NormalizedNameFormat.ToLowerInvariant());
                                        }
                                        else if (!variables.Contains(string.Format("{0}, {1}_{2}", variables, systemUsed.NormalizedNameFormat.ToLowerInvariant(), tokenUsed.NormalizedNameFormat.ToLowerInvariant())))
                                        {
                                            variables = string.Format("{0}, {1}_{2}", variables, systemUsed.NormalizedNameFormat.ToLowerInvariant(), tokenUsed.NormalizedNameFormat.ToLowerInvariant());
                                        }
                                        break;
                                }
                                predicateToAdd = atomicPredicate;
                                if (isEndSubType)
                                {
                                    // An empty subKind falls back to the text End, lower-cased
                                    // under Modes.Strix.
                                    if (string.IsNullOrWhiteSpace(subKind))
                                    {
                                        switch(_Mode)
                                        {
                                            case Modes.Acacia:
                                                subKind = END;
                                                break;
                                            case Modes.Strix:
                                                subKind = END;
                                                subKind = subKind.ToLowerInvariant();
                                                break;
                                        }
                                    }
                                    #region Generate the additionalOperator to have A -> B && B_End || !B_End
                                    // For an End relationship the atomic placeholders are swapped
                                    // between {0} and {1}, so the plain predicate takes the
                                    // opposite value and is paired with the End variable. Pump and
                                    // On give "(Pump_On={1} && Pump_End_On={0})". SetValues then
                                    // turns this into "(Pump_On=0 && Pump_End_On=1)" under
                                    // Modes.Acacia, or "(!pump_on && pump_end_on)" under
                                    // Modes.Strix.
                                    atomicPredicate = string.Format(atomicPredicate, FALSE_VALUES_FORMAT, TRUE_VALUES_FORMAT);
                                    switch(_Mode)
                                    {
                                        case Modes.Acacia:
                                            additionalPredicate = string.Format(ADDITIONAL_PREDICATE_FORMAT_ACACIA, systemUsed.NormalizedNameFormat, subKind, tokenUsed.NormalizedNameFormat, TRUE_VALUES_FORMAT);
                                            break;
                                        case Modes.Strix:
                                            additionalPredicate = string.Format(ADDITIONAL_PREDICATE_FORMAT_STRIX, systemUsed.NormalizedNameFormat.ToLowerInvariant(), subKind, tokenUsed.NormalizedNameFormat.ToLowerInvariant(), TRUE_VALUES_FORMAT);
                                            break;
                                    }
                                    switch(_Mode)
                                    {
                                        case Modes.Acacia:
                                            if (string.IsNullOrWhiteSpace(variables))
                                            {
                                                variables = string.Format("{0}_{1}_{2}", systemUsed.NormalizedNameFormat, subKind, tokenUsed.NormalizedNameFormat);
                                            }
                                            else if (!variables.Contains(string.Format("{0}, {1}_{2}_{3}", variables, systemUsed.NormalizedNameFormat, subKind, tokenUsed.NormalizedNameFormat)))
                                            {
                                                variables = string.Format("{0}, {1}_{2}_{3}", variables, systemUsed.NormalizedNameFormat, subKind, tokenUsed.NormalizedNameFormat);
                                            }
                                            break;
                                        case Modes.Strix:
                                            if (string.IsNullOrWhiteSpace(variables))
                                            {
                                                variables = string.Format("{0}_{1}_{2}", systemUsed.NormalizedNameFormat.ToLowerInvariant(), subKind, tokenUsed.NormalizedNameFormat.ToLowerInvariant());
                                            }
                                            else if (!variables.Contains(string.Format("{0}, {1}_{2}_{3}", variables, systemUsed.NormalizedNameFormat.ToLowerInvariant(), subKind, tokenUsed.NormalizedNameFormat.ToLowerInvariant())))
                                            {
                                                variables = string.Format("{0}, {1}_{2}_{3}", variables, systemUsed.NormalizedNameFormat.ToLowerInvariant(), subKind, tokenUsed.NormalizedNameFormat.ToLowerInvariant());
                                            }
                                            break;
                                    }
                                    predicateToAdd = OPEN_PARENTHESIS + atomicPredicate + AND + additionalPredicate + CLOSE_PARENTHESIS;
                                    #endregion Generate the additionalOperator to have A -> B && B_End || !B_End
                                }
                                #region Add the secondTerm and the link operator if apply
                                if (!string.IsNullOrWhiteSpace(link))
                                {
                                    predicateToAdd = predicateToAdd + link;
                                }
                                #endregion Add the secondTerm and the link operator if apply
                                predicate.Append(predicateToAdd);
                                #endregion Generate the conditional predicate that represent Predicate_System__v [action] (Sys1_BLU=1 -> ...)
                            }
                        }
                        // The first word with concept order above 2 drops the trailing link before
                        // any negation or unary operator works on the text. wasSet limits this to
                        // once, and the check after the loop handles relationships that have no
                        // such word.
                        if (item.Concept_order > 2 && !wasSet) 
                        {
                            RemoveLastLink(ref predicate, link); // Remove the last LINK between the last and the next predicates
                            wasSet = true;
                        }
                        //In this method, concept_order 3 (not) and concept_order 5 (switch->not) does the same
                        if (item.Concept_order == 3)
                        {
                            // Negation runs while the placeholders are still open, so it fills
                            // them with inverted values: "Pump_On={0}" becomes "Pump_On=0". The
                            // final SetValues then finds no placeholder left to fill.
                            Negation_Operator(rshp, ref predicate, ref link, atomicPredicate, additionalPredicate);
                        }
                        if (item.Concept_order == 4) //unaryThereIs 
                        {
                            string clusterOfPredicate = GetUnaryOperator(item);
                            if (!string.IsNullOrWhiteSpace(clusterOfPredicate))
                            {
                                // The unary operator wraps everything built so far, so
                                // "Pump_On={0}" becomes "G(Pump_On={0})".
                                predicate.Insert(0, clusterOfPredicate + OPEN_PARENTHESIS);
                                predicate.Append(CLOSE_PARENTHESIS);
                            }
                        }
                        if (item.Concept_order == 5)
                        {
                            Negation_Operator(rshp, ref predicate, ref link, atomicPredicate, additionalPredicate);
                        }
                    }
                }
                if (!wasSet && !string.IsNullOrWhiteSpace(link))
                {
                    RemoveLastLink(ref predicate, link); // If the link was not removed
                }
            }
            #endregion Extract the values from the empty KE and the subKind, in order to determinate if is and implication (with End subType for LTL) or an Equivalence
            //Because if the Term are using antonym, I must change the values of the generated predicate
            SetValues(ref predicate, TRUE_VALUE, FALSE_VALUE, atomicPredicate, additionalPredicate);
            return predicate.ToString();
        }
        /// <summary>
        /// Inverts the predicate's values and, when the relationship had a link, swaps that link
        /// for its dual by De Morgan's law. "Tank_Low={0} || Tank_High={0}" becomes "Tank_Low=0
        /// &amp;&amp; Tank_High=0". Each occurrence of the old link is turned into {0} and then
        /// formatted with the new link, which works because the values are already filled in. The
        /// caller's link is updated to the dual.
        /// </summary>
        private void Negation_Operator(RSHP rshp, ref StringBuilder predicate, ref string link, string atomicPredicate, string additionalPredicate)
        {
            if (rshp != null && predicate != null && !string.IsNullOrWhiteSpace(predicate.ToString()))
            {
                SetValues(ref predicate, FALSE_VALUE, TRUE_VALUE, atomicPredicate, additionalPredicate);
                #region Update link
                if (!string.IsNullOrWhiteSpace(link))
                {
                    string linkToReplace = link;
                    link = GetLinkDenied(rshp);
                    if (!string.IsNullOrWhiteSpace(link))
                    {
                        linkToReplace = predicate.ToString().Replace(linkToReplace, TRUE_VALUES_FORMAT);
                        linkToReplace = string.Format(linkToReplace, link);
                        predicate.Clear();
                        predicate.Append(linkToReplace);
                    }
                }
                #endregion Update link
            }
        }
        /// <summary>
        /// To get the position in the text of the last Inputphrase word related to this rshp
        /// </summary>
        /// <param name="rshp">Relationship used to extract the last Inputphrase word</param>
        /// <returns>The last position of the inputPhrase word involved in this relationship or -1 in other case.</returns>
        private int GetPositionOfLastKe(RSHP rshp)
        {
            return rshp?.KEs_OrderedByPosition?.LastOrDefault()?.Position ?? -1;
        }
        /// <summary>
        /// Gives the position of the relationship's first word, or -1 when it has none. A -1 makes
        /// the link search return nothing.
        /// </summary>
        private int GetPositionOfFirstKe(RSHP rshp)
        {
            return rshp?.KEs_OrderedByPosition?.FirstOrDefault()?.Position ?? -1;
        }
        /// <summary>
        /// To get the RSHPs sorted by the Position
        /// </summary>
        /// <param name="rshps"></param>
        /// <returns>Sorted List by position</returns>
        private TRCHashSet<RSHP> GetSortedRelationshipsByPosition(TRCHashSet<RSHP> rshps)
        {
            // The words of all relationships are sorted by position, and each word's owning
            // relationship (KE.RSHP) is added in that order. A relationship with several words is
            // offered to the set once per word.
            TRCHashSet<RSHP> sortedRSHPs = new TRCHashSet<RSHP>();
            if (rshps?.Count > 0)
            {
                List<KeyValuePair<int, KE>> kes = null;
                kes = new List<KeyValuePair<int, KE>>();
                foreach (RSHP rshp in rshps)
                {
                    if (rshp?.KEs?.Count > 0)
                    {
                        foreach (KE k in rshp.KEs)
                        {
                            if (k != null)
                            {
                                kes.Add(new KeyValuePair<int, KE>(k.Position, k));
                            }
                        }
                    }
                }
                foreach (var item in kes.OrderBy(item => item.Key).ToList())
                {
                    sortedRSHPs.Add(item.Value.RSHP);
                }
            }
            return sortedRSHPs;
        }
        /// <summary>
        /// Finds the term that names a variable. It looks up the word's own normalized name first,
        /// then each synonym's name, then each antonym's name, which sets fromAntonym. If none is
        /// cached, the word's own term is stored under its name and used. With "Open" cached, a
        /// later "Closed" that is its antonym yields the Open term and an inverted value.
        /// </summary>
        private Term GetTermToUse(KE item, ref Dictionary<string, Term> termsUsedByName, ref bool fromAntonym) 
        {
            Term result = null;
            if (_Engine != null) //Use synonym and antonym because the Term that arrives to the function could not be part of this model (using antonym and sysnonym).
            {
                if (item?.Term != null && termsUsedByName != null)
                {
                    string name = string.Empty;
                    switch(_Mode)
                    {
                        case Modes.Acacia:
                            name = item.Term.NormalizedNameFormat;
                            break;
                        case Modes.Strix:
                            name = item.Term.NormalizedNameFormat.ToLowerInvariant();
                            break;
                    }
                    if (termsUsedByName.TryGetValue(name, out result) && result != null)
                    {
                        //Continue using the Term that was in the dictionary.
                    }
                    else
                    {
                        #region Get Synonyms
                        HashSet<Term> synonyms = GetSynonyms(item.Term);
                        if (synonyms?.Count > 0)
                        {
                            foreach (var synonym in synonyms)
                            {
                                switch (_Mode)
                                {
                                    case Modes.Acacia:
                                        name = synonym.NormalizedNameFormat;
                                        break;
                                    case Modes.Strix:
                                        name = synonym.NormalizedNameFormat.ToLowerInvariant();
                                        break;
                                }
                                if (synonym != null && termsUsedByName.TryGetValue(name, out result) && result != null)
                                {
                                    break;
                                }
                            }
                        }
                        #endregion Get Synonyms
                        if (result == null)
                        {
                            #region Get Antonyms
                            HashSet<Term> antonyms = GetAntonyms(item.Term);
                            if (antonyms?.Count > 0)
                            {
                                foreach (var antonym in antonyms)
                                {
                                    switch (_Mode)
                                    {
                                        case Modes.Acacia:
                                            name = antonym.NormalizedNameFormat;
                                            break;
                                        case Modes.Strix:
                                            name = antonym.NormalizedNameFormat.ToLowerInvariant();
                                            break;
                                    }
                                    if (antonym != null && termsUsedByName.TryGetValue(name, out result) && result != null)
                                    {
                                        fromAntonym = true;
                                        break;
                                    }
                                }
                            }
                            #endregion Get Antonyms
                        }
                        if (result == null)
                        {
                            switch (_Mode)
                            {
                                case Modes.Acacia:
                                    name = item.Term.NormalizedNameFormat;
                                    break;
                                case Modes.Strix:
                                    name = item.Term.NormalizedNameFormat.ToLowerInvariant();
                                    break;
                            }
                            termsUsedByName.Add(name, item.Term);
                            result = item.Term;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null rather than an empty set when the term has no synonyms. GetTermToUse reads
        /// Count through null-propagation, so both cases are skipped.
        /// </summary>
        private HashSet<Term> GetSynonyms(Term term)
        {
            HashSet<Term> synonyms = null;
            if (term != null && term.HasSynonyms())
            {
                synonyms = term.Synonyms();
            }
            return synonyms;
        }
        /// <summary>
        /// Collects the other terms of every antonym relationship the term takes part in, leaving
        /// the term itself out. The set is empty when there are none, and null only when there is
        /// no term or engine.
        /// </summary>
        private HashSet<Term> GetAntonyms(Term term)
        {
            HashSet<Term> antonyms = null;
            if (term != null && _Engine != null)
            {
                CakeIntegerDictionary<RSHP> antonymsRSHPs = term.GetRSHPsWhereInvolved(_Engine.Semantics_AntonymType);
                antonyms = new HashSet<Term>();
                if (antonymsRSHPs != null && antonymsRSHPs.Values?.Count > 0) 
                {
                    foreach (var antonymRSHP in antonymsRSHPs.Values)
                    {
                        if(antonymRSHP != null && antonymRSHP.KEs?.Count > 0)
                        {
                            foreach (var ke in antonymRSHP.KEs)
                            {
                                if (ke?.Term != null && ke.Term != term)
                                {
                                    antonyms.Add(ke.Term);
                                }
                            }
                        }
                    }
                }
            }
            return antonyms;
        }
        /// <summary>
        /// Method to get the link operator as a string (' || ', ' && ').
        /// </summary>
        /// <param name="semanticItems">semantic items extracted from a ke (condition or action) that could be an OR/&&/==</param>
        /// <returns>Link operator as a string (' || ', ' && ') or string.empty in other case.</returns>
        private string GetLink(HashSet<SemanticItem> semanticItems)
        {
            string link = string.Empty;
            // Reads a link from a token's clusters, directly or through an ancestor. OR is tested
            // first, so a token in both link groups yields " || ".
            if (IsOR(semanticItems))
            {
                link = OR;
            }
            else if (IsAND(semanticItems))
            {
                link = AND;
            }
            return link;
        }
        /// <summary>
        /// Method to get the equivalence operator as a string (' <-> ').
        /// </summary>
        /// <param name="semanticItems">semantic items extracted from a ke (condition or action) that could be an OR/&&/==</param>
        /// <returns>Equivalence operator as a string (' <-> ') or string.empty in other case.</returns>
        private string GetEquivalentOperator(HashSet<SemanticItem> semanticItems)
        {
            string equivalentOperator = string.Empty;
            if (IsEquivalence(semanticItems))
            {
                equivalentOperator = EQUIVALENCE;
            }
            return equivalentOperator;
        }
        /// <summary>
        /// Method to get the link operator as a string (' || ', ' && ').
        /// </summary>
        /// <param name="rshp">relationship extracted from a ke (condition or action) that could be an OR/&&/==</param>
        /// <returns>Link operator as a string (' || ', ' && ') or string.empty in other case.</returns>
        private string GetLink(RSHP rshp)
        {
            string link = string.Empty;
            // Unlike the cluster-based overload, this one compares the relationship's kind with
            // the condition and action OR/AND types.
            if (IsOR(rshp))
            {
                link = OR;
            }
            else if (IsAND(rshp))
            {
                link = AND;
            }
            return link;
        }
        /// <summary>
        /// Method to get the link operator as a string and Negate it (' || ', ' && ').
        /// </summary>
        /// <param name="rshp">relationship extracted from a ke (condition or action) that could be an OR/&&/==</param>
        /// <returns>Reversal Link operator as a string (' || ', ' && ') or string.empty in other case.</returns>
        private string GetLinkDenied(RSHP rshp)
        {
            string link = string.Empty;
            if (rshp != null)
            {
                if (IsOR(rshp))
                {
                    link = AND;
                }
                else if (IsAND(rshp))
                {
                    link = OR;
                }
            }
            return link;
        }
        /// <summary>
        /// Method to get the unary operator as a string ('G','F','!','X','R' and 'U').
        /// </summary>
        /// <param name="item">Item extracted from the TRCHashSet<KE> of a Relationship</param>
        /// <returns>The unary operator as a string or null in other case.</returns>
        private string GetUnaryOperator(KE item) 
        {
            string link = null;
            if (item?.Term?.Clusters?.Count > 0)
            {
                // All six clusters are tested in turn, and a later match overwrites an earlier
                // one. A term in both the Always and Until groups therefore yields "U".
                if (item.Term.Clusters.Contains(Always_G))
                {
                    link = ALWAYS_G;
                }
                if (item.Term.Clusters.Contains(Eventualy_F))
                {
                    link = EVENTUALY_F;
                }
                if (item.Term.Clusters.Contains(Negation))
                {
                    link = NEGATION;
                }
                if (item.Term.Clusters.Contains(Next_X))
                {
                    link = NEXT_X;
                }
                if (item.Term.Clusters.Contains(Release_R))
                {
                    link = RELEASE_R;
                }
                if (item.Term.Clusters.Contains(Until_U))
                {
                    link = UNTIL_U;
                }
            }
            return link;
        }
        /// <summary>
        /// Method to set the values of the TRUE_VALUES_FORMAT and FALSE_VALUES_FORMAT in the predicate as 1, 0 or vi.
        /// </summary>
        /// <param name="predicate">Generate predicate that must be updated</param>
        /// <param name="firstValue">Value to set in the first value of the predicate</param>
        /// <param name="secondValue">Value to set in the second value of the predicate</param>
        /// <param name="atomicPredicate">Current predicate string used (x_y=z)</param>
        /// <param name="additionalPredicate">Current additional predicate string use (x_CritVal_y=z)</param>
        private void SetValues(ref StringBuilder predicate, string firstValue, string secondValue, string atomicPredicate, string additionalPredicate)
        {
            // Does nothing when the predicate or either value is blank.
            if (predicate != null && !string.IsNullOrWhiteSpace(predicate.ToString()) && !string.IsNullOrWhiteSpace(firstValue) && !string.IsNullOrWhiteSpace(secondValue))
            {
                string valuesUpdated = string.Empty;
                switch(_Mode)
                {
                    case Modes.Acacia:
                        // Under Modes.Acacia, firstValue fills {0} and secondValue fills {1}. The
                        // values ("1","0") turn "Pump_On={0}" into "Pump_On=1", and ("0","1") turn
                        // it into "Pump_On=0".
                        valuesUpdated = string.Format(predicate.ToString(), firstValue, secondValue);
                        break;
                    case Modes.Strix:
                        // Modes.Strix maps "1" to no prefix and "0" to "!". The values ("1","0")
                        // turn "{0}pump_on" into "pump_on", and ("0","1") turn it into "!pump_on".
                        if (string.Compare(firstValue, TRUE_VALUE) == 0)
                        {
                            firstValue = string.Empty;
                        }
                        else if (string.Compare(firstValue, FALSE_VALUE) == 0)
                        { 
                            firstValue= NEGATION;
                        }
                        if (string.Compare(secondValue, TRUE_VALUE) == 0)
                        {
                            secondValue = string.Empty;
                        }
                        else if (string.Compare(secondValue, FALSE_VALUE) == 0)
                        {
                            secondValue = NEGATION;
                        }
                        valuesUpdated = string.Format(predicate.ToString(), firstValue, secondValue);
                        break;
                }
                // Earlier statements are rewritten with the values as this mode writes them. The
                // atomic and additional strings passed in still contain their {0}/{1}
                // placeholders at this point.
                SetAdditionalPredicate(atomicPredicate, additionalPredicate, firstValue, secondValue);
                predicate.Clear();
                predicate.Append(valuesUpdated);
            }
        }
        /// <summary>
        /// Rewrites earlier statements so that every bare use of a variable that now has an End
        /// companion carries it. Only End relationships set a non-empty additional predicate, so
        /// for all other predicates, or when the history is empty, strings stays empty and the
        /// history is left alone.
        /// </summary>
        private void SetAdditionalPredicate(string atomicPredicate, string additionalPredicate, string firstValue, string secondValue)
        {
            HashSet<string> strings = new HashSet<string>();
            if (_GeneratedStatements?.Count > 0 && !string.IsNullOrWhiteSpace(atomicPredicate) && !string.IsNullOrWhiteSpace(additionalPredicate) &&
                firstValue != null && secondValue != null)
            {
                string otherString;
                string firstAtomicPredicate;
                string secondAtomicPredicate;
                string atomicPredicatePattern;
                foreach (string str in _GeneratedStatements)
                {
                    otherString = str;
                    // First pass, under Modes.Acacia with values ("1","0") and the End-swapped
                    // atomic "Pump_On={1}". An older "Pump_On=0 -> Fan_On=1" becomes "(Pump_On=0
                    // && Pump_End_On=1) -> Fan_On=1".
                    firstAtomicPredicate = string.Format(atomicPredicate, firstValue, secondValue);
                    secondAtomicPredicate = string.Format(additionalPredicate, firstValue, secondValue);
                    // The atomic predicate is matched as a whole name, not inside a longer or a
                    // negated one, and not where it already carries the End predicate.
                    atomicPredicatePattern = @"(?<![\w!])" + Regex.Escape(firstAtomicPredicate) + @"(?!\w|" + Regex.Escape(AND + secondAtomicPredicate + CLOSE_PARENTHESIS) + ")";
                    secondAtomicPredicate = OPEN_PARENTHESIS + firstAtomicPredicate + AND + secondAtomicPredicate + CLOSE_PARENTHESIS;
                    if (str.Contains(firstAtomicPredicate))
                    {
                        if (!string.IsNullOrWhiteSpace(str) && str.Contains(firstAtomicPredicate))
                        {
                            // The regex runs under a 500 ms timeout.
                            otherString = Regex.Replace(str, atomicPredicatePattern, secondAtomicPredicate, RegexOptions.None, TimeSpan.FromMilliseconds(500));
                        }
                    }

                    // The second pass uses the values swapped, so "Pump_On=1" becomes "(Pump_On=1
                    // && Pump_End_On=0)". It works on the first pass's output, so both rewrites
                    // build up in the same statement.
                    firstAtomicPredicate = string.Format(atomicPredicate, secondValue, firstValue);
                    secondAtomicPredicate = string.Format(additionalPredicate, secondValue, firstValue);
                    atomicPredicatePattern = @"(?<![\w!])" + Regex.Escape(firstAtomicPredicate) + @"(?!\w|" + Regex.Escape(AND + secondAtomicPredicate + CLOSE_PARENTHESIS) + ")";
                    secondAtomicPredicate = OPEN_PARENTHESIS + firstAtomicPredicate + AND + secondAtomicPredicate + CLOSE_PARENTHESIS;
                    if (str.Contains(firstAtomicPredicate))
                    {
                        if (!string.IsNullOrWhiteSpace(str) && str.Contains(firstAtomicPredicate))
                        {
                            otherString = Regex.Replace(otherString, atomicPredicatePattern, secondAtomicPredicate, RegexOptions.None, TimeSpan.FromMilliseconds(500));
                        }
                    }
                    strings.Add(otherString);
                }
            }
            // The history becomes the statements in their order, each rewritten where it holds
            // either form.
            if (strings?.Count > 0)
            {
                _GeneratedStatements.Clear();
                _GeneratedStatements = null;
                _GeneratedStatements = strings;
            }
        }
        /// <summary>
        /// Drops relationships produced by a sub-pattern of another relationship's pattern when
        /// their words, in position order, match the start of the larger one's words. rshpsToReturn
        /// is the set passed in, so the caller's set shrinks as well. The pairs come from a
        /// separate tuple set, so removals do not disturb the loops.
        /// </summary>
        private TRCHashSet<RSHP> RemoveSubRelationships(TRCHashSet<RSHP> rshps)
        {
            TRCHashSet<RSHP> rshpsToReturn = rshps;
            HashSet<Tuple<Pattern, RSHP>> tuples = new HashSet<Tuple<Pattern, RSHP>>();
            if (rshps?.Count > 0)
            {
                Pattern pattern1, pattern2;
                RSHP rshp1, rshp2;
                ReadOnlyDictionary<int, Pattern> subPatterns;
                bool end = false;
                foreach (RSHP rshp in rshps)
                {
                    tuples.Add(new Tuple<Pattern, RSHP>(rshp.PatternThatProducesThisRSHP, rshp));
                }
                end = false;
                for (int i = 0; i < tuples.Count; i++)
                {
                    for (int j = 0; j < tuples.Count; j++)
                    {
                        pattern1 = tuples.ElementAt(i).Item1;
                        pattern2 = tuples.ElementAt(j).Item1;
                        rshp1 = tuples.ElementAt(i).Item2;
                        rshp2 = tuples.ElementAt(j).Item2;
                        subPatterns = pattern1.AllSubPatterns(ref end);
                        if (pattern1 != null && pattern2 != null && subPatterns?.Count > 0 && pattern1 != pattern2 &&
                            subPatterns.ContainsKey(pattern2.InternalCode) && IsRSHP2SubRSHPOrEqualToRSHP1(rshp1, rshp2))
                        {
                            rshpsToReturn.Remove(rshp2);
                        }
                    }
                }
            }
            return rshpsToReturn;
        }
        /// <summary>
        /// Returns true when rshp2 has no more words than rshp1 and each of its terms equals
        /// rshp1's term at the same sorted index. Terms [T1,T2,T3] against [T1,T2] give true,
        /// against [T1,T4] give false, and any longer rshp2 gives false. An rshp2 with no words
        /// counts as contained.
        /// </summary>
        private bool IsRSHP2SubRSHPOrEqualToRSHP1(RSHP rshp1, RSHP rshp2)
        {
            bool result = false;
            if (rshp1 != null && rshp2 != null)
            {
                bool end = false;
                TRCHashSet<KE> kes1 = GetSortedKEsByPosition(rshp1);
                TRCHashSet<KE> kes2 = GetSortedKEsByPosition(rshp2);
                TRCHashSet<KE> boss = null;
                TRCHashSet<KE> subs = null;
                result = true;
                if ((kes1?.Count ?? -1) >= (kes2?.Count ?? -2))
                {
                    boss = kes1;
                    subs = kes2;
                }
                else if ((kes1?.Count ?? -1) < (kes2?.Count ?? -2))
                {
                    result = false;
                    end = true;
                }
                for (int i = 0; !end && i < subs.Count(); i++)
                {
                    if (boss[i]?.Term != subs[i]?.Term)
                    {
                        result = false;
                        end = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Applies the same ordering as GetSortedRelationshipsByPosition to one relationship's
        /// words. Null entries are skipped, and an empty set is returned when there are no words.
        /// </summary>
        private TRCHashSet<KE> GetSortedKEsByPosition(RSHP rshp)
        {
            TRCHashSet<KE> sortedKEs = new TRCHashSet<KE>();
            if (rshp?.KEs?.Count > 0)
            {
                List<KeyValuePair<int, KE>> kes = null;
                kes = new List<KeyValuePair<int, KE>>();
                foreach (KE k in rshp.KEs)
                {
                    if (k != null)
                    {
                        kes.Add(new KeyValuePair<int, KE>(k.Position, k));
                    }
                }
                foreach (var item in kes.OrderBy(item => item.Key).ToList())
                {
                    sortedKEs.Add(item.Value);
                }
            }
            return sortedKEs;
        }
        /// <summary>
        /// Removes the last link.Length characters, which is the trailing link left after the last
        /// state predicate. An empty predicate or an empty link leaves the text unchanged.
        /// </summary>
        private void RemoveLastLink(ref StringBuilder predicate, string link)
        {
            if(predicate != null && !string.IsNullOrWhiteSpace(predicate.ToString()) && !string.IsNullOrWhiteSpace(link))
            {
                predicate.Remove(predicate.Length - link.Length, link.Length);
            }
        }
        /// <summary>
        /// Method to get if is a condition Relationship
        /// </summary>
        /// <param name="rshp"></param>
        /// <returns>'true' if it is a condition Relationship and 'false' in other case.</returns>
        private bool IsCondition(RSHP rshp)
        {
            // A relationship counts as a condition when its kind has the condition type's internal
            // code or has that type among its ancestors.
            bool isCondition = false; // Kind = condition
            if (rshp != null)
            {
                isCondition =
                    rshp.Kind != null &&
                    ConditionType != null &&
                    (rshp.Kind.InternalCode == ConditionType.InternalCode ||
                    rshp.Kind.AllParentSemanticItems().Contains(ConditionType));
            }
            return isCondition;
        }
        /// <summary>
        /// Method to get if is a action Relationship
        /// </summary>
        /// <param name="rshp"></param>
        /// <returns>'true' if it is a action Relationship and 'false' in other case.</returns>
        private bool IsAction(RSHP rshp)
        {
            // Applies the same test against the action type. A null ancestor list counts as no
            // match here.
            bool isAction = false; // Kind = action
            if (rshp != null)
            {
                isAction =
                    rshp.Kind != null &&
                    ActionType != null &&
                    (rshp.Kind.InternalCode == ActionType.InternalCode ||
                    rshp.Kind.AllParentSemanticItems()?.Contains(ActionType)==true);
            }
            return isAction;
        }
        /// <summary>
        /// Method to get if is a OR Relationship (conditions or actions)
        /// </summary>
        /// <param name="rshp"></param>
        /// <returns>'true' if it is a OR Relationship and 'false' in other case.</returns>
        private bool IsOR(RSHP rshp)
        {
            // Matches condition-OR or action-OR kinds, directly or through ancestry. GetLink and
            // GetLinkDenied test it before IsAND, so OR wins when both apply.
            bool isOR = false; // Kind = condition OR action
            if (rshp != null)
            {
                isOR =
                    rshp.Kind != null &&
                    ConditionORType != null &&
                    ActionORType != null &&
                    (rshp.Kind.InternalCode == ConditionORType.InternalCode ||
                    rshp.Kind.AllParentSemanticItems().Contains(ConditionORType) ||
                    rshp.Kind.InternalCode == ActionORType.InternalCode ||
                    rshp.Kind.AllParentSemanticItems().Contains(ActionORType));
            }
            return isOR;
        }
        /// <summary>
        /// Method to get if is a AND Relationship (conditions or actions)
        /// </summary>
        /// <param name="rshp"></param>
        /// <returns>'true' if it is a AND Relationship and 'false' in other case.</returns>
        private bool IsAND(RSHP rshp)
        {
            // Matches condition-AND or action-AND kinds, directly or through ancestry.
            bool isAND = false; // Kind = condition AND action
            if (rshp != null)
            {
                isAND =
                    rshp.Kind != null &&
                    ConditionORType != null &&
                    ActionORType != null &&
                    (rshp.Kind.InternalCode == ConditionANDType.InternalCode ||
                    rshp.Kind.AllParentSemanticItems()?.Contains(ConditionANDType)==true ||
                    rshp.Kind.InternalCode == ActionANDType.InternalCode ||
                    rshp.Kind.AllParentSemanticItems()?.Contains(ActionANDType)==true);
            }
            return isAND;
        }
        /// <summary>
        /// Method to get if is a OR SemanticItem (conditions or actions)
        /// </summary>
        /// <param name="semanticItems"></param>
        /// <returns>'true' if it is a OR SemanticItem and 'false' in other case.</returns>
        private bool IsOR(HashSet<SemanticItem> semanticItems)
        {
            bool isOR = false; // Kind = condition OR action
            if (semanticItems?.Count > 0)
            {
                // One item being the Or link, or having it as an ancestor, is enough.
                isOR =
                    OrLink != null &&
                    semanticItems.Where(t => t.InternalCode == OrLink.InternalCode ||
                        t.AllParentSemanticItems()?.Contains(OrLink) == true).FirstOrDefault() != null;
            }
            return isOR;
        }
        /// <summary>
        /// Method to get if is a AND SemanticItem (conditions or actions)
        /// </summary>
        /// <param name="semanticItems"></param>
        /// <returns>'true' if it is a AND SemanticItem and 'false' in other case.</returns>
        private bool IsAND(HashSet<SemanticItem> semanticItems)
        {
            bool isAND = false; // Kind = condition AND action
            if (semanticItems?.Count > 0)
            {
                isAND =
                    AndLink != null &&
                    semanticItems.Where(t => t.InternalCode == AndLink.InternalCode ||
                        t.AllParentSemanticItems()?.Contains(AndLink) == true).FirstOrDefault() != null;
            }
            return isAND;
        }
        /// <summary>
        /// Method to get if is a Implication Relationship (conditions or actions)
        /// </summary>
        /// <param name="rshps"></param>
        /// <returns>'true' if it is a Implication (have conditions and actions) and 'false' in other case.</returns>
        private bool IsImplication(TRCHashSet<RSHP> rshps)
        {
            bool isImplication = false; // Kind = condition AND action
            if (rshps?.Count > 0)
            {
                // Both kinds only have to appear somewhere in the set, in any order. That is why
                // Process_Operators has to handle actions written before their conditions.
                isImplication =
                    ConditionType != null &&
                    ActionType != null &&
                    rshps.Where(t =>
                    t.Kind != null &&
                    (t.Kind.InternalCode == ConditionType.InternalCode ||
                    t.Kind.AllParentSemanticItems()?.Contains(ConditionType) == true)).FirstOrDefault() != null &&
                    rshps.Where(t =>
                    t.Kind != null &&
                    (t.Kind.InternalCode == ActionType.InternalCode ||
                    t.Kind.AllParentSemanticItems()?.Contains(ActionType) == true)).FirstOrDefault() != null;
            }
            return isImplication;
        }
        /// <summary>
        /// Method to get if is a equivalent SemanticItem
        /// </summary>
        /// <param name="semanticItems"></param>
        /// <returns>'true' if it is a equivalent SemanticItem and 'false' in other case.</returns>
        private bool IsEquivalence(HashSet<SemanticItem> semanticItems)
        {
            bool isEquivalence = false;
            if (semanticItems?.Count > 0)
            {
                isEquivalence =
                    Equivalence != null &&
                    semanticItems.Where(t => t.InternalCode == Equivalence.InternalCode ||
                        t.AllParentSemanticItems()?.Contains(Equivalence) == true).FirstOrDefault() != null;
            }
            return isEquivalence;
        }
        private bool IsEndSubType(RSHP rshp)
        {
            return rshp?.SubKind?.InternalCode == EndSubType?.InternalCode;
        }
        private bool IsLTL(TRCHashSet<RSHP> rshps)
        {
            bool isLTL = false; // Kind = condition LTL
            if (rshps?.Count > 0)
            {
                // A single relationship of the LTL generation kind, directly or through ancestry,
                // makes Process_Operators render the whole set. Otherwise it returns "".
                isLTL =
                    LTL_GenerationType != null &&
                    rshps.Where(t =>
                    t.Kind != null &&
                    (t.Kind.InternalCode == LTL_GenerationType.InternalCode ||
                    t.Kind.AllParentSemanticItems()?.Contains(LTL_GenerationType) == true)).FirstOrDefault() != null;
            }
            return isLTL;
        }
        #endregion Transformations
    }
}
