/*
 * Answers ontology questions (instances of concepts, types of instances, super and sub concepts,
 * domains, ranges and attribute lookups) by reading precomputed graph_* tables in Cassandra
 * through tracingSession, with dbName choosing which database each query reads. Public methods
 * take English names, turn them into DL names with dlEnConverter.DL, run a LINQ filter on one or
 * two tables, and convert the rows back with EN. Most of them group the results in a dictionary
 * keyed by the input or by role. The direct-only options trim a result with further queries
 * against the same table, and GetInstancesFast reuses GetSubConceptsFast and calls itself.
 * isConcept decides whether a name is treated as a concept or an instance, which picks the table
 * used in GetSuperConceptsFast and GetSelfOrSuperOrType.
 */
using Cassandra;
using Cassandra.Data.Linq;
using Lordario.CNL;
using Lordario.CNL.DL;
using static Lordario.CNL.EN.endict;
using Lordario.Graph;
using Lordario.Graph.Cassandra;
using Lordario.OwlIntegration.Cassandra;
using Lordario.XmlCommand;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lordario.Client
{
    partial class CassandraGraphManager
    {
        /// <summary>
        /// Delegate from a database name to its CassandraNamespaceManager, supplied by the
        /// constructor.
        /// </summary>
        private Func<string, CassandraNamespaceManager> getGlobalNamespaceManager;

        /// <summary>
        /// Delegate from a database name to a string-to-string function, stored from the
        /// constructor with the other dependencies.
        /// </summary>
        private Func<string, Func<string, string>> getNs2PfxSource;
        /// <summary>
        /// Session through which the graph tables are read; each query opens its table with
        /// GetTable(null, dbName), so dbName picks the database that is read.
        /// </summary>
        private Session tracingSession;
        /// <summary>
        /// Translates names between English (EN) and DL form: inputs are converted to DL before
        /// filtering, and results are converted back to English.
        /// </summary>
        private DLENConverter dlEnConverter;
        private CNLTools tools;

        /// <summary>
        /// Only stores its arguments; nothing is checked or queried here.
        /// </summary>
        public CassandraGraphManager(Session tracingSession, CNLTools tools, Func<string, CassandraNamespaceManager> getGlobalNamespaceManager,
           Func<string, Func<string, string>> getNs2PfxSource, DLENConverter dlEnConverter)
        {
            this.tracingSession = tracingSession;
            this.getGlobalNamespaceManager = getGlobalNamespaceManager;
            this.getNs2PfxSource = getNs2PfxSource;
            this.tools = tools;
            this.dlEnConverter = dlEnConverter;
        }

        /// <summary>
        /// Classifies an English name as a concept when it starts with the article "a " or "an " or
        /// with a lower-case letter, e.g. "a person" or "person"; a capitalised name such as "John"
        /// counts as an instance. The string must be non-empty, since conc[0] is read when neither
        /// prefix matches.
        /// </summary>
        private bool isConcept(string conc)
        {
            return conc.StartsWith("a ") || conc.StartsWith("an ") || char.IsLower(conc[0]);
        }

        /// <summary>
        /// Finds the instances whose attribute equals value by reading the inverse value table,
        /// which is keyed by typed value and data role. tval is the value's type tag followed by
        /// its value text, and it has to match the stored typedvalue exactly; the attribute is
        /// converted as a verb. Each source is converted back to English, and the array is empty
        /// when nothing matches.
        /// </summary>
        public string[] GetInstancesByAttributeFast(string dbName, string attribute, object value)
        {

            var tv = Lordario.CNL.DL.Value.FromObject(value);
            var tval = tv.getTypeTag() + tv.getVal();
            var attr = dlEnConverter.DL(dbName, attribute, Lordario.CNL.EN.endict.WordKind.verb);

            // Both columns must match, so the same text stored with another type tag gives a
            // different tval and is not found.
            var query = tracingSession.GetTable<graph_invvalues>(null, dbName)
                .Where(v => v.typedvalue == tval && v.datarole == attr)
                .Select(v => v.source);

            var result = new List<string>();
            foreach (var r in query.Execute())
            {
               result.Add( dlEnConverter.EN(dbName,r , true, Lordario.CNL.EN.endict.WordKind.verb));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Maps roles or concepts to domains. With byRole, the inputs are roles, converted to DL as
        /// nouns and looked up in both the object-role and data-role domain tables, giving role →
        /// domain concepts. Without it, the inputs are concepts converted as verbs and looked up by
        /// domain in the inverse tables, giving role → those requested concepts that are its
        /// domain. Keys use outputKind; values are converted as verbs.
        /// </summary>
        public Dictionary<string, List<string>> GetDomain(string dbName, List<string> rolesOrConcept, bool byRole = true, Lordario.CNL.EN.endict.WordKind outputKind = Lordario.CNL.EN.endict.WordKind.verb)
        {
            var result = new Dictionary<string, List<string>>();
            var wrdKind = WordKind.verb;
            if (byRole)
            {
                wrdKind = WordKind.noun;
            }
            var rol = rolesOrConcept.Select(r => dlEnConverter.DL(dbName, r, wrdKind));
            if (byRole)
            {
                foreach (var r in tracingSession.GetTable<graph_domains>(null, dbName).Where(v => rol.Contains(v.role)).Execute())
                {
                    var key = dlEnConverter.EN(dbName, r.role, false, outputKind);
                    // Both loops write to the same dictionary, so a key produced by the object
                    // table and by the data table collects into one list.
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, new List<string>());
                    }
                    result[key].Add(dlEnConverter.EN(dbName, r.domain, true, Lordario.CNL.EN.endict.WordKind.verb));
                }
                foreach (var r in tracingSession.GetTable<graph_datadomains>(null, dbName).Where(v => rol.Contains(v.datarole)).Execute())
                {
                    var key = dlEnConverter.EN(dbName, r.datarole, false, outputKind);
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, new List<string>());
                    }
                    result[key].Add(dlEnConverter.EN(dbName, r.domain, true, Lordario.CNL.EN.endict.WordKind.verb));
                }
            }
            else
            {
                // The inverse table is filtered by domain, so each value added below is one of the
                // requested concepts, listed under the role that has it as domain.
                foreach (var r in tracingSession.GetTable<graph_invdomains>(null, dbName).Where(v => rol.Contains(v.domain)).Execute())
                {
                    var key = dlEnConverter.EN(dbName, r.role, false, outputKind);
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, new List<string>());
                    }
                    result[key].Add(dlEnConverter.EN(dbName, r.domain, true, Lordario.CNL.EN.endict.WordKind.verb));
                }
                foreach (var r in tracingSession.GetTable<graph_invdatadomains>(null, dbName).Where(v => rol.Contains(v.domain)).Execute())
                {
                    var key = dlEnConverter.EN(dbName, r.datarole, false, outputKind);
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, new List<string>());
                    }
                    result[key].Add(dlEnConverter.EN(dbName, r.domain, true, Lordario.CNL.EN.endict.WordKind.verb));
                }
            }

            return result;
        }
        /// <summary>
        /// Same pattern as GetDomain but for ranges, and only object roles are read. With byRole,
        /// the range table gives role → range concepts; otherwise the inverse range table lists,
        /// under each role, the requested concepts that are its range. No data-role table is
        /// consulted.
        /// </summary>
        public Dictionary<string, List<string>> GetRange(string dbName, List<string> rolesOrConcept, bool byRole = true, Lordario.CNL.EN.endict.WordKind outputKind = Lordario.CNL.EN.endict.WordKind.verb)
        {
            var result = new Dictionary<string, List<string>>();
            var wrdKind = WordKind.verb;
            if (byRole)
            {
                wrdKind = WordKind.noun;
            }
            var rol = rolesOrConcept.Select(r => dlEnConverter.DL(dbName, r, wrdKind));
            if (byRole)
            {
                foreach (var r in tracingSession.GetTable<graph_ranges>(null, dbName).Where(v => rol.Contains(v.role)).Execute())
                {
                    var key = dlEnConverter.EN(dbName, r.role, false, outputKind);
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, new List<string>());
                    }
                    result[key].Add(dlEnConverter.EN(dbName, r.range, true, Lordario.CNL.EN.endict.WordKind.verb));
                }
            }
            else
            {
                foreach (var r in tracingSession.GetTable<graph_invranges>(null, dbName).Where(v => rol.Contains(v.range)).Execute())
                {
                    var key = dlEnConverter.EN(dbName, r.role, false, outputKind);
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, new List<string>());
                    }
                    result[key].Add(dlEnConverter.EN(dbName, r.range, true, Lordario.CNL.EN.endict.WordKind.verb));
                }
            }
            return result;
        }

        /// <summary>
        /// Lazy iterator yielding one QueryGraphRow per stored fact about the given DL instance
        /// names, each row holding a single role → destination pair or a single attribute → value
        /// pair. Each of the Related and Attribute bits in propKind enables one table. Because of
        /// yield, no query runs until the caller enumerates, and the value table is read only after
        /// every related row has been consumed.
        /// </summary>
        private IEnumerable<QueryGraphRow> DescribeInstancesFastA(string dbName, List<string> instances, InstancePropertyKind propKind = InstancePropertyKind.Both)
        {
            if ((InstancePropertyKind.Related & propKind) == InstancePropertyKind.Related)
            {
                var query = tracingSession.GetTable<graph_related>(null, dbName)
                    .Where(v => instances.Contains(v.source));
                foreach (var r in query.Execute())
                {
                    yield return new QueryGraphRow()
                    {
                        Instance = r.source,
                        RelatedInstances = new Dictionary<string, string>() { { r.role, r.destination } },
                        AttributeValues = new Dictionary<string, object>(),
                        entKind = Lordario.ARS.EntityKind.Instance
                    };
                }
            }
            if ((InstancePropertyKind.Attribute & propKind) == InstancePropertyKind.Attribute)
            {
                var query = tracingSession.GetTable<graph_values>(null, dbName)
                    .Where(v => instances.Contains(v.source));
                foreach (var r in query.Execute())
                {
                    // typedvalue holds a type tag and the value text together; SplitDV separates
                    // the two parts, Value.MakeFrom rebuilds a typed value from them, and ToObject
                    // turns that into a plain object.
                    var typedValue = CassandraLinkedDataProvider.SplitDV(r.typedvalue);
                    yield return new QueryGraphRow()
                    {
                        Instance = r.source,
                        RelatedInstances = new Dictionary<string, string>(),
                        AttributeValues = new Dictionary<string, object>() { { r.datarole, Value.ToObject(Value.MakeFrom(typedValue[0], typedValue[1])) } },
                        entKind = Lordario.ARS.EntityKind.Instance
                    };
                }
            }
        }

        /// <summary>
        /// Builds one description per instance by merging the single-fact rows from
        /// DescribeInstancesFastA. English names are converted to DL as verbs for the query, each
        /// row is converted back with ToEnRow, and the facts are then grouped per instance.
        /// Instances with no stored facts do not appear in the result.
        /// </summary>
        public InstanceDescription[] DescribeInstancesFast(string dbName, List<string> instances)
        {
            var rows = DescribeInstancesFastA(dbName,
                instances
                .Select(i => dlEnConverter.DL(dbName, i, WordKind.verb))
                .ToList())
                .Select(r => dlEnConverter.ToEnRow(dbName, r));


            // Per instance, Item1 maps role → set of related instances and Item2 maps attribute →
            // set of values. The HashSets drop repeated facts; e.g. rows (x, knows, y), (x, knows,
            // z) and (x, age, 30) merge into RelatedInstances {knows: [y, z]} and AttributeValues
            // {age: [30]}.
            var additive = new Dictionary<string, Tuple<Dictionary<string, HashSet<string>>, Dictionary<string, HashSet<object>>>>();
            var result = new List<InstanceDescription>();

            foreach (var r in rows)
            {
                if (!additive.ContainsKey(r.Instance))
                {
                    additive.Add(r.Instance, Tuple.Create(new Dictionary<string, HashSet<string>>(),
                        new Dictionary<string, HashSet<object>>()));
                }

                var additiveV = additive[r.Instance].Item2;
                var additiveI = additive[r.Instance].Item1;
                foreach (var a in (Dictionary<string, object>)r.AttributeValues)
                {
                    if (!additiveV.ContainsKey(a.Key))
                    {
                        additiveV.Add(a.Key, new HashSet<object>());
                    }

                    additiveV[a.Key].Add(a.Value);
                }

                foreach (var a in r.RelatedInstances)
                {
                    if (!additiveI.ContainsKey(a.Key))
                    {
                        additiveI.Add(a.Key, new HashSet<string>());
                    }

                    additiveI[a.Key].Add(a.Value);
                }
            }


            // The sets become arrays here, in HashSet enumeration order rather than row order.
            foreach (var ad in additive)
            {
                result.Add(new InstanceDescription()
                {
                    Instance = ad.Key,
                    AttributeValues = ad.Value.Item2.ToDictionary(k => k.Key, k => k.Value.ToArray()),
                    RelatedInstances = ad.Value.Item1.ToDictionary(k => k.Key, k => k.Value.ToArray())
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the English names of the concepts the instances belong to; the instances must
        /// already be DL names. The query runs when this method is called, while the EN conversion
        /// is deferred to enumeration. Unless includeTopBot is set, the top concept "⊤" is dropped
        /// by comparing DL names before conversion.
        /// </summary>
        private IEnumerable<string> GetTypesOfFast(string dbName, List<string> instances, bool includeTopBot = false)
        {
            var dlInstnaces = instances.ToArray();
            var query = tracingSession.GetTable<graph_typesof>(null, dbName)
                .Where(r => dlInstnaces.Contains(r.instance));
            if (includeTopBot)
            {
                return query.Select(r => r.concept).Execute().Select(x => dlEnConverter.EN(dbName, x));
            }
            else
            {
                return query.Select(r => r.concept).Execute().Where(x => x != "⊤").Select(x => dlEnConverter.EN(dbName, x));
            }
        }

        /// <summary>
        /// Reads the super concepts of all the given DL concepts in one query and returns their
        /// English names. Unlike GetSuperConceptsFast, it does not filter "⊤", does not reduce to
        /// direct supers, and does not group by input.
        /// </summary>
        private IEnumerable<string> GetSuperConceptsFastInternal(string dbName, List<string> conceptsDL)
        {
            var mn = getGlobalNamespaceManager(dbName);
            var dlConcepts = conceptsDL.Select(i => i).ToArray();
            var query = tracingSession.GetTable<graph_superconcepts>(null, dbName)
              .Where(r => dlConcepts.Contains(r.sub))
              .Select(r => r.super);
            return query.Execute().Select(x => dlEnConverter.EN(dbName, x));
        }


        /// <summary>
        /// For each English name, lists its super concepts, or its types when isConcept says it is
        /// an instance, under the name as given. A repeated input keeps one key, but its results
        /// are appended once per occurrence. "⊤" is dropped unless includeTopBot is set.
        /// </summary>
        public Dictionary<string, List<string>> GetSuperConceptsFast(string dbName, List<string> conceptsEN, bool includeTopBot = false, bool direct = false)
        {
            var mn = getGlobalNamespaceManager(dbName);

            var table = tracingSession.GetTable<graph_superconcepts>(null, dbName);
            var result = new Dictionary<string, List<string>>();
            foreach (var concept in conceptsEN)
            {
                if (!result.ContainsKey(concept))
                {
                    result.Add(concept, new List<string>());
                }
                var dlName = dlEnConverter.DL(dbName, concept);

                if (isConcept(concept))
                {
                    IEnumerable<string> res = table.Where(r => r.sub == dlName)
                        .Select(r => r.super).Execute();
                    IEnumerable<string> directRes = null;
                    if (direct)
                    {
                        // Direct-only reduction: for each candidate node, query which of the other
                        // candidates are supers of node and remove them, since they are reached
                        // through node. Example: the supers of dog are {mammal, animal}; because
                        // mammal ⊑ animal, visiting mammal removes animal and leaves {mammal}.
                        var tmpSet = new HashSet<string>(res);
                        // Iterating over a snapshot lets the set shrink inside the loop; a node
                        // that was already removed is still visited, but elseNodes comes from the
                        // current set.
                        foreach (var node in tmpSet.ToArray())
                        {
                            var elseNodes = tmpSet.Where(x => x != node).ToArray();
                            // When node is the only candidate left, the query is skipped, because
                            // it could not remove anything.
                            if (elseNodes.Count() != 0)
                            {
                                var chlds = table.Where(r => r.sub == node && elseNodes.Contains(r.super))
                                .Select(r => r.super).Execute();
                                tmpSet.ExceptWith(chlds);
                            }
                        }

                        directRes = tmpSet;
                    }
                    else
                    {
                        directRes = res;
                    }

                    if (includeTopBot)
                    {
                        result[concept].AddRange(directRes
                          .Select(x => dlEnConverter.EN(dbName, x)));
                    }
                    else
                    {
                        result[concept].AddRange(directRes.Where(x => x != "⊤")
                          .Select(x => dlEnConverter.EN(dbName, x)));
                    }
                }
                else
                {
                    // For an instance the direct flag has no effect; its types come from the
                    // instance type table.
                    var types = GetTypesOfFast(dbName, new List<string> { dlName }, includeTopBot);
                    result[concept].AddRange(types);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each requested concept to the English names of its instances. "a thing" stands for
        /// the top concept "⊤" on the way in and on the way out. Other keys are "a " plus the
        /// concept's English name, so a key equals the input only when the input is written that
        /// way, e.g. "a vehicle". Concepts without instances get no key.
        /// </summary>
        public Dictionary<string, List<string>> GetInstancesFast(string dbName, List<string> concepts, bool direct)
        {
            var conc = concepts.Select(r => r == "a thing" ? "⊤" : dlEnConverter.DL(dbName, r));

            var query = tracingSession.GetTable<graph_instancesof>(null, dbName)
                .Where(v => conc.Contains(v.concept));
            var result = new Dictionary<string, List<string>>();
            foreach (var r in query.Execute())
            {
                var key = r.concept == "⊤" ? "a thing" : "a " + dlEnConverter.EN(dbName, r.concept);
                if (!result.ContainsKey(key))
                {
                    result.Add(key, new List<string>());
                }
                result[key].Add(dlEnConverter.EN(dbName, r.instance, true, Lordario.CNL.EN.endict.WordKind.verb));
            }

            // With direct, instances that also belong to a direct sub concept are removed.
            // Example: a vehicle has {c1, c2, b1} and its direct sub concept car has {c1, c2}, so
            // a vehicle ends with {b1}. Each requested concept costs an extra sub-concept lookup
            // and a recursive non-direct instance query.
            if (direct)
            {
                var subcs = GetSubConceptsFast(dbName, concepts, false, true);
                foreach (var concept in concepts)
                {
                    var chlds = GetInstancesFast(dbName, subcs[concept], false).Select(kv=>kv.Value);
                    // A concept whose key was not produced above is skipped, so nothing is
                    // subtracted for it.
                    if (result.ContainsKey(concept))
                    {
                        var tmpSet = new HashSet<string>(result[concept]);
                        foreach (var ch in chlds)
                        {
                            tmpSet.ExceptWith(ch);
                        }

                        result[concept] = tmpSet.ToList();
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// Mirror of GetSuperConceptsFast for sub concepts. Every input gets a key, and "a thing"
        /// is read as "⊤". The direct reduction removes any candidate that is a sub of another
        /// candidate, and the bottom concept "⊥" is dropped unless includeTopBot is set. There is
        /// no instance branch, so each input is treated as a concept.
        /// </summary>
        public Dictionary<string, List<string>> GetSubConceptsFast(string dbName, List<string> conceptsEN, bool includeTopBot, bool direct)
        {
            var mn = getGlobalNamespaceManager(dbName);

            var table = tracingSession.GetTable<graph_subconcepts>(null, dbName);
            var result = new Dictionary<string, List<string>>();
            foreach (var concept in conceptsEN)
            {
                if (!result.ContainsKey(concept))
                {
                    result.Add(concept, new List<string>());
                }
                var dlConcept = concept == "a thing" ? "⊤" : dlEnConverter.DL(dbName, concept);
                IEnumerable<string> res = table.Where(r => r.super == dlConcept)
                    .Select(r => r.sub).Execute();
                IEnumerable<string> directRes = null;
                if (direct)
                {
                    var tmpSet = new HashSet<string>(res);
                    foreach (var node in tmpSet.ToArray())
                    {
                        // Example: the subs of animal are {mammal, dog}; because dog ⊑ mammal,
                        // visiting mammal finds dog among the others and removes it, which leaves
                        // {mammal}.
                        var elseNodes = tmpSet.Where(x => x != node).ToArray();
                        if (elseNodes.Count() != 0)
                        {
                            
                            var chlds = table.Where(r => r.super == node && elseNodes.Contains(r.sub))
                            .Select(r => r.sub).Execute();
                            tmpSet.ExceptWith(chlds);
                        }
                    }

                    directRes = tmpSet;
                }
                else
                {
                    directRes = res;
                }

                if (includeTopBot)
                {
                    result[concept].AddRange(directRes
                      .Select(x => dlEnConverter.EN(dbName, x)));
                }
                else
                {
                    result[concept].AddRange(directRes.Where(x => x != "⊥")
                      .Select(x => dlEnConverter.EN(dbName, x)));
                }
            }
            return result;
        }

        /// <summary>
        /// Lazy sequence of tagged entries for English descriptions. Each concept yields "C:" plus
        /// itself, followed by "C:" entries for super concepts. Each instance yields "I:" plus
        /// itself, followed by "C:" entries for its types. "⊤" is skipped. No query runs until
        /// enumeration, and entries repeated across inputs are not removed.
        /// </summary>
        IEnumerable<string> GetSelfOrSuperOrType(string dbName, List<string> descriptions)
        {
            var concepts = new List<string>();
            var instances = new List<string>();
            foreach (var i in descriptions)
            {
                if (isConcept(i))
                {
                    concepts.Add(dlEnConverter.DL(dbName, i));
                }
                else
                {
                    instances.Add(dlEnConverter.DL(dbName, i));
                }
            }

            if (concepts.Count > 0)
            {

                foreach (var c in concepts)
                {
                    yield return "C:" + c;
                }
                // All the concepts are looked up in one query, so the supers are not tied to the
                // input they came from, and they follow every concept's own entry.
                foreach (var c in GetSuperConceptsFastInternal(dbName, concepts))
                {
                    if (c != "⊤")
                    {
                        yield return "C:" + c;
                    }

                }
            }
            if (instances.Count > 0)
            {
                foreach (var i in instances)
                {
                    yield return "I:" + i;
                }

                // Instance entries and their types come after all concept entries, again looked up
                // together in one query.
                foreach (var c in GetTypesOfFast(dbName, instances))
                {
                    if (c != "⊤")
                    {
                        yield return "C:" + c;
                    }

                }
            }
        }
    }
}
