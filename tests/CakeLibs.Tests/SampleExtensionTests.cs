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
            CAKEEngine engine = TransformationTests.RequirementsEngine();
            engine.TermFromName("open").Single().Clusters.Add(engine.Semantics_Dependency);
            engine.TermFromName("open").Single().Clusters.Add(engine.Semantics_Composition);
            var artifact = new Artifact(engine, "requirement", engine.ObjectArtifactType, "R1", null, engine.PivotLanguage);
            List<AuthoringInfo> infos = new Indexer(engine).IndexText("If the door is open then the alarm is on.", artifact);
            string log = string.Empty;

            Assert.Same(artifact, SampleExtensionClass.SampleExtensionMethod(infos[0], artifact, ref log));
            Assert.Equal("Created new 'antonymy' rshp between 'door' and 'window'", log);
            SampleExtensionClass.SampleExtensionMethod2(infos.ToArray(), artifact, ref log);
            Assert.Equal(4, artifact.RSHPs.Count);

            List<InputInfo> sentence = SemanticDisambiguation.Disambiguate(infos[0].InputPhrase, engine, ref log);
            Assert.Same(engine.Semantics_Composition, sentence.Single(t => t.Text == "open").SelectedCandidate.InputTerm.SelectedCluster);
            Assert.Same(engine.Semantics_LTL_State_Condition, sentence.Single(t => t.Text == "If").SelectedCandidate.InputTerm.SelectedCluster);

            log = string.Empty;
            CCCFormalization.Formalize(infos[0], artifact, ref log);
            Assert.Equal("\nNot fullfilled Requirements\n", log);
        }
    }
}
