/*
 * Enumerates two question kinds; Formants is zero and the default value.
 */
namespace knowledgeMANAGER.Services.Core.DataModel
{
    public enum QuestionType
    {
        Formants,
        FactSheet
    }
}
