/*
 * Stores a graph of concepts, instances, roles, attribute values, labels and annotations in
 * Cassandra and reads it back. Most facts are written to two or three tables. Each Remove method
 * deletes from the same tables with the same key values, so the copies stay in step. Nothing is
 * sent at once: Begin creates the batches, the Add and Remove methods only append statements to
 * them, and Commit executes them, so an Add or Remove called before Begin finds a null batch.
 * Reads go through the Table properties, DescribeInstances and ExeRule, which query the session
 * directly and see only what has already been committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.Graph;
using Cassandra;
using Lordario.CNL.DL;
using Cassandra.Data.Linq;
using System.Linq.Expressions;
using Lordario.ARS;
using CassandraUtils;

namespace Lordario.Graph.Cassandra
{
    /// <summary>
    /// One instance holds one pending transaction at a time in its batch fields, over one session
    /// and one keyspace.
    /// </summary>
    public class CassandraLinkedDataProvider : LinkedDataProvider, LinkedDataReader, LinkedDataWriter, IDisposable
    {
        private Session session = null;
        /// <summary>
        /// Qualifies every table this class touches. In the hand-written counter CQL it is wrapped
        /// in double quotes, with any double quote inside it doubled.
        /// </summary>
        private string keyspace = null;
        /// <summary>
        /// Index 0, reached through First(), collects every delete. Index 1, reached through
        /// Last(), collects every insert. Commit runs them in index order.
        /// </summary>
        BigBatch[] batch = new BigBatch[2];
        /// <summary>
        /// Counter updates get their own batches because Cassandra does not allow counter updates
        /// and ordinary writes in one batch. Index 0 holds decrements and index 1 holds increments,
        /// matching the two regular batches.
        /// </summary>
        BigCounterBatchStatement[] cntBatch = new BigCounterBatchStatement[2];

        /// <summary>
        /// The provider takes over the session, since Dispose closes it. A keyspace of null is
        /// passed to GetTable as given, while the counter statements leave the table name
        /// unqualified in that case.
        /// </summary>
        public CassandraLinkedDataProvider(Session session, string keyspace)
        {
            this.session = session;
            this.keyspace = keyspace;
        }

        public void Begin()
        {
            // Fresh batches replace any left from an earlier transaction, so statements that were
            // never committed are dropped here.
            for (int i = 0; i < batch.Length; i++)
            {
                batch[i] = session.CreateBigBatch();
                cntBatch[i] = new BigCounterBatchStatement(session);
            }
        }

        public void Commit()
        {
            // Each index runs its regular batch first and then its counter batch. Index 0 (deletes
            // and decrements) therefore goes out before index 1 (inserts and increments), so a
            // fact removed and re-added in one transaction has its insert sent after its delete.
            for (int i = 0; i < batch.Length; i++)
            {
                // An empty batch is skipped rather than sent.
                if (!batch[i].IsEmpty)
                {
                    // Quorum makes a majority of replicas acknowledge each batch before Execute
                    // returns.
                    batch[i].SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
                }
                if (!cntBatch[i].IsEmpty)
                {
                    cntBatch[i].SetConsistencyLevel(ConsistencyLevel.Quorum);
                    cntBatch[i].Execute();
                }
            }
        }

        /// <summary>
        /// Statements only reach the database in Commit, so before then nothing has been written
        /// that needs undoing.
        /// </summary>
        public void Rollback()
        {
        }

        public void AddAnnotationProperty(string dlAnnotSubject, string kind, string dlAnnotName, string value, string language)
        {
            string val;
            // A value wrapped in single quotes is stored without them. For 'abc' (length 5),
            // Substring(1) gives abc' and Substring(0, 3) gives abc. A value with no quotes, or a
            // quote on one side only, is kept as it is.
            if (value.StartsWith("'") && value.EndsWith("'"))
            {
                val = value.Substring(1).Substring(0, value.Length - 2); ;
            }
            else
            {
                val = value;
            }

            // The same five fields go to three tables. RemoveAnnotationProperty deletes the
            // matching row from all three, using the same five values.
            batch.Last().Append( session.GetTable<annotation_by_subject>(keyspace: keyspace).Insert(new annotation_by_subject { subject = dlAnnotSubject, subject_type = kind, annotation_name = dlAnnotName, annotation = val, language = language }) );
            batch.Last().Append( session.GetTable<subject_by_annotation_value>(keyspace: keyspace).Insert(new subject_by_annotation_value { subject = dlAnnotSubject, subject_type = kind, annotation_name = dlAnnotName, annotation = val, language = language }) );
            batch.Last().Append(session.GetTable<subject_by_annotation_name>(keyspace: keyspace).Insert(new subject_by_annotation_name { subject = dlAnnotSubject, subject_type = kind, annotation_name = dlAnnotName, annotation = val, language = language }));
        }

        public void AddInstanceOf(string conceptName, string instanceName)
        {
            // Both tables get the same concept and instance pair, and RemoveInstanceOf deletes
            // from both.
            batch.Last().Append(session.GetTable<graph_instancesof>(keyspace: keyspace).Insert(new graph_instancesof { concept = conceptName, instance = instanceName }));
            batch.Last().Append(session.GetTable<graph_typesof>(keyspace: keyspace).Insert(new graph_typesof { concept = conceptName, instance = instanceName }));
            // Adds one to the per-concept instance counter in the increment batch. A keyspace a"b
            // is written as "a""b". to form a valid quoted CQL identifier. With a null keyspace
            // the table name stays bare and resolves against the session's current keyspace.
            cntBatch.Last().Add(new SimpleStatement("UPDATE " + (keyspace == null ? "" : "\"" + keyspace.Replace("\"", "\"\"") + "\".") + "graph_instancesof_stats SET instance_count=instance_count+1 WHERE concept=?").Bind(conceptName));
        }

        public void AddSubsumption(string conceptCName, string conceptDName)
        {
            // Subsumption C under D is stored in two tables with identical sub and super values.
            batch.Last().Append(session.GetTable<graph_subconcepts>(keyspace: keyspace).Insert(new graph_subconcepts { sub = conceptCName, super = conceptDName }));
            batch.Last().Append(session.GetTable<graph_superconcepts>(keyspace: keyspace).Insert(new graph_superconcepts { sub = conceptCName, super = conceptDName }));
        }

        public void AddRelatedInstances(string instanceAName, string roleName, string instanceBName)
        {
            // A role assertion is stored three times with the same source, role and destination.
            // RemoveRelatedInstances deletes all three copies.
            batch.Last().Append(session.GetTable<graph_related>(keyspace: keyspace).Insert(new graph_related { source = instanceAName, role = roleName, destination = instanceBName }));
            batch.Last().Append(session.GetTable<graph_invrelated>(keyspace: keyspace).Insert(new graph_invrelated { source = instanceAName, role = roleName, destination = instanceBName }));

            batch.Last().Append(session.GetTable<graph_forrole>(keyspace: keyspace).Insert(new graph_forrole { source = instanceAName, role = roleName, destination = instanceBName }));
        }

        public void RemoveInstanceOf(string conceptName, string instanceName)
        {
            // Deletes go to the first batch, which Commit runs before the inserts. The delete
            // needs both the concept and the instance to match.
            batch.First().Append(session.GetTable<graph_instancesof>(keyspace: keyspace).Where(x => x.concept == conceptName && x.instance == instanceName).Delete());
            batch.First().Append(session.GetTable<graph_typesof>(keyspace: keyspace).Where(x => x.concept == conceptName && x.instance == instanceName).Delete());
            // Subtracts one from the counter that AddInstanceOf increments. It goes to the counter
            // batch at index 0, so it runs alongside the deletes.
            cntBatch.First().Add(new SimpleStatement("UPDATE " + (keyspace == null ? "" : "\"" + keyspace.Replace("\"", "\"\"") + "\".") + "graph_instancesof_stats SET instance_count=instance_count-1 WHERE concept=?").Bind(conceptName));
        }

        public void RemoveSubsumption(string conceptCName, string conceptDName)
        {
            batch.First().Append(session.GetTable<graph_subconcepts>(keyspace: keyspace).Where(x => x.sub == conceptCName && x.super == conceptDName).Delete());
            batch.First().Append(session.GetTable<graph_superconcepts>(keyspace: keyspace).Where(x => x.sub == conceptCName && x.super == conceptDName).Delete());
        }

        public void RemoveRelatedInstances(string instanceAName, string roleName, string instanceBName)
        {
            // Only a row that matches source, destination and role together is deleted. Other
            // roles between the same two instances are left untouched.
            batch.First().Append(session.GetTable<graph_related>(keyspace: keyspace).Where(x => x.source == instanceAName && x.destination == instanceBName && x.role == roleName).Delete());
            batch.First().Append(session.GetTable<graph_invrelated>(keyspace: keyspace).Where(x => x.source == instanceAName && x.destination == instanceBName && x.role == roleName).Delete());

            batch.First().Append(session.GetTable<graph_forrole>(keyspace: keyspace).Where(x => x.source == instanceAName && x.destination == instanceBName && x.role == roleName).Delete());
        }

        /// <summary>
        /// Packs the datatype and the value into one stored string by plain concatenation. A
        /// datatype d and value 42 give d42.
        /// </summary>
        public static string CombineDV(string datatype, string value)
        {
            return datatype + value;
        }

        /// <summary>
        /// Reverses CombineDV only when the datatype is exactly one character. d42 splits back to d
        /// and 42, but CombineDV("ab", "1") gives ab1, which splits to a and b1. An empty string
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static string[] SplitDV(string typedvalue)
        {
            return new string[] { typedvalue.Substring(0,1), typedvalue.Substring(1) };
        }

        public void AddAttributeValue(string instanceName, string attributeName, string datatype, string value)
        {
            // Both tables store the combined datatype-and-value string, not the raw value.
            batch.Last().Append(session.GetTable<graph_values>(keyspace: keyspace).Insert(new graph_values { source = instanceName, datarole = attributeName, typedvalue = CombineDV(datatype, value) }));
            batch.Last().Append(session.GetTable<graph_invvalues>(keyspace: keyspace).Insert(new graph_invvalues { source = instanceName, datarole = attributeName, typedvalue = CombineDV(datatype, value) }));
        }

        public void RemoveAttributeValue(string instanceName, string attributeName, string datatype, string value)
        {
            // The typed value is rebuilt with CombineDV, so a delete only matches when the
            // datatype and value are the ones given at insert.
            batch.First().Append(session.GetTable<graph_values>(keyspace: keyspace).Where(x => x.source == instanceName && x.datarole == attributeName && x.typedvalue == CombineDV(datatype, value)).Delete());
            batch.First().Append(session.GetTable<graph_invvalues>(keyspace: keyspace).Where(x => x.source == instanceName && x.datarole == attributeName && x.typedvalue == CombineDV(datatype, value)).Delete());
        }

        public void RemoveAnnotationProperty(string dlAnnotSubject, string kind, string dlAnnotName, string value, string language)
        {
            // Quotes are stripped exactly as in AddAnnotationProperty, so the delete finds the
            // value in the form it was stored.
            if (value.StartsWith("'") && value.EndsWith("'"))
            {
                value = value.Substring(1).Substring(0, value.Length - 2); ;
            }

            batch.First().Append(session.GetTable<annotation_by_subject>(keyspace: keyspace).Where(x => x.subject == dlAnnotSubject && x.annotation_name == dlAnnotName && x.language == language && x.subject_type == kind && x.annotation == value).Delete());
            batch.First().Append(session.GetTable<subject_by_annotation_value>(keyspace: keyspace).Where(x => x.annotation == value && x.annotation_name == dlAnnotName && x.language == language && x.subject_type == kind && x.subject == dlAnnotSubject).Delete());
            batch.First().Append(session.GetTable<subject_by_annotation_name>(keyspace: keyspace).Where(x => x.annotation == value && x.annotation_name == dlAnnotName && x.language == language && x.subject_type == kind && x.subject == dlAnnotSubject).Delete());
        }

        /// <summary>
        /// Each property builds a new Table bound to the keyspace on every access. These are the
        /// read side used for queries, while writes go only through the batches.
        /// </summary>
        public Table<graph_instancesof> InstancesOf { get { return session.GetTable<graph_instancesof>(keyspace: keyspace); } }
        public Table<graph_typesof> TypesOf { get { return session.GetTable<graph_typesof>(keyspace: keyspace); } }
        public Table<graph_subconcepts> Subconcepts { get { return session.GetTable<graph_subconcepts>(keyspace: keyspace); } }
        public Table<graph_superconcepts> Superconcepts { get { return session.GetTable<graph_superconcepts>(keyspace: keyspace); } }

        public Table<graph_subroles> Subroles { get { return session.GetTable<graph_subroles>(keyspace: keyspace); } }
        public Table<graph_superroles> Superroles { get { return session.GetTable<graph_superroles>(keyspace: keyspace); } }
        public Table<graph_subdataroles> Subdataroles { get { return session.GetTable<graph_subdataroles>(keyspace: keyspace); } }
        public Table<graph_superdataroles> Superdataroles { get { return session.GetTable<graph_superdataroles>(keyspace: keyspace); } }

        public Table<graph_related> Related { get { return session.GetTable<graph_related>(keyspace: keyspace); } }
        public Table<graph_sameAs> SameAs { get { return session.GetTable<graph_sameAs>(keyspace: keyspace); } }
        public Table<graph_invrelated> InvRelated { get { return session.GetTable<graph_invrelated>(keyspace: keyspace); } }
        public Table<graph_forrole> ForRole { get { return session.GetTable<graph_forrole>(keyspace: keyspace); } }

        public Table<graph_values> Values { get { return session.GetTable<graph_values>(keyspace: keyspace); } }
        public Table<graph_invvalues> InvValues { get { return session.GetTable<graph_invvalues>(keyspace: keyspace); } }

        public Table<graph_labels> Labels { get { return session.GetTable<graph_labels>(keyspace: keyspace); } }
        public Table<graph_invlabels> InvLabels { get { return session.GetTable<graph_invlabels>(keyspace: keyspace); } }

        public Table<graph_domains> Domains { get { return session.GetTable<graph_domains>(keyspace: keyspace); } }
        public Table<graph_invdomains> InvDomains { get { return session.GetTable<graph_invdomains>(keyspace: keyspace); } }
        public Table<graph_ranges> Ranges { get { return session.GetTable<graph_ranges>(keyspace: keyspace); } }
        public Table<graph_invranges> InvRanges { get { return session.GetTable<graph_invranges>(keyspace: keyspace); } }

        public Table<graph_datadomains> DataDomains { get { return session.GetTable<graph_datadomains>(keyspace: keyspace); } }
        public Table<graph_invdatadomains> InvDataDomains { get { return session.GetTable<graph_invdatadomains>(keyspace: keyspace); } }

        public void AddLabel(string dlName, EntityKind kind, string form, string realName)
        {
            // The label text comes from the entity kind, converted by ARSKindToKind, together with
            // the form. onechar holds the first character of realName, so an empty realName makes
            // Substring throw.
            batch.Last().Append(session.GetTable<graph_labels>(keyspace: keyspace).Insert(new graph_labels { onechar = realName.Substring(0, 1), label= LinkedDataTools.FormKind2Label(LinkedDataTools.ARSKindToKind(kind), form), dlname = dlName, realname = realName }));
            batch.Last().Append(session.GetTable<graph_invlabels>(keyspace: keyspace).Insert(new graph_invlabels { dlname = dlName, label = LinkedDataTools.FormKind2Label(LinkedDataTools.ARSKindToKind(kind), form), realname = realName }));

            // A second copy of the same label row is written with an empty onechar. RemoveLabel
            // deletes it with the matching condition.
            batch.Last().Append(session.GetTable<graph_labels>(keyspace: keyspace).Insert(new graph_labels { onechar = "", label = LinkedDataTools.FormKind2Label(LinkedDataTools.ARSKindToKind(kind), form), dlname = dlName, realname = realName }));
        }

        public void RemoveLabel(string dlName, EntityKind kind, string form, string realName)
        {
            // The labels delete matches on onechar, realname and the computed label, not on
            // dlName. The invlabels delete matches on label and dlName.
            batch.First().Append(session.GetTable<graph_labels>(keyspace: keyspace).Where(x => x.onechar == realName.Substring(0, 1) && x.realname == realName && x.label== LinkedDataTools.FormKind2Label(LinkedDataTools.ARSKindToKind(kind), form)).Delete());
            batch.First().Append(session.GetTable<graph_invlabels>(keyspace: keyspace).Where(x => x.label == LinkedDataTools.FormKind2Label(LinkedDataTools.ARSKindToKind(kind), form) && x.dlname == dlName).Delete());

            batch.First().Append(session.GetTable<graph_labels>(keyspace: keyspace).Where(x => x.onechar =="" && x.realname == realName && x.label == LinkedDataTools.FormKind2Label(LinkedDataTools.ARSKindToKind(kind), form)).Delete());
        }

        public void AddRoleInclusion(string roleCName, string roleDName)
        {
            batch.Last().Append(session.GetTable<graph_subroles>(keyspace: keyspace).Insert(new graph_subroles { sub = roleCName, super = roleDName }));
            batch.Last().Append(session.GetTable<graph_superroles>(keyspace: keyspace).Insert(new graph_superroles { sub = roleCName, super = roleDName }));
        }

        public void AddDataRoleInclusion(string roleCName, string roleDName)
        {
            batch.Last().Append(session.GetTable<graph_subdataroles>(keyspace: keyspace).Insert(new graph_subdataroles { sub = roleCName, super = roleDName }));
            batch.Last().Append(session.GetTable<graph_superdataroles>(keyspace: keyspace).Insert(new graph_superdataroles { sub = roleCName, super = roleDName }));
        }

        public void RemoveRoleInclusion(string roleCName, string roleDName)
        {
            batch.First().Append(session.GetTable<graph_subroles>(keyspace: keyspace).Where(x => x.sub == roleCName && x.super == roleDName).Delete());
            batch.First().Append(session.GetTable<graph_superroles>(keyspace: keyspace).Where(x => x.sub == roleCName && x.super == roleDName).Delete());
        }

        public void RemoveDataRoleInclusion(string roleCName, string roleDName)
        {
            batch.First().Append(session.GetTable<graph_subdataroles>(keyspace: keyspace).Where(x => x.sub == roleCName && x.super == roleDName).Delete());
            batch.First().Append(session.GetTable<graph_superdataroles>(keyspace: keyspace).Where(x => x.sub == roleCName && x.super == roleDName).Delete());
        }

        /// <summary>
        /// An iterator, so no query runs until the result is enumerated. It yields one Row per
        /// stored fact, not one per instance: an instance with three role assertions comes out as
        /// three Rows, each holding one entry. Object properties come first, then data properties.
        /// </summary>
        public IEnumerable<Row> DescribeInstances(List<string> instances, InstancePropertyKind propKind = InstancePropertyKind.Both, string[] propertyNames = null)
        {
            // propKind is tested as bit flags, so each of the two queries runs only when its own
            // flag bit is set.
            if ((propKind & InstancePropertyKind.ObjectProperties) == (InstancePropertyKind.ObjectProperties))
            {
                foreach (var row in session.GetTable<graph_related>(keyspace: keyspace).Where(v => instances.Contains(v.source)).Execute())
                {
                    var r = new Row(row.source);
                    r.RelatedInstances.Add(row.role, row.destination);
                    yield return r;
                }
            }
            if ((propKind & InstancePropertyKind.DataProperties) == (InstancePropertyKind.DataProperties))
            {
                foreach (var row in session.GetTable<graph_values>(keyspace: keyspace).Where(v => instances.Contains(v.source)).Execute())
                {
                    var r = new Row(row.source);
                    // Stored values are split back into datatype and text and then turned into a
                    // .NET object through Value.MakeFrom and ToObject.
                    string[] vs = CassandraLinkedDataProvider.SplitDV(row.typedvalue);
                    r.AttributeValues.Add(row.datarole, Lordario.CNL.DL.Value.ToObject(Lordario.CNL.DL.Value.MakeFrom(vs.First(), vs.Last())));
                    yield return r;
                }
            }
        }

        /// <summary>
        /// Because this is an iterator, Generate runs only when enumeration starts, and the rows
        /// are passed through one by one as GetRows produces them.
        /// </summary>
        public IEnumerable<object[]> ExeRule(Paragraph exeast, HashSet<string> interestingInstances)
        {
            ExeQueryBuilder exeRuleBuilder = new ExeQueryBuilder();
            exeRuleBuilder.Generate(this, exeast, interestingInstances);
            foreach (var item in exeRuleBuilder.GetRows())
            {
                yield return item;
            }
        }

        public void AddSameAs(string instanceAName, string instanceBName)
        {
            // sameAs is stored in both directions, so a lookup by either instance as source finds
            // the pair.
            batch.Last().Append(session.GetTable<graph_sameAs>(keyspace: keyspace).Insert(new graph_sameAs { source = instanceAName, destination = instanceBName }));
            batch.Last().Append(session.GetTable<graph_sameAs>(keyspace: keyspace).Insert(new graph_sameAs { source = instanceBName, destination = instanceAName }));
        }

        public void RemoveSameAs(string instanceAName, string instanceBName)
        {
            // Both directions are deleted, mirroring AddSameAs.
            batch.First().Append(session.GetTable<graph_sameAs>(keyspace: keyspace).Where(x => x.source == instanceAName && x.destination == instanceBName).Delete());
            batch.First().Append(session.GetTable<graph_sameAs>(keyspace: keyspace).Where(x => x.source == instanceBName && x.destination == instanceAName).Delete());
        }

        public void AddRoleDomain(string roleName, string conceptName)
        {
            // The role and domain pair goes to two tables, which RemoveRoleDomain clears together.
            batch.Last().Append(session.GetTable<graph_domains>(keyspace: keyspace).Insert(new graph_domains { domain = conceptName, role = roleName }));
            batch.Last().Append(session.GetTable<graph_invdomains>(keyspace: keyspace).Insert(new graph_invdomains { domain = conceptName, role = roleName }));
        }

        public void AddRoleRange(string roleName, string conceptName)
        {
            // Same two-table layout as AddRoleDomain, keyed on range instead of domain.
            batch.Last().Append(session.GetTable<graph_ranges>(keyspace: keyspace).Insert(new graph_ranges { range = conceptName, role = roleName }));
            batch.Last().Append(session.GetTable<graph_invranges>(keyspace: keyspace).Insert(new graph_invranges { range = conceptName, role = roleName }));
        }

        public void AddDataRoleDomain(string roleName, string conceptName)
        {
            // Same two-table layout, using the datarole column.
            batch.Last().Append(session.GetTable<graph_datadomains>(keyspace: keyspace).Insert(new graph_datadomains { domain = conceptName, datarole = roleName }));
            batch.Last().Append(session.GetTable<graph_invdatadomains>(keyspace: keyspace).Insert(new graph_invdatadomains { domain = conceptName, datarole = roleName }));
        }

        public void RemoveRoleDomain(string roleName, string conceptName)
        {
            // The delete needs both the role and the domain to match.
            batch.First().Append(session.GetTable<graph_domains>(keyspace: keyspace).Where(x => x.role == roleName && x.domain == conceptName).Delete());
            batch.First().Append(session.GetTable<graph_invdomains>(keyspace: keyspace).Where(x => x.role == roleName && x.domain == conceptName).Delete());
        }
        public void RemoveRoleRange(string roleName, string conceptName)
        {
            // The delete needs both the role and the range to match.
            batch.First().Append(session.GetTable<graph_ranges>(keyspace: keyspace).Where(x => x.role == roleName && x.range == conceptName).Delete());
            batch.First().Append(session.GetTable<graph_invranges>(keyspace: keyspace).Where(x => x.role == roleName && x.range == conceptName).Delete());
        }

        public void RemoveDataRoleDomain(string roleName, string conceptName)
        {
            // The delete needs both the datarole and the domain to match.
            batch.First().Append(session.GetTable<graph_datadomains>(keyspace: keyspace).Where(x => x.datarole == roleName && x.domain == conceptName).Delete());
            batch.First().Append(session.GetTable<graph_invdatadomains>(keyspace: keyspace).Where(x => x.datarole == roleName && x.domain == conceptName).Delete());
        }

        public void AddDifferentFrom(string instanceAName, string instanceBName)
        {
            // Stored in both directions like sameAs.
            batch.Last().Append(session.GetTable<graph_differentFrom>(keyspace: keyspace).Insert(new graph_differentFrom { source = instanceAName, destination = instanceBName }));
            batch.Last().Append(session.GetTable<graph_differentFrom>(keyspace: keyspace).Insert(new graph_differentFrom { source = instanceBName, destination = instanceAName }));
        }

        public void RemoveDifferentFrom(string instanceAName, string instanceBName)
        {
            // Deletes both directions written by AddDifferentFrom.
            batch.First().Append(session.GetTable<graph_differentFrom>(keyspace: keyspace).Where(x => x.source == instanceAName && x.destination == instanceBName).Delete());
            batch.First().Append(session.GetTable<graph_differentFrom>(keyspace: keyspace).Where(x => x.source == instanceBName && x.destination == instanceAName).Delete());
        }

        /// <summary>
        /// Equivalence is kept as subsumption both ways, so the sub/super tables answer for it.
        /// </summary>
        public void AddEquivalentConcepts(string conceptCName, string conceptDName)
        {
            AddSubsumption(conceptCName, conceptDName);
            AddSubsumption(conceptDName, conceptCName);
        }

        public void AddEquivalentRoles(string roleCName, string roleDName)
        {
            // Equivalence is stored as inclusion in both directions in the sub and super role
            // tables.
            AddRoleInclusion(roleCName, roleDName);
            AddRoleInclusion(roleDName, roleCName);
        }

        public void RemoveEquivalentRoles(string roleCName, string roleDName)
        {
            // Both inclusion rows are deleted. An inclusion that was also added on its own through
            // AddRoleInclusion disappears with them, since the rows are identical.
            RemoveRoleInclusion(roleCName, roleDName);
            RemoveRoleInclusion(roleDName, roleCName);
        }

        public void AddEquivalentDataRoles(string roleCName, string roleDName)
        {
            // Stored as data-role inclusion both ways, like AddEquivalentRoles.
            AddDataRoleInclusion(roleCName, roleDName);
            AddDataRoleInclusion(roleDName, roleCName);
        }

        public void RemoveEquivalentDataRoles(string roleCName, string roleDName)
        {
            // Deletes both data-role inclusion rows, including one added separately with the same
            // names.
            RemoveDataRoleInclusion(roleCName, roleDName);
            RemoveDataRoleInclusion(roleDName, roleCName);
        }

        /// <summary>
        /// Disjointness is symmetric, so each pair is stored under both of its members.
        /// </summary>
        public void AddDisjointConcepts(string conceptCName, string conceptDName)
        {
            batch.Last().Append(session.GetTable<graph_disjointconcepts>(keyspace: keyspace).Insert(new graph_disjointconcepts { concept = conceptCName, disjoint = conceptDName }));
            batch.Last().Append(session.GetTable<graph_disjointconcepts>(keyspace: keyspace).Insert(new graph_disjointconcepts { concept = conceptDName, disjoint = conceptCName }));
        }

        public void RemoveDisjointConcepts(string conceptCName, string conceptDName)
        {
            // Deletes both directions written by AddDisjointConcepts.
            batch.First().Append(session.GetTable<graph_disjointconcepts>(keyspace: keyspace).Where(x => x.concept == conceptCName && x.disjoint == conceptDName).Delete());
            batch.First().Append(session.GetTable<graph_disjointconcepts>(keyspace: keyspace).Where(x => x.concept == conceptDName && x.disjoint == conceptCName).Delete());
        }

        public void AddDisjointRoles(string roleCName, string roleDName)
        {
            // Disjointness of roles is stored under both roles, as with concepts.
            batch.Last().Append(session.GetTable<graph_disjointroles>(keyspace: keyspace).Insert(new graph_disjointroles { role = roleCName, disjoint = roleDName }));
            batch.Last().Append(session.GetTable<graph_disjointroles>(keyspace: keyspace).Insert(new graph_disjointroles { role = roleDName, disjoint = roleCName }));
        }

        public void AddDisjointDataRoles(string roleCName, string roleDName)
        {
            // Disjointness of data roles is stored under both data roles.
            batch.Last().Append(session.GetTable<graph_disjointdataroles>(keyspace: keyspace).Insert(new graph_disjointdataroles { datarole = roleCName, disjoint = roleDName }));
            batch.Last().Append(session.GetTable<graph_disjointdataroles>(keyspace: keyspace).Insert(new graph_disjointdataroles { datarole = roleDName, disjoint = roleCName }));
        }


        public void Dispose()
        {
            // The check lets Dispose be called more than once without disposing the session again.
            // The session is closed here even though it was passed in from outside.
            if(!session.IsDisposed)
            {
                session.Dispose();
            }
        }
    }
}
