using Cake.Engine;
using Cake.Transformations.Base;
using Cake.Transformations.Transformations.Executable.Strix;
using Cake.Transformations.Transformations.LTL;
using Cake.Transformations.Transformations.LTL.Implementation;
using Cake.Transformations.Transformations.LTL.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cake.Transformations
{
    /// <summary>
    /// A transformation.
    /// </summary>
    internal class LTLTransformation : TransformationBaseWithConfiguration<LTLTransformationConfiguration>
    {

        #region Fields

        /// <summary>
        /// The nlp2ltl
        /// </summary>
        private readonly NLP2LTL _NLP2LTL;

        /// <summary>
        /// Indexer handed to the NLP2LTL converter at construction; the same instance is kept for
        /// the lifetime of this transformation.
        /// </summary>
        private readonly Cake.Indexer.Indexer _Indexer;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="LTLTransformation"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public LTLTransformation(LTLTransformationConfiguration configuration, Cake.Indexer.Indexer indexer) : base(configuration)
        {
            _Indexer = indexer;
            // The converter is built with the mode the configuration holds now, but every Run
            // method sets the mode again before transforming, so a later SetMode on the
            // configuration still takes effect.
            _NLP2LTL = new NLP2LTL(_Indexer, configuration.Mode);

        }

        /// <summary>
        /// Runs for string.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        public override string RunForString(out string log, out IEnumerable<string> allTransformationsSoFar)
        {
            // All out values are set first so that every early exit (null configuration, empty
            // input) returns an empty log, a null history and an empty result rather than leaving
            // outs unassigned.
            log = string.Empty;
            string result = string.Empty;
            allTransformationsSoFar = null;
            string mapInputVariablesOut = string.Empty;
            string mapOutputVariablesOut = string.Empty;
            if (Configuration != null)
            {
                if (!string.IsNullOrWhiteSpace(Configuration.InputAsString))
                {
                    // The mode is pushed to the converter on each run because the configuration's
                    // mode can change between runs while this converter instance is reused.
                    _NLP2LTL.SetMode(Configuration.Mode);
                    result = _NLP2LTL.Transform(Configuration.InputAsString, ref mapInputVariablesOut, ref mapOutputVariablesOut, ref log, out allTransformationsSoFar);
                    // The LTL formula returned by the converter is the key of the variable map,
                    // not the natural-language input, so a later lookup must use the formula text.
                    // An empty or whitespace result is not stored. The boolean outcome is ignored.
                    _ = Configuration.AddOrUpdateInputsAndOutputsVariablesByStatement(result, mapInputVariablesOut, mapOutputVariablesOut);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs for strings.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        public override IEnumerable<string> RunForStrings(out string log, out IEnumerable<string> allTransformationsSoFar)
        {
            log = string.Empty;
            // Stays null when the configuration is null or the input list is null or empty;
            // callers must handle a null sequence, not just an empty one.
            IEnumerable<string> result = null;
            allTransformationsSoFar = null;
            Dictionary<string, Tuple<string, string>> mapInputAndOutputVariablesOut = null;

            if (Configuration != null)
            {
                // The null-conditional makes a null list compare as null > 0, which is false, so
                // null and empty input are treated alike. Count() enumerates the sequence once
                // more before the transform enumerates it again.
                if (Configuration.InputAsStrings?.Count() > 0)
                {
                    _NLP2LTL.SetMode(Configuration.Mode);
                    result = _NLP2LTL.Transform(Configuration.InputAsStrings, ref mapInputAndOutputVariablesOut, ref log, out allTransformationsSoFar);
                    // The converter may leave the map null or empty; in that case no variables are
                    // recorded, but the transformed formulas are still returned.
                    if (mapInputAndOutputVariablesOut?.Count > 0)
                    {
                        foreach (KeyValuePair<string, Tuple<string, string>> item in mapInputAndOutputVariablesOut)
                        {
                            // Each key as produced by the converter is stored with its input and
                            // output variable strings; a key already present is overwritten with
                            // the newer pair.
                            _ = Configuration.AddOrUpdateInputsAndOutputsVariablesByStatement(item.Key, item.Value.Item1, item.Value.Item2);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs for cake artifact.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        public override Artifact RunForCAKEArtifact(out string log, out IEnumerable<Artifact> allTransformationsSoFar)
        {
            Artifact result = null;
            log = string.Empty;
            allTransformationsSoFar = null;
            if (Configuration != null)
            {
                if (Configuration.InputAsCakeArtifact != null)
                {
                    _NLP2LTL.SetMode(Configuration.Mode);

                    // Variables come back as meta properties on the resulting artifact rather than
                    // through ref parameters as in the string overloads.
                    result = _NLP2LTL.Transform(Configuration.InputAsCakeArtifact, ref log, out allTransformationsSoFar);
                    if (result != null)
                    {
                        // A missing meta tag yields null, which is stored as a null input or
                        // output variable string instead of being skipped.
                        string inputVariables = result.MetaPropertiesByTagFirstMeta("inputVariables")?.ValueAsString;
                        string outputVariables = result.MetaPropertiesByTagFirstMeta("outputVariables")?.ValueAsString;
                        // Keyed by the artifact's Description; if it is null or whitespace nothing
                        // is recorded.
                        _ = Configuration.AddOrUpdateInputsAndOutputsVariablesByStatement(result.Description, inputVariables, outputVariables);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs for cake artifacts.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        public override IEnumerable<Artifact> RunForCAKEArtifacts(out string log, out IEnumerable<Artifact> allTransformationsSoFar)
        {
            IEnumerable<Artifact> result = null;
            log = string.Empty;
            allTransformationsSoFar = null;
            if (Configuration != null)
            {
                if (Configuration.InputAsCakeArtifacts?.Count() > 0)
                {
                    _NLP2LTL.SetMode(Configuration.Mode);

                    result = _NLP2LTL.Transform(Configuration.InputAsCakeArtifacts, ref log, out allTransformationsSoFar);
                    // Count() here and the foreach below each enumerate the result, so a lazily
                    // produced sequence is evaluated twice.
                    if (result != null && result.Count() > 0)
                    {
                        foreach (Artifact item in result)
                        {
                            // Null entries in the converter's output are skipped rather than
                            // failing the whole batch.
                            if (item != null)
                            {
                                string inputVariables = item.MetaPropertiesByTagFirstMeta("inputVariables")?.ValueAsString;
                                string outputVariables = item.MetaPropertiesByTagFirstMeta("outputVariables")?.ValueAsString;
                                _ = Configuration.AddOrUpdateInputsAndOutputsVariablesByStatement(item.Description, inputVariables, outputVariables);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs for SRL artifact.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        public override SRL.ResourceShape.Artifact RunForSRLArtifact(out string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
        {
            SRL.ResourceShape.Artifact result = null;
            log = string.Empty;
            allTransformationsSoFar = null;
            if (Configuration != null)
            {
                if (Configuration.InputAsSRLArtifact != null)
                {
                    _NLP2LTL.SetMode(Configuration.Mode);

                    result = _NLP2LTL.Transform(Configuration.InputAsSRLArtifact, ref log, out allTransformationsSoFar);
                    if (result != null)
                    {
                        // The property is cast to GeneralData; a property of another shape under
                        // this key throws InvalidCastException instead of yielding null.
                        string inputVariables = ((SRL.ResourceShape.GeneralData)result.GetPropertyByKey("inputVariables"))?.Value;
                        string outputVariables = ((SRL.ResourceShape.GeneralData)result.GetPropertyByKey("outputVariables"))?.Value;
                        _ = Configuration.AddOrUpdateInputsAndOutputsVariablesByStatement(result.Description, inputVariables, outputVariables);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs for SRL artifacts.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns></returns>
        public override IEnumerable<SRL.ResourceShape.Artifact> RunForSRLArtifacts(out string log, out IEnumerable<SRL.ResourceShape.Artifact> allTransformationsSoFar)
        {
            IEnumerable<SRL.ResourceShape.Artifact> result = null;
            log = string.Empty;
            allTransformationsSoFar = null;
            if (Configuration != null)
            {
                if (Configuration.InputAsSRLArtifacts?.Count() > 0)
                {
                    _NLP2LTL.SetMode(Configuration.Mode);
                    result = _NLP2LTL.Transform(Configuration.InputAsSRLArtifacts, ref log, out allTransformationsSoFar);
                    if (result != null && result.Count() > 0)
                    {
                        foreach (SRL.ResourceShape.Artifact item in result)
                        {
                            if (item != null)
                            {
                                // Same cast rule as the single SRL overload: only a missing
                                // property gives null, a property of another type throws.
                                string inputVariables = ((SRL.ResourceShape.GeneralData)item.GetPropertyByKey("inputVariables"))?.Value;
                                string outputVariables = ((SRL.ResourceShape.GeneralData)item.GetPropertyByKey("outputVariables"))?.Value;
                                // Artifacts sharing a Description overwrite each other, so the
                                // last one in the sequence wins.
                                _ = Configuration.AddOrUpdateInputsAndOutputsVariablesByStatement(item.Description, inputVariables, outputVariables);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The configuration for the NLP2LTL transformation.
    /// </summary>
    /// <seealso cref="TransformationConfigurationBase" />
    public class LTLTransformationConfiguration : TransformationConfigurationBase
    {
        #region Fields
        /// <summary>
        /// Maps an LTL statement to a pair of (input variables, output variables). Created in the
        /// constructor and never reassigned, so it is never null after construction. Lookups use
        /// ordinal, case-sensitive string comparison.
        /// </summary>
        private Dictionary<string, Tuple<string, string>> _InputsAndOutputsVariablesByStatement;

        /// <summary>
        /// The mode.
        /// </summary>
        private Modes _Mode;

        /// <summary>
        /// The mode property name
        /// </summary>
        private const string ModePropertyName = nameof(Mode);

        /// <summary>
        /// The input as string
        /// </summary>
        private string _InputAsString;

        /// <summary>
        /// The InputAsString property name
        /// </summary>
        private const string InputAsStringPropertyName = nameof(InputAsString);

        /// <summary>
        /// The input as strings
        /// </summary>
        private IEnumerable<string> _InputAsStrings;

        /// <summary>
        /// The InputAsStrings property name
        /// </summary>
        private const string InputAsStringsPropertyName = nameof(InputAsStrings);

        /// <summary>
        /// The input as cake artifact
        /// </summary>
        private Artifact _InputAsCakeArtifact;

        /// <summary>
        /// The InputAsCakeArtifact property name
        /// </summary>
        private const string InputAsCakeArtifactPropertyName = nameof(InputAsCakeArtifact);

        /// <summary>
        /// The input as cake artifacts
        /// </summary>
        private IEnumerable<Artifact> _InputAsCakeArtifacts;

        /// <summary>
        /// The InputAsCakeArtifacts property name
        /// </summary>
        private const string InputAsCakeArtifactsPropertyName = nameof(InputAsCakeArtifacts);

        /// <summary>
        /// The input as SRL artifact
        /// </summary>
        private SRL.ResourceShape.Artifact _InputAsSRLArtifact;

        /// <summary>
        /// The InputAsSRLArtifact property name
        /// </summary>
        private const string InputAsSRLArtifactPropertyName = nameof(InputAsSRLArtifact);

        /// <summary>
        /// The input as SRL artifacts
        /// </summary>
        private IEnumerable<SRL.ResourceShape.Artifact> _InputAsSRLArtifacts;

        /// <summary>
        /// The InputAsSRLArtifacts property name
        /// </summary>
        private const string InputAsSRLArtifactsPropertyName = nameof(InputAsSRLArtifacts);




        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public Modes Mode
        {
            get => _Mode;
            private set
            {
                _Mode = value;
                OnPropertyChanged(ModePropertyName);
            }
        }

        /// <summary>
        /// Gets the input as string.
        /// </summary>
        /// <value>
        /// The input as string.
        /// </value>
        public string InputAsString
        {
            get => _InputAsString;
            private set
            {
                _InputAsString = value;
                OnPropertyChanged(InputAsStringPropertyName);
            }
        }

        /// <summary>
        /// Gets the input as strings.
        /// </summary>
        /// <value>
        /// The input as strings.
        /// </value>
        public IEnumerable<string> InputAsStrings
        {
            get => _InputAsStrings;
            private set
            {
                _InputAsStrings = value;
                OnPropertyChanged(InputAsStringsPropertyName);
            }
        }

        /// <summary>
        /// Gets the input as cake artifact.
        /// </summary>
        /// <value>
        /// The input as cake artifact.
        /// </value>
        public Artifact InputAsCakeArtifact
        {
            get => _InputAsCakeArtifact;
            private set
            {
                _InputAsCakeArtifact = value;
                OnPropertyChanged(InputAsCakeArtifactPropertyName);
            }
        }

        /// <summary>
        /// Gets the input as cake artifacts.
        /// </summary>
        /// <value>
        /// The input as cake artifacts.
        /// </value>
        public IEnumerable<Artifact> InputAsCakeArtifacts
        {
            get => _InputAsCakeArtifacts;
            private set
            {
                _InputAsCakeArtifacts = value;
                OnPropertyChanged(InputAsCakeArtifactsPropertyName);
            }
        }

        /// <summary>
        /// Gets the input as SRL artifact.
        /// </summary>
        /// <value>
        /// The input as SRL artifact.
        /// </value>
        public SRL.ResourceShape.Artifact InputAsSRLArtifact
        {
            get => _InputAsSRLArtifact;
            private set
            {
                _InputAsSRLArtifact = value;
                OnPropertyChanged(InputAsSRLArtifactPropertyName);
            }
        }

        /// <summary>
        /// Gets the input as SRL artifacts.
        /// </summary>
        /// <value>
        /// The input as SRL artifacts.
        /// </value>
        public IEnumerable<SRL.ResourceShape.Artifact> InputAsSRLArtifacts
        {
            get => _InputAsSRLArtifacts;
            private set
            {
                _InputAsSRLArtifacts = value;
                OnPropertyChanged(InputAsSRLArtifactsPropertyName);
            }
        }
        #endregion Properties

        /// <summary>
        /// The final true is passed through to the base constructor unchanged; its meaning is
        /// defined there.
        /// </summary>
        public LTLTransformationConfiguration(CAKEEngine engine, string name, string description) : base(engine, name, description, true)
        {
            _InputsAndOutputsVariablesByStatement = new Dictionary<string, Tuple<string, string>>();
        }

        /// <summary>
        /// Returns true when the pair was added or replaced. Returns false for a null or whitespace
        /// statement, and also when the statement exists with a null tuple; such an entry is then
        /// never replaced.
        /// </summary>
        public bool AddOrUpdateInputsAndOutputsVariablesByStatement(string statement, string inputsVariables, string outputsVariables)
        {
            bool result = false;
            Tuple<string, string> allInputsAndOutputsVariables = null;

            if (!string.IsNullOrWhiteSpace(statement))
            {
                // TryGetValue plus indexer assignment is used instead of Add because Add would
                // throw ArgumentException on a statement seen before.
                if (_InputsAndOutputsVariablesByStatement.TryGetValue(statement, out allInputsAndOutputsVariables))
                {
                    if (allInputsAndOutputsVariables != null)
                    {
                        // Tuples are immutable, so replacing the variables means storing a new
                        // tuple rather than editing the old one.
                        allInputsAndOutputsVariables = new Tuple<string, string>(inputsVariables, outputsVariables);
                        _InputsAndOutputsVariablesByStatement[statement] = allInputsAndOutputsVariables;
                        result = true;
                    }
                }
                else
                {
                    allInputsAndOutputsVariables = new Tuple<string, string>(inputsVariables, outputsVariables);
                    _InputsAndOutputsVariablesByStatement.Add(statement, allInputsAndOutputsVariables);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Outs default to empty strings, so a false return still leaves non-null outs. A stored
        /// null variable string is passed out as null, not empty.
        /// </summary>
        public bool GetInputAndOutputVariablesAsString(string statement, out string inputVariables, out string outputVariables)
        {
            bool result = false;
            Tuple<string, string> allInputsAndOutputsVariables = null;
            inputVariables = string.Empty;
            outputVariables = string.Empty;
            if (!string.IsNullOrWhiteSpace(statement))
            {
                // This guard also covers a null map, although the constructor always creates one.
                if (_InputsAndOutputsVariablesByStatement?.Count > 0)
                {
                    if (_InputsAndOutputsVariablesByStatement.TryGetValue(statement, out allInputsAndOutputsVariables))
                    {
                        if (allInputsAndOutputsVariables != null)
                        {
                            inputVariables = allInputsAndOutputsVariables.Item1;
                            outputVariables = allInputsAndOutputsVariables.Item2;
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void SetMode(Modes mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// Determines whether [is configuration valid].
        /// </summary>
        /// <param name="log">The log.</param>
        /// <returns>
        ///   <c>true</c> if [is configuration valid]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsConfigurationValid(out string log)
        {
            log = string.Empty;
            // Reset to true first so the result depends only on the engine call below; a previous
            // failed check does not carry over.
            IsCorrectlyConfigured = true;

            // Validity depends only on the engine building all LTL semantics; the input fields are
            // not checked, and the log is always empty.
            IsCorrectlyConfigured = _Engine.CreateAllLTLSemantics() && IsCorrectlyConfigured;

            return IsCorrectlyConfigured;
        }

        /// <summary>
        /// Determines whether [is additional configuration valid].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is additional configuration valid]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsAdditionalConfigurationValid()
        {
            // This configuration has no extra settings to check, so it always reports them as
            // correct.
            IsAdditionalConfigurationCorrect = true;

            return IsAdditionalConfigurationCorrect;
        }

        /// <summary>
        /// Sets the input as string.
        /// </summary>
        /// <param name="inputAsString">The input as string.</param>
        public override void SetInputAsString(string inputAsString)
        {
            InputAsString = inputAsString;
        }

        /// <summary>
        /// Sets the input as strings.
        /// </summary>
        /// <param name="inputAsStrings">The input as strings.</param>
        public override void SetInputAsStrings(IEnumerable<string> inputAsStrings)
        {
            InputAsStrings = inputAsStrings;
        }

        /// <summary>
        /// Sets the input as cake artifact.
        /// </summary>
        /// <param name="inputAsCakeArtifact">The input as cake artifact.</param>
        public override void SetInputAsCakeArtifact(Artifact inputAsCakeArtifact)
        {
            InputAsCakeArtifact = inputAsCakeArtifact;
        }

        /// <summary>
        /// Sets the input as cake artifacts.
        /// </summary>
        /// <param name="inputAsCakeArtifacts">The input as cake artifacts.</param>
        public override void SetInputAsCakeArtifacts(IEnumerable<Artifact> inputAsCakeArtifacts)
        {
            InputAsCakeArtifacts = inputAsCakeArtifacts;
        }

        /// <summary>
        /// Sets the input as SRL artifact.
        /// </summary>
        /// <param name="inputAsSRLArtifact">The input as SRL artifact.</param>
        public override void SetInputAsSRLArtifact(SRL.ResourceShape.Artifact inputAsSRLArtifact)
        {
            InputAsSRLArtifact = inputAsSRLArtifact;
        }

        /// <summary>
        /// Sets the input as SRL artifacts.
        /// </summary>
        /// <param name="inputAsSRLArtifacts">The input as SRL artifacts.</param>
        public override void SetInputAsSRLArtifacts(IEnumerable<SRL.ResourceShape.Artifact> inputAsSRLArtifacts)
        {
            InputAsSRLArtifacts = inputAsSRLArtifacts;
        }
    }
}
