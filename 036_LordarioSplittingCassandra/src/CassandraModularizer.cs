/*
 * Stores logic sentences and annotations in Cassandra tables and extracts modules from them, where
 * a module is the set of statements reachable from a starting signature. Insert and Delete queue
 * writes into two batches, and Apply runs them, optionally under a keyspace-wide lock that is
 * itself a Cassandra row. Begin must be called first, since it creates the batches that Insert,
 * Delete and Apply use. GetModule grows a signature round by round through the locality tables
 * until no new symbols appear. The lock and the bulk phase-2 marks coordinate writers and readers
 * that share one keyspace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.CNL;
using Lordario.CNL.DL;

using Cassandra;
using Cassandra.Data.Linq;
using CassandraUtils;

using System.Threading;
// Lordario.CNL.DL has a String node of its own; String here is System.String
using String = System.String;

namespace Lordario.Splitting.Cassandra {
    public class CassandraModularizer: Modularizer {
        private Session session = null;
        private string keyspace;

        private Table<knowledge> knowledge;
        private Table<knowledge_by_sentence> knowledgeBySentence;
        private Table<annotations> _annotations;
        private Table<module_lock> module_lock;
        private Table<bulk_phase2_mark> bulk_phase2_mark;

        /// <summary>
        /// Collects every symbol seen by Insert and Delete; nothing here clears it, and ApplyNoLock
        /// writes a phase-2 mark for each symbol in it.
        /// </summary>
        private HashSet<string> signature = new HashSet<string>();

        /// <summary>
        /// Index 0 (First) gets all deletes and index 1 (Last) gets all inserts, and ApplyNoLock
        /// runs them in index order, so deletes are executed before inserts.
        /// </summary>
        private BigBatch[] TheBatch = new BigBatch[2];

        public CassandraModularizer(Session session, string keyspace) {
            this.session = session;
            this.keyspace = keyspace;

            // Each table uses its default name inside the given keyspace; only the locality tables
            // are picked by name, in GetTable.
            knowledge = session.GetTable<knowledge>(null, keyspace);
            knowledgeBySentence = session.GetTable<knowledge_by_sentence>(null, keyspace);
            _annotations = session.GetTable<annotations>(null, keyspace);
            module_lock = session.GetTable<module_lock>(null, keyspace);
            bulk_phase2_mark = session.GetTable<bulk_phase2_mark>(null, keyspace);
        }

        private Guid? LockModule(int timeoutMs) {
            // The only lock symbol is "GLOBAL", so one lock covers the whole keyspace.
            string[] symbols = new string[] { "GLOBAL" };
            Guid id = Guid.NewGuid();
            foreach (string s in symbols) {
                // A cheap read at consistency One; if the lock row is already present the method
                // gives up at once and returns null.
                if (module_lock.Where(v => v.symbol == s).Count().SetConsistencyLevel(ConsistencyLevel.One).Execute() > 0) {
                    // Already locked
                    break;
                }
                // A lightweight transaction: the first column of the result is the applied flag,
                // true only if no row existed. The timeout value is bound as the row's TTL, so a
                // lock that is never released expires on its own.
                if ( session.Execute( session.Prepare(
                    "INSERT INTO " + module_lock.GetQuotedTableName() + "(\"symbol\", \"ackID\") VALUES (?, ?) IF NOT EXISTS USING TTL ?"
                ).Bind(s, id, timeoutMs).SetConsistencyLevel(ConsistencyLevel.Quorum).SetSerialConsistencyLevel(ConsistencyLevel.Serial) ).FirstOrDefault().GetValue<Boolean>(0) ) {
                    // Successful lock acquire
                    return id;
                } else {
                    // Failed to lock due to race condition
                    break;
                }
            }
            return null;
        }

        private void UnLock(Guid ackID) {
            string[] symbols = new string[] { "GLOBAL" };
            foreach (string s in symbols) {
                // The delete is conditional on the ackID, so a holder cannot remove a lock that
                // has since been taken by someone else.
                module_lock.Where(m => m.symbol == s).DeleteIf(m => m.ackID == ackID).SetConsistencyLevel(ConsistencyLevel.Quorum).SetSerialConsistencyLevel(ConsistencyLevel.Serial).Execute();
            }
        }

        public Table<knowledge> Knowledge { 
            get { return knowledge; }
        }

        public Table<knowledge_by_sentence> KnowledgeBySentence { 
            get { return knowledgeBySentence; }
        }

        /*
         * Returns appropriate table for the given locality
         */
        private Table<modularizer> GetTable(LocalityKind kind, string keyspace) {
            // BOT maps to mod_bot; every other locality kind maps to mod_top.
            switch (kind) {
                case LocalityKind.BOT:
                    return session.GetTable<modularizer>("mod_bot", keyspace);
                default:
                    return session.GetTable<modularizer>("mod_top", keyspace);
            }
        }

        public void Begin() {
            for ( int i=0; i<TheBatch.Length; ++i ) {
                TheBatch[i] = session.CreateBigBatch();
            }
        }

		/// <summary>
		/// A shared instance, so callers must not modify it; GetModuleNoLock only adds to its
		/// namespace set when modularizing by namespaces, which is never the case when it holds
		/// this set.
		/// </summary>
		private static readonly HashSet<string> HashSetWithSingleEmptyString = new HashSet<string> { "" };

        /// <summary>
        /// Loops until the lock is acquired, with no upper limit on attempts. Sleeps grow 10, 20,
        /// 40 … 640 ms, and once timeoutMs reaches 128 every further wait is 1280 ms.
        /// </summary>
        private Guid WaitForLock() {
            // attempt to get a lock, but with timeout to avoid deadlock
            int timeoutMs = 1;
            Guid? ackID;
            do {
                // Lock with a TTL of 10, back off exponentially between attempts
                ackID = LockModule(10);
                if (ackID == null) {
                    Thread.Sleep(timeoutMs * 10);
                    if (timeoutMs < 128) {
                        timeoutMs *= 2;
                    }
                }
            } while ( ackID == null );
            return ackID.Value;
        }

        /// <summary>
        /// Takes the namespaces of the local instances (symbols starting with "I:_") among the
        /// loci. The empty namespace is dropped, and if nothing remains the result is the single
        /// empty namespace, so each locus is still written or deleted once.
        /// </summary>
        public HashSet<string> GetNssesFromLoci(List<ScriptLine.LociNode> mod, bool modularizeByNamespaces) {
            if ( modularizeByNamespaces ) {
                HashSet<string> ret = new HashSet<string>(
                    mod.Where(loci => IsLocalInstance(loci.symbol)).Select(loci => loci.symbol)
                    .Select(inst => GetNs(inst))
                );
                ret.Remove("");
                if ( ret.Count == 0 ) {
                    ret.Add("");
                }
                return ret;
            } else {
                return HashSetWithSingleEmptyString;
            }
        }

        private void ApplyNoLock( bool bulkPhase2 ) {
            for ( int i=0; i<TheBatch.Length; ++i ) {
                if ( !TheBatch[i].IsEmpty ) {
                    // In phase 2 the batch is executed first, then replaced by a batch of mark
                    // rows, one per collected symbol, which the line below executes; marks are
                    // therefore written only after the data they describe.
                    if ( bulkPhase2 ) {
                        TheBatch[i].SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
                        TheBatch[i] = session.CreateBigBatch();
                        foreach (string symb in signature) {
                            TheBatch[i].Append(bulk_phase2_mark.Insert(new bulk_phase2_mark() {
                                symbol = symb,
                                valid = true
                            }));
                        }
                    }
                    TheBatch[i].SetConsistencyLevel(ConsistencyLevel.Quorum).Execute();
                }
            }
        }

        /// <summary>
        /// The lock is taken only when some batch has work, and it is released in the finally block
        /// even if a batch fails. Batches are not reset here; Begin creates fresh ones.
        /// </summary>
        public void Apply( bool withLock, bool bulkPhase2 ) {
            if ( withLock ) {
                if ( TheBatch.Any(x => !x.IsEmpty) ) {
                    Guid ackID = WaitForLock();
                    try {
                        ApplyNoLock( bulkPhase2 );
                    } finally {
                        UnLock(ackID);
                    }
                }
            } else {
                ApplyNoLock( bulkPhase2 );
            }
        }

        public void Insert(IEnumerable<ScriptLine> script, bool modularizeByNamespaces) {
            foreach (ScriptLine sl in script) {
                var signatureList = sl.GetSignature().ToList();
                signature.UnionWith(signatureList);
                string kind = sl.GetKind();
                String s = sl.Logic();

                if (!sl.IsAnnotation()) {
                    // Each sentence is written three ways: one row keyed by the sentence, one
                    // knowledge row per signature symbol, and one locality row per locality kind,
                    // namespace and locus.
                    TheBatch.Last().Append(this.knowledgeBySentence.Insert(new knowledge_by_sentence() {
                        expression = s,
                        kind = kind,
                        elements = signatureList
                    }));
                    foreach (var symbol in signatureList) {
                        TheBatch.Last().Append(this.knowledge.Insert(new knowledge() {
                            symbol = symbol,
                            kind = kind,
                            expression = s
                        }));
                    }
                    foreach (var locus in DLToys.LocalityKinds) {
                        var loci = sl.GetLoci(locus);
                        foreach ( var ns in GetNssesFromLoci(loci, modularizeByNamespaces) ) {
                            foreach (var l in loci) {
                                TheBatch.Last().Append(this.GetTable(locus, keyspace).Insert(new modularizer() {
                                    ns = ns,
                                    symbol = l.symbol,
                                    loci = l.loci,
                                    expression = l.expression,
                                    num_loci = l.num_loci,
                                }));
                            }
                        }
                    }
                } else if (sl.IsAnnotation()) {
                    // Annotations go only to the annotations table and get no locality rows, so
                    // GetModule never returns them.
                    TheBatch.Last().Append(this._annotations.Insert(new annotations() {
                        expression = s,
                        kind = kind,
                        elements = signatureList
                    }));
                }
            }
        }

        public void Delete(IEnumerable<ScriptLine> script, bool modularizeByNamespaces) {
            foreach (ScriptLine sl in script) {
                var s = sl.GetSignature();
                signature.UnionWith(s);
                String kn = sl.GetKind();
                String st = sl.Logic();

                if (!sl.IsAnnotation()) {
                    // The deletes mirror the rows Insert writes, matching on the same keys.
                    TheBatch.First().Append(knowledgeBySentence.Where(k => k.expression == st).Delete());
                    TheBatch.First().Append(knowledge.Where(k => s.Contains(k.symbol) && k.kind == kn && k.expression == st).Delete());

                    foreach (var kind in DLToys.LocalityKinds) {
                        var loci = sl.GetLoci(kind);
                        foreach ( var ns in GetNssesFromLoci(loci, modularizeByNamespaces) ) {
                            foreach (var locus in loci) {
                                TheBatch.First().Append(GetTable(kind, keyspace).Where(m => m.ns == ns && m.symbol == locus.symbol && m.loci == locus.loci && m.expression == locus.expression).Delete());
                            }
                        }
                    }
                } else if (sl.IsAnnotation()) {
                    TheBatch.First().Append(_annotations.Where(k => k.expression == st).Delete());
                }
            }
        }

        public IEnumerable<string> GetNewAnnotationsSet(IEnumerable<string> annotations)
        {
            // Returns the given annotations that are not yet stored.
            var annotationsDB = this._annotations.Where(k => annotations.Contains(k.expression)).Select(k => k.expression).Execute();
            var diff = new HashSet<string>(annotations);
            diff.ExceptWith(annotationsDB);
            return diff;
        }
        public IEnumerable<string> GetOldAnnotationsSet(IEnumerable<string> annotations)
        {
            // Returns the stored expressions among the given annotations.
            var originalDB = new HashSet<string>(this._annotations.Where(k => annotations.Contains(k.expression)).Select(k => k.expression).Execute());
            var originalSet = new HashSet<string>(annotations);
            originalSet.IntersectWith(originalDB);
            return originalDB;
        }


        /// <summary>
        /// Lazy: one Quorum query per namespace for rows of that namespace whose symbol is in the
        /// current signature; nothing runs until the caller enumerates.
        /// </summary>
        private IEnumerable<object> GetMod(LocalityKind kind, HashSet<string> curSignature, HashSet<string> namespaces) {
            foreach (var ns in namespaces) {
                Table<modularizer> table = GetTable(kind, keyspace);
                var b = from m in table
                        where (m.ns == ns && curSignature.Contains(m.symbol))
                        select m;

                foreach (var m in b.SetConsistencyLevel(ConsistencyLevel.Quorum).Execute())
                {
                    yield return m;
                }
            }
        }

        public IEnumerable<ScriptLine> GetModule( 
            IEnumerable<string> signature, 
            LocalityKind kind, int reasoningRadius, 
            bool withLock, 
            bool getModalities, 
            bool modularizeByNamespaces,
            bool bulkPhase2 = false
        ) {
            HashSet<string> sig;
            if ( withLock ) {
                Guid ackID = WaitForLock();
                try {
                    if ( bulkPhase2 ) {
                        // If every symbol already has a phase-2 mark, the module was materialized
                        // before and an empty list is returned. Otherwise the lock is released and
                        // the module is computed after the finally block, outside the lock.
                        if ( bulk_phase2_mark.Where( m => signature.Contains( m.symbol ) ).SetConsistencyLevel( ConsistencyLevel.Quorum ).Count().Execute() == signature.Count() ) {
                            // The module has been already materialized -- no need to do it again
                            sig = new HashSet<string>();
                            return new List<ScriptLine>();
                        }
                    } else {
                        var ret = GetModuleNoLock(signature, kind, reasoningRadius, out sig, getModalities, modularizeByNamespaces);
                        return ret;
                    }
                } finally {
                    UnLock(ackID);
                }
                if ( bulkPhase2 ) {
                    return GetModuleNoLock(signature, kind, reasoningRadius, out sig, getModalities, modularizeByNamespaces);
                } else {
                    return new List<ScriptLine>();
                }
            } else {
                // Without the lock, bulkPhase2 has no effect and the module is always computed.
                var ret = GetModuleNoLock(signature, kind, reasoningRadius, out sig, getModalities, modularizeByNamespaces);
                return ret;
            }
        }

        private string GetNs(string symbol) {
            DlName n = new DlName();
            n.id = symbol.Substring(2); // deals with I:_ only
            var ret = n.Split();
            // A null term from Split becomes the empty namespace.
            return ret.term ?? "";
        }

        private bool IsLocalInstance(string symbol) {
            return symbol.StartsWith("I:_");
        }

        private List<ScriptLine> GetModuleNoLock(IEnumerable<string> signature, LocalityKind kind, int reasoningRadius, out HashSet<string> outSignature, bool getModalities, bool modularizeByNamespaces) {
            var ret = new List<ScriptLine>();
            // Maps each statement expression to the distinct loci found for it so far, across all
            // rounds; a statement is emitted when that count reaches its num_loci. Because the
            // set's Add fails on a repeated locus, a statement seen again in a later round is not
            // added twice.
            Dictionary<string, HashSet<string>> scriptById = new Dictionary<string, HashSet<string>>();

            var curSignature = new HashSet<string>(signature);
            var nextSignature = new HashSet<string>();
            var namespaces = new HashSet<string>();

            if (modularizeByNamespaces) {
                namespaces = new HashSet<string>(curSignature.Select(x => GetNs(x)));
            } else {
                namespaces = HashSetWithSingleEmptyString;
            }

            // Rows stored under this symbol are fetched in the first round for any starting
            // signature.
            curSignature.Add("∀"); // Add default signature

            while (true) {
                var newSignature = new HashSet<string>();
                foreach (modularizer m in GetMod(kind, curSignature, namespaces)) {
                    if (!scriptById.ContainsKey(m.expression)) {
                        scriptById.Add(m.expression, new HashSet<string>());
                    }
                    if ( scriptById[m.expression].Add(m.loci) ) {
                        // Example: a statement with num_loci 2 whose locus for symbol A arrives in
                        // round one and whose locus for B arrives in round two is emitted in round
                        // two.
                        if (scriptById[m.expression].Count >= m.num_loci) {
                            // All loci of this statement have been found

                            var statement = new ScriptLine(m.expression);
                            if (getModalities || statement.GetStatement().modality == Lordario.CNL.DL.Statement.Modality.NEC) {
                                // selecting only aimed statements
                                var statementSignature = new HashSet<string>(statement.GetSignature());
                                var localSignature = new HashSet<string>(statementSignature.Where(i => IsLocalInstance(i)));

                                if (modularizeByNamespaces) {
                                    var localNamespaces = new HashSet<string>(localSignature.Select(i => GetNs(i)));
                                    localNamespaces.ExceptWith(namespaces);
                                    // With namespaces on, a statement that mentions a local
                                    // instance from a namespace not yet in scope is skipped.
                                    if (localNamespaces.Count > 0)
                                        continue;
                                }

                                localSignature.ExceptWith(curSignature);
                                // Unbounded (-1) or positive radius keeps every statement; at
                                // radius 0 only statements with no local instances outside the
                                // current signature are kept. Example: at radius 0, a statement
                                // naming a new I:_x is dropped and I:_x is never queried; at
                                // radius 1 the statement is kept and I:_x is queried next round.
                                if (reasoningRadius == -1 || reasoningRadius > 0 || localSignature.Count == 0 ) { // Has no references to other modules
                                    ret.Add(statement);
                                }
                                // Rank them out at the next time of execution. To avoid circular dependency check
                                nextSignature.UnionWith(localSignature);

                                // Non-local symbols always extend the search; local ones wait in
                                // nextSignature until the radius check below.
                                statementSignature.ExceptWith(localSignature);
                                newSignature.UnionWith(statementSignature);
                            }
                        }
                    }
                }

                if (reasoningRadius == -1 || reasoningRadius > 0) {
                    if (reasoningRadius != -1) {
                        reasoningRadius--;
                    }
                    // We need something from the curSignature in our module! add it to newSignature to execute next query ... 
                    newSignature.UnionWith(nextSignature);
                    nextSignature.Clear();
                }

                // Only symbols not in this round's signature are queried next, because
                // curSignature is replaced rather than extended.
                newSignature.ExceptWith(curSignature);
                if (modularizeByNamespaces) {
                    namespaces.UnionWith(newSignature.Select(x => GetNs(x)));
                }
                if (newSignature.Count == 0)
                    break;

                curSignature = newSignature; // For next run!
            }
            // The caller receives the signature of the last round, not the union of all rounds.
            outSignature = curSignature;
            return ret;
        }

        // This is a pretty expensive query to scan all keys 
        // Returns all stored sentences and annotations
        public IEnumerable<string> GetEverything() {
            // Sentences are listed first; the annotations query starts only after they have all
            // been enumerated.
            foreach (var mod in knowledgeBySentence.SetConsistencyLevel(ConsistencyLevel.Quorum).Execute()) {
                yield return mod.expression;
            }
            foreach (var mod_phase2 in _annotations.SetConsistencyLevel(ConsistencyLevel.Quorum).Execute()) {
                yield return mod_phase2.expression;
            }
        }
    }
}
