using System.Collections.Generic;

using Cake.Engine;

using knowledgeMANAGER.Services.Core.DataModel;

namespace knowledgeMANAGER.Services.Services
{
    /// <summary>
    /// Interface for the attributes service
    /// </summary>
    public interface IAttributesService
    {
        /// <summary>
        /// Get the question (attribute) statemetns for a specific term
        /// </summary>
        /// <param name="engine">cakeEngine</param>
        /// <param name="termId">Term id</param>
        /// <returns>List of questions (attributes) as statements</returns>
        List<MetaAsQuestion> GetStatements(CAKEEngine engine, int termId);

        /// <summary>
        /// Get the question (attribute) statemetns for a specific term
        /// </summary>
        /// <param name="engine">cakeEngine</param>
        /// <param name="term">Term</param>
        /// <returns>List of questions (attributes) as statements</returns>
        List<MetaAsQuestion> GetStatements(CAKEEngine engine, Term term);

        MetaAsQuestion AddStatement(MetaAsQuestion statement, Term term, CAKEEngine engine);

        MetaAsAttribute AddAttribute(MetaAsAttribute attribute, Term term, CAKEEngine engine);

        /// <summary>
        /// Sorts a term's statements into answered, not answered, edited and removed lists. C#
        /// requires every implementation to assign all four out lists before returning, even when
        /// it returns false.
        /// </summary>
        bool GetStatementsAvailable(CAKEEngine engine, Term term, out List<MetaAsQuestion> answered, out List<MetaAsQuestion> notAnswered, out List<MetaAsQuestion> edited, out List<MetaAsQuestion> removed);

        /// <summary>
        /// Does the same as the Term overload, but takes only the term id.
        /// </summary>
        bool GetStatementsAvailable(CAKEEngine engine, int termId, out List<MetaAsQuestion> answered, out List<MetaAsQuestion> notAnswered, out List<MetaAsQuestion> edited, out List<MetaAsQuestion> removed);

        List<MetaAsAttribute> GetAttributes(CAKEEngine engine, Term term);

        /// <summary>
        /// Returns the attribute counterpart of GetStatementsAvailable, with the same four out
        /// lists that must always be assigned.
        /// </summary>
        bool GetAttributesAvailable(CAKEEngine engine, Term term, out List<MetaAsAttribute> answered, out List<MetaAsAttribute> notAnswered, out List<MetaAsAttribute> edited, out List<MetaAsAttribute> removed);

        #region Services for Term Attributes

        /// <summary>
        /// Takes a session id instead of an engine.
        /// </summary>
        MetaAsAttribute AddAtributeForTerm(string sessionId, Term term, MetaAsAttribute attribute);

        /// <summary>
        /// Identifies the attribute to remove by its string id, not by a MetaAsAttribute instance.
        /// </summary>
        MetaAsAttribute RemoveAtributeForTerm(string sessionId, Term term, string attributeId);

        #endregion
    }
}
