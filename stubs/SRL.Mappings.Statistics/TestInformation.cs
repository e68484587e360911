// Stand-in for the test-information models of the maker's SRL statistics library (assembly
// SRL.Mappings.Statistics): the results of integrity tests and their conversations, as the
// integrity tests (009, 010) build, store and read them. Written from the callers.
using System;
using System.Collections.Generic;
using SRL.Mappings.Statistics.Enums;
using SRL.Mappings.Statistics.Interfaces;
using SRL.Mappings.Statistics.StatisticModels.TestInformationModels.Orders;

namespace SRL.Mappings.Statistics.Enums
{
    public enum TestType
    {
        AllTests,
        Conversation,
        Custom
    }

    public enum TestConversationType
    {
        Conversation,
        CustomTest
    }

    public enum CalculationStrategyType
    {
        ALL_ONTOLOGY,
        ONTOLOGY_IMD,
        ONTOLOGY_SER,
        ONTOLOGY_DES
    }
}

namespace SRL.Mappings.Statistics.Interfaces
{
    /// <summary>What a test informs of: the kind of test.</summary>
    public interface ITestInformation
    {
        TestType TestType { get; }
    }
}

namespace SRL.Mappings.Statistics.StatisticModels.TestInformationModels.Orders
{
    /// <summary>Who speaks in a turn of a conversation.</summary>
    public enum InteractionType
    {
        Human,
        Engine
    }
}

namespace SRL.Mappings.Statistics.StatisticModels.TestInformationModels
{
    /// <summary>One turn of a conversation.</summary>
    public class Interaction
    {
        public Interaction()
        {
        }

        public Interaction(InteractionType interactionType, string value)
        {
            InteractionType = interactionType;
            Value = value;
        }

        public InteractionType InteractionType { get; set; }

        public string Value { get; set; }
    }

    /// <summary>A conversation test: the turns expected and the engine's answers obtained.</summary>
    public class ConversationTestInformation : ITestInformation
    {
        public ConversationTestInformation()
        {
        }

        public ConversationTestInformation(List<Interaction> expectedConversation, List<Interaction> obtainedAnswers, object expectedData, object obtainedData, string category, string description)
        {
            ExpectedConversation = expectedConversation;
            ObtainedAnswers = obtainedAnswers;
            ExpectedData = expectedData;
            ObtainedData = obtainedData;
            Category = category;
            Description = description;
        }

        public TestType TestType { get; set; } = TestType.Conversation;

        public List<Interaction> ExpectedConversation { get; set; }

        public List<Interaction> ObtainedAnswers { get; set; }

        public object ExpectedData { get; set; }

        public object ObtainedData { get; set; }

        public string Category { get; set; }

        public string Description { get; set; }
    }

    /// <summary>The outcome of one run of a test.</summary>
    public class TestInformationResult
    {
        public TestInformationResult()
        {
        }

        public TestInformationResult(bool success, string message, TestConversationType conversationType, ConversationTestInformation testInformation)
        {
            Success = success;
            Message = message;
            ConversationType = conversationType;
            TestInformation = testInformation;
        }

        public bool Success { get; set; }

        public string Message { get; set; }

        public TestConversationType ConversationType { get; set; }

        public ConversationTestInformation TestInformation { get; set; }

        public TimeSpan ExecutionTime { get; set; }
    }
}
