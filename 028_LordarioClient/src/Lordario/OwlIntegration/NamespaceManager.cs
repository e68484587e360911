/*
 * Keeps the namespace-to-prefix mappings of one database, with storage left to subclasses through
 * Load, Store and Delete. The Cassandra subclass keeps each mapping as a row of an owl_ns2pfx
 * table in the keyspace it is given. Every public method reads the whole mapping again through
 * Load before it decides, so no copy is held between calls. Namespaces pass through
 * CNLTools.GetCanonicalNs before they are stored or compared, while prefixes are compared exactly
 * as given. Load returns a dictionary keyed by namespace, so a prefix is found by scanning the
 * dictionary's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cassandra;
using Cassandra.Data.Linq;
using CassandraUtils.CommonTables;
using Lordario.CNL;

namespace Lordario.OwlIntegration
{
    /// <summary>The namespace-prefix mappings of one database.</summary>
    public abstract class NamespaceManager
    {
        public string DefaultNamespace { get; protected set; }

        protected abstract Dictionary<string, string> Load();
        protected abstract void Store(string ns, string pfx);
        protected abstract void Delete(string ns);

        public bool NamespacesEqual(string ns1, string ns2)
        {
            return CNLTools.GetCanonicalNs(ns1) == CNLTools.GetCanonicalNs(ns2);
        }

        public Dictionary<string, string> GetStoredNs2Pfx()
        {
            return Load();
        }

        /// <summary>Maps pfx to ns; an existing mapping of either is replaced only when overwrite is set.</summary>
        public bool AddEntry(string pfx, string ns, bool overwrite = true)
        {
            // The namespace is made canonical first, so two spellings of one namespace meet on the
            // same key; RemoveEntry and Ns2Pfx do the same before their lookups.
            ns = CNLTools.GetCanonicalNs(ns);
            var stored = Load();
            // This is the entry that now holds pfx, if there is one. When none matches,
            // FirstOrDefault gives a default pair whose Key is null, and the checks below test for
            // that.
            var old = stored.FirstOrDefault(kv => kv.Value == pfx);
            // When the namespace already has exactly this prefix, nothing is written and the
            // result is false.
            if (stored.ContainsKey(ns) && stored[ns] == pfx)
                return false;
            // Without overwrite, the call is refused when the namespace already has a prefix or
            // when the prefix belongs to some namespace.
            if (!overwrite && (stored.ContainsKey(ns) || old.Key != null))
                return false;
            // The prefix is taken from its previous namespace first. Example: with {A→"zoo"}
            // stored, AddEntry("zoo", B) deletes A and then stores B→"zoo".
            if (old.Key != null)
                Delete(old.Key);
            Store(ns, pfx);
            return true;
        }

        public bool RemoveEntry(string ns, string pfx)
        {
            string p;
            // The entry is removed only when the stored prefix equals pfx. A missing namespace or
            // a different prefix gives false and changes nothing.
            if (!Load().TryGetValue(CNLTools.GetCanonicalNs(ns), out p) || p != pfx)
                return false;
            Delete(CNLTools.GetCanonicalNs(ns));
            return true;
        }

        public void RemoveAll()
        {
            // ToList copies the keys first, so Delete never runs while the loaded dictionary is
            // being enumerated.
            foreach (var ns in Load().Keys.ToList())
                Delete(ns);
        }

        /// <summary>The prefix of a namespace; an unknown namespace gets a new prefix "nsN".</summary>
        public string Ns2Pfx(string ns)
        {
            ns = CNLTools.GetCanonicalNs(ns);
            var stored = Load();
            if (stored.ContainsKey(ns))
                return stored[ns];
            // This finds the lowest unused number. With "ns1" and "ns3" taken, i stops at 2 and
            // gives "ns2". The new prefix is stored, so later calls return it.
            int i = 1;
            while (stored.ContainsValue("ns" + i)) i++;
            Store(ns, "ns" + i);
            return "ns" + i;
        }

        /// <summary>The namespace of a prefix; an unknown prefix throws ArgumentException.</summary>
        public string Pfx2Ns(string pfx)
        {
            // This is the first namespace found whose prefix equals pfx. An unknown prefix throws
            // rather than returning null.
            var found = Load().FirstOrDefault(kv => kv.Value == pfx);
            if (found.Key == null)
                throw new ArgumentException(String.Format("Prefix: {0} is not known.", pfx));
            return found.Key;
        }
    }
}

namespace Lordario.OwlIntegration.Cassandra
{
    /// <summary>The stored (global) mappings of a database, in its owl_ns2pfx table.</summary>
    public class CassandraNamespaceManager : NamespaceManager
    {
        Session session;
        string keyspace;

        public CassandraNamespaceManager(Session session, string keyspace, string defaultNamespace)
        {
            this.session = session;
            this.keyspace = keyspace;
            DefaultNamespace = defaultNamespace;
            // The table is created when the manager is built, so Load, Store and Delete can run
            // right after.
            Table.CreateIfNotExists();
        }

        Table<owl_ns2pfx> Table { get { return session.GetTable<owl_ns2pfx>(keyspace: keyspace); } }

        protected override Dictionary<string, string> Load()
        {
            // Every row of the table is read on each call.
            return Table.Execute().ToDictionary(r => r.ns, r => r.pfx);
        }

        protected override void Store(string ns, string pfx)
        {
            Table.Insert(new owl_ns2pfx { ns = ns, pfx = pfx }).Execute();
        }

        protected override void Delete(string ns)
        {
            // This deletes the rows whose ns equals the given namespace.
            Table.Where(r => r.ns == ns).Delete().Execute();
        }
    }
}
