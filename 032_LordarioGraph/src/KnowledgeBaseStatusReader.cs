using System.Collections.Generic;

namespace Lordario.Graph
{
    /// <summary>
    /// Provides methods for reading attached knowledge base status
    /// </summary>
    public interface KnowledgeBaseStatusReader
    {
        /// <summary>
        /// Gets enumerable instances list for which an error was reported.
        /// </summary>
        /// <remarks>
        /// Selection is made to return [startAt; startAt + count].
        /// </remarks>
        /// <param name="startAt">First instance name to return.</param>
        /// <param name="limit">Count of instances to return.</param>
        IEnumerable<string> Errors(string startAt, int limit);

        /// <summary>
        /// Gets enumerable instances list for which a warning was reported.
        /// </summary>
        /// <remarks>
        /// Selection is made to return [startAt; startAt + count].
        /// </remarks>
        /// <param name="startAt">First instance name to return.</param>
        /// <param name="limit">Count of instances to return.</param>
        IEnumerable<string> Warnings(string startAt, int limit);

        /// <summary>
        /// Gets instances for which an error was reported by reasoner for specified expression.
        /// </summary>
        /// <param name="expression">Reasoner returned expression for which sets are reported.</param>
        /// <param name="startAt">First instance name to return.</param>
        /// <param name="limit">Count of instances to return.</param>
        IEnumerable<string> InstancesWithError(string expression, string startAt, int limit);

        /// <summary>
        /// Gets instances for which a warning was reported by reasoner for specified expression.
        /// </summary>
        /// <param name="expression">Reasoner returned expression for which sets are reported.</param>
        /// <param name="startAt">First instance name to return.</param>
        /// <param name="limit">Count of instances to return.</param>
        IEnumerable<string> InstancesWithWarning(string expression, string startAt, int limit);

        /// <summary>
        /// Gets existing errors for specified instance.
        /// </summary>
        /// <remarks>
        /// Selects errors by their text to return [startAt; startAt + count].
        /// </remarks>
        /// <param name="instanceName">Instance name to which errors are associated.</param>
        /// <param name="startAt">First error to return.</param>
        /// <param name="limit">Count of errors to return.</param>
        IEnumerable<string> ErrorsForInstance(string instanceName, string startAt, int limit);

        /// <summary>
        /// Gets existing warnings for specified instance.
        /// </summary>
        /// <remarks>
        /// Selects warnings by their text to return [startAt; startAt + count].
        /// </remarks>
        /// <param name="instanceName">Instance name to which warnings are associated.</param>
        /// <param name="startAt">First warning to return.</param>
        /// <param name="limit">Count of warnings to return.</param>
        IEnumerable<string> WarningsForInstance(string instanceName, string startAt, int limit);
    }
}
