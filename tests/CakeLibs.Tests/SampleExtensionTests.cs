/*
 * Tests the sample extension methods of the indexer and the formalization of requirement
 * relations. The first test indexes a sentence with a shared requirements engine, then hands the
 * resulting authoring info and artifact to each extension method and the disambiguation. The other
 * tests build relations by hand through Requirement: a topology relation of code 5554 plus a
 * kinematics relation of code 1000231, with terms as its elements. Formalize looks up further
 * semantics by code and unit and number terms by name, so each test registers those before calling
 * it, and the assertions read the kinds and terms of the relations it leaves on the artifact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Cake.Indexer;
using Cake.Indexer.PatternsTree;
using Cake.Indexer.SampleExtensionLibrary;
using Xunit;

namespace CakeLibs.Tests
{
    public class SampleExtensionTests
    {
        /// <summary>Does the Indexer's part (indexing a text into an artifact), then calls each extension method on it.</summary>
        [Fact]
        public void ExtensionMethodsAnswerForAText()
        {
            // The requirements engine comes preloaded with the vocabulary the sentence needs.
            CAKEEngine engine = TransformationTests.RequirementsEngine();
            // Giving "open" two clusters makes disambiguation choose between them; the test
            // expects Composition.
            engine.TermFromName("open").Single().Clusters.Add(engine.Semantics_Dependency);
            engine.TermFromName("open").Single().Clusters.Add(engine.Semantics_Composition);
            var artifact = new Artifact(engine, "requirement", engine.ObjectArtifactType, "R1", null, engine.PivotLanguage);
            // Indexing fills the artifact and returns one authoring info per indexed phrase; only
            // the first is used below.
            List<AuthoringInfo> infos = new Indexer(engine).IndexText("If the door is open then the alarm is on.", artifact);
            string log = string.Empty;

            // The method hands back the artifact it was given and logs the relation it added.
            Assert.Same(artifact, SampleExtensionClass.SampleExtensionMethod(infos[0], artifact, ref log));
            Assert.Equal("Created new 'antonymy' rshp between 'door' and 'window'", log);
            SampleExtensionClass.SampleExtensionMethod2(infos.ToArray(), artifact, ref log);
            // After the second method the artifact holds four relations in all.
            Assert.Equal(4, artifact.RSHPs.Count);

            List<InputInfo> sentence = SemanticDisambiguation.Disambiguate(infos[0].InputPhrase, engine, ref log);
            Assert.Same(engine.Semantics_Composition, sentence.Single(t => t.Text == "open").SelectedCandidate.InputTerm.SelectedCluster);
            // "If" gets the state condition cluster of temporal logic.
            Assert.Same(engine.Semantics_LTL_State_Condition, sentence.Single(t => t.Text == "If").SelectedCandidate.InputTerm.SelectedCluster);

            // The log is cleared so only Formalize's own message is compared.
            log = string.Empty;
            CCCFormalization.Formalize(infos[0], artifact, ref log);
            // For this sentence formalization only logs that requirements were not fulfilled.
            Assert.Equal("\nNot fullfilled Requirements\n", log);
        }

        /// <summary>
        /// A topology and a kinematics relation (the semantic codes CCCFormalization reads), the
        /// kinematics one with the quantifiers "decelerate" (order 2) and "immediately" (order 3).
        /// </summary>
        [Fact]
        public void FormalizeReadsEachQuantifierOfTheKinematics()
        {
            var (engine, artifact, semantic, topology) = Requirement();
            // The obstacle term joins the topology relation; the third argument is the order the
            // summary names, 2 here after the sensor's 1.
            new KE(topology, engine.CreateTerm("obstacle", null, null), 2, 3);
            // Code 1000231 marks the kinematics relation Formalize reads.
            var kinematics = new RSHP(artifact, semantic(1000231));
            new KE(kinematics, engine.CreateTerm("train", null, null), 1, 5);
            new KE(kinematics, engine.CreateTerm("decelerate", null, null), 2, 7);
            new KE(kinematics, engine.CreateTerm("immediately", null, null), 3, 8);
            // Formalize adds relations of these codes, so each must exist in the engine first.
            foreach (int code in new[] { 505, 1000264, 501 })
                semantic(code);
            // Unit names must exist as measurement unit terms for Formalize to use them.
            foreach (string unit in new[] { "a", "m/s2", "t", "s" })
                engine.CreateTerm(unit, null, engine.MeasurementUnitType);
            engine.CreateTerm("0", null, engine.NumberType);
            string log = string.Empty;

            CCCFormalization.Formalize(new AuthoringInfo(), artifact, ref log);

            // The topology relation stays first, the slot of the kinematics relation now reads
            // Composition, and one relation per registered code follows in the order 505, 1000264,
            // 501.
            Assert.Equal(new[] { 5554, engine.Semantics_Composition.JC, 505, 1000264, 501 }, artifact.RSHPs.Select(r => r.Kind.JC));
        }

        [Fact]
        public void FormalizeKeepsADecelerationWithoutReactionElement()
        {
            var (engine, artifact, semantic, _) = Requirement();
            var kinematics = new RSHP(artifact, semantic(1000231));
            new KE(kinematics, engine.CreateTerm("decelerate", null, null), 2, 7);
            // Only code 505 is registered, since without a reaction element no other code is
            // reached.
            semantic(505);
            foreach (string unit in new[] { "a", "m/s2" })
                engine.CreateTerm(unit, null, engine.MeasurementUnitType);
            engine.CreateTerm("0", null, engine.NumberType);
            string log = string.Empty;

            CCCFormalization.Formalize(new AuthoringInfo(), artifact, ref log);

            // A deceleration with no "immediately" element logs a missing reaction element.
            Assert.Equal("\nReaction Element Not found\n", log);
            // Nothing is added and the kinematics relation keeps its code 1000231.
            Assert.Equal(new[] { 5554, 1000231 }, artifact.RSHPs.Select(r => r.Kind.JC));
        }

        [Fact]
        public void FormalizeGivesAnImmediateReactionItsAcceleration()
        {
            var (engine, artifact, semantic, _) = Requirement();
            var kinematics = new RSHP(artifact, semantic(1000231));
            new KE(kinematics, engine.CreateTerm("train", null, null), 1, 5);
            new KE(kinematics, engine.CreateTerm("immediately", null, null), 3, 8);
            // Without "decelerate" only the codes of the immediate reaction are registered.
            foreach (int code in new[] { 1000264, 501 })
                semantic(code);
            foreach (string unit in new[] { "a", "t", "s" })
                engine.CreateTerm(unit, null, engine.MeasurementUnitType);
            engine.CreateTerm("0", null, engine.NumberType);
            string log = string.Empty;

            CCCFormalization.Formalize(new AuthoringInfo(), artifact, ref log);

            RSHP since = artifact.RSHPs.Single(r => r.Kind.JC == 1000264);
            // The relation of code 1000264 holds the acceleration and time terms, "a" then "t".
            Assert.Equal(new[] { "a", "t" }, since.KEs.Select(ke => ke.Term?.Name));
        }

        /// <summary>
        /// A requirement artifact whose topology relation (semantic code 5554) holds the obstacle
        /// sensor; semantic puts a semantic under its code in the engine, as the host does.
        /// </summary>
        static (CAKEEngine, Artifact, Func<int, SemanticItem>, RSHP) Requirement()
        {
            var engine = new CAKEEngine();
            // The assignment's value is the new item, so the lambda stores it in the engine and
            // returns it; the same code twice replaces the earlier item.
            Func<int, SemanticItem> semantic = code => engine.Semantics[code] = new SemanticItem { Name = "semantic " + code, Engine = engine, InternalCode = code };
            var artifact = new Artifact(engine, "requirement", engine.ObjectArtifactType, "R1", null, engine.PivotLanguage);
            var topology = new RSHP(artifact, semantic(5554));
            // The sensor takes order 1, so other elements of this relation start at 2.
            new KE(topology, engine.CreateTerm("obstacle sensor", null, null), 1, 1);
            return (engine, artifact, semantic, topology);
        }
    }
}
