/*
 * Declares a write session on linked data. Begin opens it, Add and Remove calls change facts about
 * concepts, roles, data roles, instances, labels and annotations, and Commit or Rollback ends it.
 * Each Remove method takes the same parameters, in the same order, as the Add method of the same
 * name.
 */
using Lordario.ARS;

namespace Lordario.Graph
{
    public interface LinkedDataWriter
    {
        void Begin();

        /// <summary>
        /// The concept comes before the instance, the reverse of the order the method name reads.
        /// </summary>
        void AddInstanceOf(string conceptName, string instanceName);

        void AddSameAs(string instanceAName, string instanceBName);

        void AddDifferentFrom(string instanceAName, string instanceBName);

        void AddSubsumption(string conceptCName, string conceptDName);

        void AddEquivalentConcepts(string conceptCName, string conceptDName);

        void AddDisjointConcepts(string conceptCName, string conceptDName);

        void AddRoleInclusion(string roleCName, string roleDName);

        /// <summary>
        /// The role comes first, then the concept; AddRoleRange and AddDataRoleDomain keep the same
        /// order.
        /// </summary>
        void AddRoleDomain(string roleName, string conceptName);

        void AddRoleRange(string roleName, string conceptName);

        void AddEquivalentRoles(string roleCName, string roleDName);

        void AddDisjointRoles(string roleCName, string roleDName);

        void AddDataRoleInclusion(string roleCName, string roleDName);

        void AddDataRoleDomain(string roleName, string conceptName);

        void AddEquivalentDataRoles(string roleCName, string roleDName);

        void AddDisjointDataRoles(string roleCName, string roleDName);

        /// <summary>
        /// Arguments follow subject, role, object order: instance A is related to instance B
        /// through the role.
        /// </summary>
        void AddRelatedInstances(string instanceAName, string roleName, string instanceBName);

        /// <summary>
        /// Both the datatype and the value are passed as strings, so the value carries no type at
        /// this interface.
        /// </summary>
        void AddAttributeValue(string instanceName, string attributeName, string datatype, string value);

        /// <summary>
        /// Unlike AddAnnotationProperty, which takes the kind as a string, this takes the ARS
        /// EntityKind enum; LinkedDataTools.ARSKindToKind maps that enum to lowercase strings.
        /// </summary>
        void AddLabel(string dlName, EntityKind kind, string form, string realName);

        void AddAnnotationProperty(string dlAnnotSubject, string kind, string dlAnnotName, string value, string language);

        void RemoveInstanceOf(string conceptName, string instanceName);

        void RemoveSameAs(string instanceAName, string instanceBName);

        void RemoveDifferentFrom(string instanceAName, string instanceBName);

        void RemoveSubsumption(string conceptCName, string conceptDName);

        void RemoveDisjointConcepts(string conceptCName, string conceptDName);

        void RemoveRoleInclusion(string roleCName, string roleDName);

        void RemoveRoleDomain(string roleName, string conceptName);

        void RemoveRoleRange(string roleName, string conceptName);

        void RemoveEquivalentRoles(string roleCName, string roleDName);

        void RemoveDataRoleInclusion(string roleCName, string roleDName);

        void RemoveDataRoleDomain(string roleName, string conceptName);

        void RemoveEquivalentDataRoles(string roleCName, string roleDName);

        void RemoveRelatedInstances(string instanceAName, string roleName, string instanceBName);

        void RemoveAttributeValue(string instanceName, string attributeName, string datatype, string value);

        void RemoveAnnotationProperty(string dlAnnotSubject, string kind, string dlAnnotName, string value, string language);

        void RemoveLabel(string dlName, EntityKind kind, string form, string realName);

        void Commit();

        void Rollback();
    }
}
