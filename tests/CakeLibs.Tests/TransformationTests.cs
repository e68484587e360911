/*
 * Tests for the LTL and Strix transformations, all built through Factory. RequirementsEngine
 * registers each word the requirement sentences use, and the clusters attached to it decide its
 * role in a formula. Each test builds a configuration, calls SetMode and the input setter before
 * Factory.CreateTransformation, runs it, and compares the formulas, variable lists or Strix
 * messages. Two tests reach private members of the transformation by reflection, so they depend on
 * those member names staying the same. The Strix tests pass a null engine and a null indexer to
 * Factory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cake.Engine;
using Cake.Indexer;
using Cake.Transformations;
using Cake.Transformations.Base;
using Cake.Transformations.Transformations.LTL.Implementation;
using Xunit;

namespace CakeLibs.Tests
{
    public class TransformationTests
    {
        /// <summary>An engine knowing the words of the requirements: nouns, "is", "the", and the LTL words by their clusters.</summary>
        internal static CAKEEngine RequirementsEngine()
        {
            var engine = new CAKEEngine();
            // The state words open, on, empty and off are plain terms like the nouns, and the
            // expected formulas join each noun to its state word, as in door_open.
            foreach (string noun in new[] { "door", "window", "alarm", "light", "open", "on", "tank", "empty", "pump", "heater", "off" })
                engine.CreateTerm(noun, null, null);
            engine.CreateTerm("is", null, engine.VerbToBEType);
            engine.CreateTerm("the", null, engine.StopWordType);
            // The cluster added to a term gives its role: condition words go before the arrow,
            // action words after it, and negation and links become operators.
            engine.CreateTerm("if", null, null).Clusters.Add(engine.Semantics_LTL_State_Condition);
            engine.CreateTerm("then", null, null).Clusters.Add(engine.Semantics_LTL_State_Action);
            engine.CreateTerm("not", null, null).Clusters.Add(engine.Semantics_LTL_Unary_Operators_Negation);
            engine.CreateTerm("or", null, null).Clusters.Add(engine.Semantics_LTL_Links_Or);
            engine.CreateTerm("and", null, null).Clusters.Add(engine.Semantics_LTL_Links_And);
            return engine;
        }

        [Fact]
        public void Nlp2LtlTurnsRequirementsIntoFormulas()
        {
            CAKEEngine engine = RequirementsEngine();
            var configuration = new LTLTransformationConfiguration(engine, "LTL", "requirements");
            configuration.SetMode(Modes.Strix);
            // Every sentence here uses only the words registered in RequirementsEngine.
            configuration.SetInputAsStrings(new[] { "If the door is open then the alarm is on.", "If the door is not open or the window is open then the light is on.", "If the tank is empty then the pump is off and the heater is off." });
            TransformationBase transformation = Factory.CreateTransformation(configuration, new Indexer(engine));

            // The log and the full output sequence are not checked; only the returned formulas
            // are.
            List<string> formulas = transformation.RunForStrings(out string log, out IEnumerable<string> all).ToList();

            // A worked case is the second sentence: "not" becomes !, "or" becomes ||, the
            // condition is placed before ->, and "the" and "is" leave no trace. The result is
            // !door_open || window_open -> light_on.
            Assert.Equal(new[] { "door_open -> alarm_on", "!door_open || window_open -> light_on", "tank_empty -> pump_off && heater_off" }, formulas);
            // The test expects both variable lists as comma-and-space-joined names.
            Assert.True(configuration.GetInputAndOutputVariablesAsString(formulas[1], out string inputs, out string outputs));
            Assert.Equal("door_open, window_open", inputs);
            Assert.Equal("alarm_on, light_on", outputs);
        }

        /// <summary>The formulas of the sentences in Strix mode, through the given indexer (by default a new one).</summary>
        private static List<string> StrixFormulas(CAKEEngine engine, Indexer indexer, params string[] sentences)
        {
            var configuration = new LTLTransformationConfiguration(engine, "LTL", "requirements");
            configuration.SetMode(Modes.Strix);
            configuration.SetInputAsStrings(sentences);
            // A null indexer gives a fresh one, while passing one lets a test index patterns into
            // it before the run.
            return Factory.CreateTransformation(configuration, indexer ?? new Indexer(engine)).RunForStrings(out string log, out IEnumerable<string> all).ToList();
        }

        /// <summary>
        /// In the first case, a condition that follows "if" at the end of the sentence still goes
        /// before the arrow. In the second case, a second "then" adds a conjunct with &amp;&amp;
        /// rather than a second arrow.
        /// </summary>
        [Theory]
        [InlineData("The alarm is on if the door is open or the window is open.", "door_open || window_open -> alarm_on")]
        [InlineData("If the door is open then the alarm is on and then the light is on.", "door_open -> alarm_on && light_on")]
        public void Nlp2LtlKeepsConditionsBeforeTheArrowAndOneArrow(string sentence, string formula)
        {
            Assert.Equal(new[] { formula }, StrixFormulas(RequirementsEngine(), null, sentence));
        }

        [Fact]
        public void Nlp2LtlComparesARelationshipWithALongerOne()
        {
            CAKEEngine engine = RequirementsEngine();
            var indexer = new Indexer(engine);
            var artifact = new Artifact(engine, "patterns", engine.ObjectArtifactType, null, null, engine.WorkingLanguage);
            // Indexing fills artifact.RSHPs. The next line needs at least two relationships, or
            // the index throws.
            indexer.IndexText("If the door is open then the alarm is on.", artifact);
            // This nests the second relationship's pattern inside the first, giving a longer
            // pattern that the indexer holds when the second sentence is compared against it.
            artifact.RSHPs[0].PatternThatProducesThisRSHP.SubPatterns.Add(artifact.RSHPs[1].PatternThatProducesThisRSHP);

            Assert.Equal(new[] { "door_open -> alarm_on && light_on" }, StrixFormulas(engine, indexer, "If the door is open then the alarm is on and the light is on."));
        }

        /// <summary>The history after two formulas and the given number of End predicates "the door reaches open" (Strix mode).</summary>
        private static List<string> HistoryAfterEndPredicates(int count)
        {
            CAKEEngine engine = RequirementsEngine();
            var configuration = new LTLTransformationConfiguration(engine, "LTL", "requirements");
            configuration.SetMode(Modes.Strix);
            configuration.SetInputAsStrings(new[] { "If the door is open then the alarm is on.", "If the window is open then the light is on." });
            TransformationBase transformation = Factory.CreateTransformation(configuration, new Indexer(engine));
            // The run must come first so that the statement history already holds both formulas
            // before the End predicate is fed in.
            transformation.RunForStrings(out string log, out IEnumerable<string> all);
            // Reads the private _NLP2LTL field by name, so renaming that field breaks this helper.
            object nlp2ltl = transformation.GetType().GetField("_NLP2LTL", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(transformation);
            // The relationship is built by hand with the action cluster and the End subkind,
            // instead of being produced by indexing.
            var rshp = new RSHP(new Artifact(engine, "end", engine.ObjectArtifactType, null, null, engine.WorkingLanguage), engine.Semantics_LTL_State_Action) { SubKind = engine.Semantics_LTL_End };
            // Single throws unless exactly one term is named "door"; RequirementsEngine creates it
            // once.
            new KE(rshp, engine.Terms.Values.Single(t => t.Name == "door"), 1, 1);
            new KE(rshp, engine.CreateTerm("reaches", null, engine.VerbType), 0, 2);
            new KE(rshp, engine.Terms.Values.Single(t => t.Name == "open"), 2, 3);
            // Each pass calls GetPredicateFromRelationship on the same relationship, with an empty
            // string as its second argument.
            for (int i = 0; i < count; i++)
                nlp2ltl.GetType().GetMethod("GetPredicateFromRelationship", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(nlp2ltl, new object[] { rshp, string.Empty });
            // The history is a HashSet, so repeated identical statements collapse, and the list
            // follows the set's enumeration order.
            return ((HashSet<string>)nlp2ltl.GetType().GetField("_GeneratedStatements", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(nlp2ltl)).ToList();
        }

        [Fact]
        public void Nlp2LtlEndPredicateUpdatesEarlierStrixFormulas()
        {
            // The earlier door formula is expected to gain the End predicate, negated and placed
            // in parentheses with its condition.
            Assert.Contains("(door_open && !door_ltl end_open) -> alarm_on", HistoryAfterEndPredicates(1));
        }

        [Fact]
        public void Nlp2LtlEndPredicateKeepsTheOtherFormulasAndWrapsOnce()
        {
            // Feeding the predicate twice wraps the door formula only once, and the window formula
            // stays as it was.
            Assert.Equal(new[] { "(door_open && !door_ltl end_open) -> alarm_on", "window_open -> light_on" }, HistoryAfterEndPredicates(2));
        }

        [Fact]
        public void Nlp2LtlKeepsEachSrlArtifactWithItsFormula()
        {
            CAKEEngine engine = RequirementsEngine();
            var configuration = new LTLTransformationConfiguration(engine, "LTL", "requirements");
            configuration.SetMode(Modes.Strix);
            // Of the four artifacts, "The door." has no condition or action, and the first and
            // third are identical.
            configuration.SetInputAsSRLArtifacts(new[] { "If the door is open then the alarm is on.", "The door.", "If the door is open then the alarm is on.", "If the window is open then the light is on." }
                .Select(d => new SRL.ResourceShape.Artifact { Name = "requirement", Description = d }).ToList());

            List<SRL.ResourceShape.Artifact> result = Factory.CreateTransformation(configuration, new Indexer(engine)).RunForSRLArtifacts(out string log, out IEnumerable<SRL.ResourceShape.Artifact> all).ToList();

            // The returned list and the out sequence are expected to be the same.
            Assert.Equal(result, all);
            // The expected result drops the artifact that gave no formula but keeps the duplicate
            // formula, so equal formulas are not merged.
            Assert.Equal(new[] { "door_open -> alarm_on", "door_open -> alarm_on", "window_open -> light_on" }, all.Select(a => a.Description));
        }

        [Fact]
        public void StrixBisectionFindsTheUnrealizableRequirement()
        {
            // The engine is null here. Single throws unless Factory offers exactly one Strix
            // configuration.
            var configuration = Factory.GetAllTransformations(null).OfType<StrixTransformationConfiguration>().Single();
            configuration.SetIPMachine("127.0.0.1");
            configuration.SetPublicKeyRSA("strix.pub");
            configuration.SetInputAsString("G(door -> alarm) && G(window -> light) && G(door -> !alarm)");
            configuration.InputLTLFormulaInputVariables = "door, window";
            configuration.InputLTLFormulaOutputVariables = "alarm, light";

            // A null indexer is passed, because the Strix run takes the formula and variable lists
            // directly.
            string result = Factory.CreateTransformation(configuration, null).RunForString(out string log, out IEnumerable<string> all);

            // The third conjunct contradicts the first whenever door holds, and the expected
            // message names it, with two spaces before it.
            Assert.Contains("The requirement  G(door -> !alarm) UNREALIZABLE", result);
            // An empty log is expected from a successful run.
            Assert.Equal(string.Empty, log);
        }

        /// <summary>A requirement is a top-level part of the conjunction; an antecedent holds when one of its disjuncts does.</summary>
        [Theory]
        [InlineData("G(!a || b -> x) && G(a -> !x)", false)]
        [InlineData("G(a && b -> x) && G(!a -> !x)", true)]
        public void StrixWeighsEachRequirementWhole(string specification, bool realizable)
        {
            var configuration = Factory.GetAllTransformations(null).OfType<StrixTransformationConfiguration>().Single();
            configuration.SetIPMachine("127.0.0.1");
            configuration.SetPublicKeyRSA("strix.pub");
            configuration.SetInputAsString(specification);
            configuration.InputLTLFormulaInputVariables = "a, b";
            configuration.InputLTLFormulaOutputVariables = "x";

            string result = Factory.CreateTransformation(configuration, null).RunForString(out string log, out IEnumerable<string> all);

            // A specification counts as realizable when the result text lacks UNREALIZABLE.
            Assert.Equal(realizable, !result.Contains("UNREALIZABLE"));
        }

        [Fact]
        public void FactoryGivesEachTransformation()
        {
            CAKEEngine engine = RequirementsEngine();
            List<TransformationConfigurationBase> configurations = Factory.GetAllTransformations(engine).ToList();

            // Assert.Equal compares the sequences in order, so Factory must list LTL before Strix.
            Assert.Equal(new[] { "LTL Transformation", "Strix Execution" }, configurations.Select(c => c.Name));
            Assert.Equal(new[] { "LTLTransformation", "StrixTransformation" }, configurations.Select(c => Factory.CreateTransformation(c, new Indexer(engine)).GetType().Name));
        }
    }
}
