/*
 * Exposes attribute and statement operations on terms by handing every call to an
 * AttributesManager supplied through the constructor. Each method passes its arguments straight
 * through and returns the manager's result unchanged, out parameters included. Adding or removing
 * an attribute per term works by session id, while the other operations take a CAKEEngine. The two
 * "Available" queries return a bool and split the items into four out lists: answered, not
 * answered, edited and removed.
 */
using Cake.Engine;
using knowledgeMANAGER.Services.Core.DataModel;
using knowledgeMANAGER.Services.Core.Managers;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Services
{
    public class AttributesService : IAttributesService
    {
        /// <summary>
        /// This is the only state the service holds. It is set once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly AttributesManager _attributesManager;

        public AttributesService(AttributesManager attributesManager)
        {
            _attributesManager = attributesManager;
        }

        public MetaAsAttribute AddAtributeForTerm(string sessionId, Term term, MetaAsAttribute attribute)
        {
            return _attributesManager.AddAtributeForTerm(sessionId, term, attribute);
        }

        public List<MetaAsAttribute> GetAttributes(CAKEEngine engine, Term term)
        {
            return _attributesManager.GetAtributesForTerm(engine, term);
        }

        /// <summary>
        /// All four out lists and the bool come straight from the manager. This method puts no rule
        /// of its own on them.
        /// </summary>
        public bool GetAttributesAvailable(CAKEEngine engine, Term term, out List<MetaAsAttribute> answered, out List<MetaAsAttribute> notAnswered, out List<MetaAsAttribute> edited, out List<MetaAsAttribute> removed)
        {
            return _attributesManager.GetAtributesForTermAvailable(engine, term, out answered, out notAnswered, out edited, out removed);
        }

        public MetaAsAttribute RemoveAtributeForTerm(string sessionId, Term term, string attributeId)
        {
            return _attributesManager.RemoveAtributeForTerm(sessionId, term, attributeId);
        }

        public MetaAsAttribute AddAttribute(MetaAsAttribute attr, Term term, CAKEEngine engine)
        {
            return _attributesManager.AddAttribute(attr, term, engine);
        }

        /// <summary>
        /// Statements can be looked up by numeric term id or by a Term object. Each overload calls
        /// the matching overload on the manager.
        /// </summary>
        public List<MetaAsQuestion> GetStatements(CAKEEngine engine, int termId)
        {
            return _attributesManager.GetStatements(engine, termId);
        }
        public List<MetaAsQuestion> GetStatements(CAKEEngine engine, Term term)
        {
            return _attributesManager.GetStatements(engine, term);
        }

        /// <summary>
        /// This has the same four-list split as GetAttributesAvailable, but for statements, and
        /// selects the term by id.
        /// </summary>
        public bool GetStatementsAvailable(CAKEEngine engine, int termId,out List<MetaAsQuestion> answered, out List<MetaAsQuestion> notAnswered, out List<MetaAsQuestion> edited, out List<MetaAsQuestion> removed)
        {
            return _attributesManager.GetStatementsAvailable(engine, termId, out answered, out notAnswered, out edited, out removed);
        }
        public bool GetStatementsAvailable(CAKEEngine engine, Term term, out List<MetaAsQuestion> answered, out List<MetaAsQuestion> notAnswered, out List<MetaAsQuestion> edited, out List<MetaAsQuestion> removed)
        {
            return _attributesManager.GetStatementsAvailable(engine, term, out answered, out notAnswered, out edited, out removed);
        }

        public MetaAsQuestion AddStatement(MetaAsQuestion statement, Term term, CAKEEngine engine)
        {
            return _attributesManager.AddStatement(statement,term,engine);
        }
    }
}
