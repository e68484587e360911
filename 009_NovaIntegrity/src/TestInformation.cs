/*
 * Holds the shape of a custom test as stored in JSON, plus the history of its runs. A
 * TestInformationConfiguration carries the name, types and expected turns of one test. A
 * TestResult groups that test's results, keyed by when each was added.
 */
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels;
using System;
using System.Collections.Generic;

namespace Nova.Integrity
{
    /// <summary>
    /// Plain settable properties with a parameterless constructor let JSON code create instances
    /// and fill them in.
    /// </summary>
    public class TestInformationConfiguration
    {
        public string TestName { get; set; }

        public TestType TestType { get; set; }

        public TestConversationType ConversationType { get; set; }

        public List<Interaction> ExpectedConversations { get; set; }

        public TestInformationConfiguration(string testName, TestType testType, TestConversationType conversationType, List<Interaction> expectedConversations)
        {
            this.TestName = testName;
            this.TestType = testType;
            this.ConversationType = conversationType;
            this.ExpectedConversations = expectedConversations;
        }

        /// <summary>
        /// All four properties keep their defaults, so TestName and ExpectedConversations stay null
        /// until assigned.
        /// </summary>
        public TestInformationConfiguration()
        {
        }
    }

    /// <summary>
    /// AddEntryToTestInformation creates the dictionary if it is null and keys each run by
    /// DateTime.Now. Dictionary.Add throws on a duplicate key, so two results added at the same
    /// clock reading would fail.
    /// </summary>
    public class TestResult
    {
        /// <summary>
        /// Gets or sets the name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the test type
        /// </summary>
        public TestType TestType { get; set; }

        /// <summary>
        /// Gets or sets the test information
        /// </summary>
        public Dictionary<DateTime, TestInformationResult> TestInformationResult { get; set; }

        public TestResult(Dictionary<DateTime, TestInformationResult> testInformationResult, string name, TestType testType)
        {
            this.TestInformationResult = testInformationResult;
            this.Name = name;
            this.TestType = testType;
        }

        /// <summary>
        /// A new test information added to the dictionary
        /// </summary>
        /// <param name="newTestInformationResult"></param>
        public void AddEntryToTestInformation(TestInformationResult newTestInformationResult)
        {
            (this.TestInformationResult ?? (this.TestInformationResult = new Dictionary<DateTime, TestInformationResult>())).Add(DateTime.Now, newTestInformationResult);
        }

    }
}
