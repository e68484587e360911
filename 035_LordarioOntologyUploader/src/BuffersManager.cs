/*
 * Collects statements by class into per-class buffers and cuts them into ontology packages of at
 * most PackageSize statements. Callers Add statements, where a Namespace statement is held apart
 * and only the latest is kept, then set AllRead. Only then can NumberOfAllStatementsToCommit,
 * GetNextPackage, GetNextSentences and GetTotalNumberOfPackages be used, since the count throws
 * before AllRead. When the total exceeds PackageSize, GetNextPackage closes the current package
 * before the Instances buffer and after References or Rules, so those classes are not mixed with
 * others. GetNextSentences turns the packages into string arrays and calls
 * OntologyUploader.WaitForAllProcessesCompleted between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordario.Client;

namespace Lordario.OntologyUploader
{
    /// <summary>
    /// Buffer for multiple statements.
    /// Produces ontology packages.
    /// </summary>
    public class BuffersManager : IClassificationStorageManager
    {
        #region Public members
        /// <summary>
        /// One buffer per statement class other than Namespace; Add throws for any class without an
        /// entry here.
        /// </summary>
        internal Dictionary<StatementClass, StatementsBuffer> statementsBuffers;

        #endregion Public members

        #region Private members

        /// <summary>
        /// Latest Namespace statement; when set it counts as one extra statement and is placed
        /// first in the first package.
        /// </summary>
        private string namespaceString;

        private int _packageSize;

        // Number of all statements to commit. 
        //It's computed for the first time when the NumberOfAllStatementsToCommit is called.
        private int _numberOfAllStatementsToCommit = -1;

        #endregion Private members

        #region Properties

        /// <summary>
        /// A buffer creates packages with the number of statements specified by this property.
        /// </summary>
        public int PackageSize
        {
            get { return _packageSize; }
            private set { _packageSize = value; }
        }

        /// <summary>
        /// Must be set to true before NumberOfAllStatementsToCommit is first read, either directly
        /// or through GetNextPackage or GetTotalNumberOfPackages.
        /// </summary>
        public bool AllRead { get; set; }

        /// <summary>
        /// Calculates the number of all statements to commit. 
        /// </summary>
        public int NumberOfAllStatementsToCommit
        {
            get
            {
                // -1 means not yet computed; the sum is cached on first read, so statements added
                // afterwards are not counted.
                if (_numberOfAllStatementsToCommit == -1)
                {
                    // Sums the buffers' element counts plus one for a namespace, e.g.
                    // 150+30+40+0+20 buffered statements and a namespace give 241.
                    if (AllRead)
                        _numberOfAllStatementsToCommit =
                            statementsBuffers.Sum(st => st.Value.NumberOfElements) +
                            (string.IsNullOrEmpty(namespaceString) ? 0 : 1);
                    else
                        throw new Exception("Can't get number of packages beacuse process of source reading is not completed.");
                }
                return _numberOfAllStatementsToCommit;
            }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="packageSize">
        /// This is package size, buffers have to be filled with. 
        /// </param>
        public BuffersManager(int packageSize = 100, IDumpingStorageFactory dumpingStorageFactory = null)
        {
            _packageSize = packageSize;
            bool isDumpingStorageFactory = dumpingStorageFactory != null;
            // Without a factory each buffer gets a limit of -1 and no dumping storage; with one,
            // all five share the factory's limit but each gets its own storage.
            long maxBufferSize = isDumpingStorageFactory ? dumpingStorageFactory.MaxStatementsBufferSize : -1;
            statementsBuffers = new Dictionary<StatementClass, StatementsBuffer>()
            {
                { 
                    StatementClass.References, 
                    new ReferencesBuffer(maxBufferSize, 
                        isDumpingStorageFactory ? dumpingStorageFactory.GetNewDumpingStorage(StatementClass.References) : null)
                } 
                , 
                {
                    StatementClass.Rules, 
                    new RulesBuffer(maxBufferSize,
                        isDumpingStorageFactory ? dumpingStorageFactory.GetNewDumpingStorage(StatementClass.Rules) : null)
                } 
                ,
                {
                    StatementClass.Concepts,
                    new ConceptsBuffer(maxBufferSize,
                        isDumpingStorageFactory ? dumpingStorageFactory.GetNewDumpingStorage(StatementClass.Concepts) : null)
                } 
                ,
                {
                    StatementClass.DLAnnotations,
                    new DLAnnotationsBuffer(maxBufferSize,
                        isDumpingStorageFactory ? dumpingStorageFactory.GetNewDumpingStorage(StatementClass.DLAnnotations) : null)
                }
                , 
                {
                    StatementClass.Instances,
                    new InstancesBuffer(maxBufferSize,
                        isDumpingStorageFactory ? dumpingStorageFactory.GetNewDumpingStorage(StatementClass.Instances) : null)
                } 

            };
        }
        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Returns next package of ontology.
        /// </summary>
        public IEnumerable<OntologyPackage> GetNextPackage()
        {
            List<string> statements = new List<string>();
            StatementClass currentClass = StatementClass.Unassigned;
            // The namespace, if any, opens the first package and marks it with the Namespace flag.
            if (!string.IsNullOrEmpty(namespaceString))
            {
                statements.Add(namespaceString);
                currentClass |= StatementClass.Namespace;
            }
            foreach (var statementpair in statementsBuffers)
            {
                // Splitting by class applies only when everything will not fit in one package;
                // then a package is closed before Instances start and whenever References or Rules
                // would be followed by another class.
                if ((NumberOfAllStatementsToCommit > this.PackageSize) &&
                    ((statementpair.Key == StatementClass.Instances && !currentClass.HasFlag(StatementClass.Instances)) ||
                    (currentClass.HasFlag(StatementClass.References) && statementpair.Key != StatementClass.References) ||
                    (currentClass.HasFlag(StatementClass.Rules) && statementpair.Key != StatementClass.Rules)))
                {
                    yield return new OntologyPackage(currentClass, statements);
                    currentClass = StatementClass.Unassigned;
                    statements = new List<string>();
                }
                // Fills the current package up to PackageSize; e.g. with PackageSize 100, a
                // namespace and 150 References reached first, one package holds the namespace and
                // 99 References, and the next starts with the 100th Reference.
                foreach (var statement in statementpair.Value.Get())
                {
                    if (statements.Count < this.PackageSize)
                    {
                        currentClass |= statementpair.Key;
                        statements.Add(statement);
                    }
                    else
                    {
                        yield return new OntologyPackage(currentClass, statements);
                        // A new package begins with only this buffer's class flag, dropping the
                        // flags of the classes in the closed one.
                        currentClass = statementpair.Key;
                        statements = new List<string> { statement };
                    }
                }
            }
            // Yields whatever remains once all buffers are read.
            yield return new OntologyPackage(currentClass, statements);
        }

        /// <summary>
        /// Add statement to buffer.
        /// </summary>
        public void Add(StatementClass statementClass, string statement)
        {
            // A later Namespace statement replaces an earlier one.
            if (statementClass == StatementClass.Namespace)
            {
                this.namespaceString = statement;
            }
            else if (!statementsBuffers.ContainsKey(statementClass))
            {
                throw new ArgumentException(string.Format("Unknown statement class: {0}", statementClass.ToString()));
            }
            else
            {
                statementsBuffers[statementClass].Add(statement);
            }
        }
        #endregion Public Methods

        /// <summary>
        /// Lazily yields each package's statements as an array; before doing so it calls
        /// OntologyUploader.WaitForAllProcessesCompleted when the previous package had References
        /// or Rules and this one lacks them, when Instances first appear, and for every package
        /// whose classes are not exactly DLAnnotations.
        /// </summary>
        public IEnumerator<string[]> GetNextSentences(ILordarioClient client, PendingProcesses pendingProccesses)
        {
            StatementClass currentClass = StatementClass.Unassigned;
            foreach (OntologyPackage p in GetNextPackage())
            {
                if (currentClass.HasFlag(StatementClass.References) && !p.Info.StatementsClasses.HasFlag(StatementClass.References))
                {
                    OntologyUploader.WaitForAllProcessesCompleted(client, pendingProccesses);
                }
                if (currentClass.HasFlag(StatementClass.Rules) && !p.Info.StatementsClasses.HasFlag(StatementClass.Rules))
                {
                    OntologyUploader.WaitForAllProcessesCompleted(client, pendingProccesses);
                }
                if (!currentClass.HasFlag(StatementClass.Instances) && p.Info.StatementsClasses.HasFlag(StatementClass.Instances))
                {
                    OntologyUploader.WaitForAllProcessesCompleted(client, pendingProccesses);
                }
                if (p.Info.StatementsClasses != StatementClass.DLAnnotations)
                {
                    OntologyUploader.WaitForAllProcessesCompleted(client, pendingProccesses);
                }
                yield return p.Statements.ToArray();
                // Remembers this package's classes so the next pass can see which classes were
                // left or entered.
                currentClass = p.Info.StatementsClasses;
            }
        }

        /// <summary>
        /// Estimates the package count per class group by rounding up each group's size over
        /// PackageSize: with PackageSize 100, a namespace, 150 References, 30 Rules, 40 Concepts, 0
        /// DLAnnotations and 20 Instances it gives 2+1+1+1 = 5.
        /// </summary>
        public int GetTotalNumberOfPackages()
        {
            // A total below PackageSize is reported as a single package.
            if (this.NumberOfAllStatementsToCommit < this.PackageSize)
            {
                return 1;
            }
            // The namespace counts toward the References group.
            int refNum =
                (int)Math.Ceiling(((string.IsNullOrWhiteSpace(namespaceString) ? 0 : 1) +
                statementsBuffers[StatementClass.References].NumberOfElements) /
                (double)this.PackageSize);
            int ruleNum = (int)Math.Ceiling(statementsBuffers[StatementClass.Rules].NumberOfElements / (double)this.PackageSize);
            int conNum =
                (int)Math.Ceiling(statementsBuffers[StatementClass.Concepts].NumberOfElements / (double)this.PackageSize);
            // Instances and DLAnnotations are rounded up together as one group.
            int iaNum =
                (int)
                Math.Ceiling((statementsBuffers[StatementClass.Instances].NumberOfElements +
                              statementsBuffers[StatementClass.DLAnnotations].NumberOfElements) /
                             (double)this.PackageSize);
            return refNum + ruleNum + conNum + iaNum;
        }
    }
}
