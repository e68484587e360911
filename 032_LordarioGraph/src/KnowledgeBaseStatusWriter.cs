using System.Collections.Generic;

namespace Lordario.Graph
{
    /// <summary>
    /// Provides methods for writing attached knowledge base status
    /// </summary>
    public interface KnowledgeBaseStatusWriter
    {
        /// <summary>
        /// Begins update status session.
        /// </summary>
        void Begin();

        /// <summary>
        /// Updates error status for instances.
        /// </summary>
        /// <param name="expression">Reasoner returned expression.</param>
        /// <param name="okInstances">Set of instances that should be cleared off status for this expression.</param>
        /// <param name="errInstances">Set of instances that should be marked with 'error' for this expression.</param>
        void UpdateErrorStatus(string expression, IEnumerable<string> okInstances, IEnumerable<string> errInstances);

        /// <summary>
        /// Updates warning status for instances.
        /// </summary>
        /// <param name="expression">Reasoner returned expression.</param>
        /// <param name="okInstances">Set of instances that should be cleared off status for this expression.</param>
        /// <param name="errInstances">Set of instances that should be marked with 'warning' for this expression.</param>
        void UpdateWarningStatus(string expression, IEnumerable<string> okInstances, IEnumerable<string> errInstances);

        /// <summary>
        /// Applies changes made with UpdateErrorStatus and UpdateWarningStatus
        /// </summary>
        void Apply();
    }
}
