using Cake.Engine;
using Cake.Engine.Enums;
using Cake.Indexer;
using Nova.Core;
using Nova.Core.Comunication.Models;
using Nova.Core.Lumina;
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.Interfaces;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels.Orders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nova.Integrity
{
    /// <summary>
    /// Runs a single conversation test defined by a configuration. Each run builds a fresh Nova
    /// instance and disposes it before returning, so no state carries over between tests.
    /// </summary>
    public class IntegrityTest
    {
        #region Constants

        /// <summary>
        /// Question internal code for customtest
        /// </summary>
        private readonly int artifactContextForQuestionInternalCode = 5633;

        #endregion Constants
        #region Fields

        /// <summary>
        /// Principal
        /// </summary>
        internal Nova.Core.Nova novaCore;
        /// <summary>
        /// Engine For test
        /// </summary>
        private CAKEEngine _engine;
        /// <summary>
        /// Indexer for test
        /// </summary>
        private Indexer _indexer;
        #endregion


        #region Constructor

        /// <summary>
        /// Constructor for manual and automatic test
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="indexer"></param>
        public IntegrityTest(CAKEEngine engine, Indexer indexer)
        {
            _engine = engine;
            _indexer = indexer;
        }
        #endregion

        /// <summary>
        /// Passes only when every generated result succeeded and their count equals the number of
        /// expected engine lines. It also needs every expected line to appear among the generated
        /// sentences.
        /// </summary>
        public SRL.Mappings.Statistics.StatisticModels.TestInformationModels.TestInformationResult ExecuteCustomTest(TestInformationConfiguration configuration, CAKEEngine engine, Indexer indexer)
        {
            //Get to arrays to verify the test
            var interactionsOfUser = configuration.ExpectedConversations.Where(interaction => interaction.InteractionType == InteractionType.Human).Select(interaction => interaction.Value).ToArray();
            var interactionsOfAsis = configuration.ExpectedConversations.Where(interaction => interaction.InteractionType == InteractionType.Engine).Select(interaction => interaction.Value).ToArray();
            List<Interaction> allConversationsByArray = new List<Interaction>();
            List<Interaction> asisInteractionsToCompare = new List<Interaction>();
            // The human and engine lines are interleaved pairwise. With 3 human and 2 engine lines
            // the order is H0, E0, H1, E1, H2.
            var maxInteractions = Math.Max(interactionsOfUser.Length, interactionsOfAsis.Length);




            //Create ALl conversation by array; For get the all conversation and knows if the order obtained are right
            for (int i = 0; i < maxInteractions; i++)
            {
                //Create human interaction
                if (i < interactionsOfUser.Length)
                {
                    Interaction userInteraction = new Interaction(InteractionType.Human, interactionsOfUser[i]);
                    allConversationsByArray.Add(userInteraction);
                }

                //Create asis intercation
                if (i < interactionsOfAsis.Length)
                {
                    Interaction asisInteraction = new Interaction(InteractionType.Engine, interactionsOfAsis[i]);
                    allConversationsByArray.Add(asisInteraction);
                    // Only engine lines are collected for comparison. Human lines are the inputs
                    // sent below.
                    asisInteractionsToCompare.Add(asisInteraction);
                }
            }
            //Check if is a customTest
            //if is a customTest create a new instance of Nova
            if (configuration.ConversationType == TestConversationType.CustomTest)
            {
                //Get the artifact destined for the quetions if not exists

                var artifact = engine.GetOrLoadArtifact(artifactContextForQuestionInternalCode, string.Empty, false, true);
                // A custom test runs against the artifact with the question code above, loaded if
                // it is not already present.
                this.novaCore = new Nova.Core.Nova(engine, indexer, artifact);
            }
            else
            {
                //if not necessary a especific artifact in this case
                this.novaCore = new Nova.Core.Nova(engine, indexer);
            }
            //For avoid to order with all, the response of asis to the users interactions 
            var allResults = new List<Core.Lumina.Models.TextGenerationResult>();
            //Send ever interaction before to analyze:
            foreach (var interaction in interactionsOfUser)
            {
                // Each user line is analysed in order, and all results are appended to one flat
                // list. A single input can add zero, one or several results.
                var localInput = new JarvisInput(interaction, engine.ActiveUser);
                var localResults = this.novaCore.AnalyzeAndGenerate(localInput);
                allResults.AddRange(localResults);
            }
            bool success = false;
            // If any result failed, or the counts differ, success stays false.
            if (!allResults.Any(x => !x.Success) && asisInteractionsToCompare.Count == allResults.Count)
            {
                success = asisInteractionsToCompare.All(x =>
                {
                    // Order is not checked: an expected line matches if any result contains it.
                    // Repeated expected lines can all match the same result.
                    return allResults.Any(y => y.SentencesGenerated.Contains(x.Value));
                });
            }
            //Exists for keeping legacy
            List<Interaction> asisInteractions = new List<Interaction>();
            foreach (var generationResult in allResults)
            {
                // A result with no sentences is recorded as an empty string. Several sentences are
                // joined with ", ".
                asisInteractions.Add(new Interaction(InteractionType.Engine, string.Join(", ", generationResult.SentencesGenerated ?? Enumerable.Empty<string>())));
            }
            var conversationTest = new ConversationTestInformation(allConversationsByArray, asisInteractions, null, null, "CustomTests", string.Empty);
            var result = new SRL.Mappings.Statistics.StatisticModels.TestInformationModels.TestInformationResult(success, string.Empty, configuration.ConversationType, conversationTest);

            // The field is cleared so the next call, and Dispose of the manager, never see a
            // disposed instance.
            this.novaCore.Dispose();
            this.novaCore = null;
            return result;
        }
    }
}
