/*
 * Tracks work in flight and carries the event data used to report it. PendingPackages maps package
 * ids to PackageInfo and raises PackageCommitted when one is removed, telling whether the set
 * became empty. PendingProcesses keeps a list of job ids and raises ProccessCompleted on every
 * Remove. OntologyPackage pairs a copied statement list with its size and class flags.
 * PackageCommittedEventArgs keeps static state that collects the classes of all packages committed
 * in the current phase, and a phase ends with the package that emptied the pending set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lordario.OntologyUploader
{
    /// <summary>
    /// Packages sent to the server and not yet committed.
    /// </summary>
    public class PendingPackages : IEnumerable<Guid>
    {
        /// <summary>
        /// Keyed by package id; Add throws for an id already present, as Dictionary.Add does.
        /// </summary>
        private Dictionary<Guid, PackageInfo> _packages;
        
        public event EventHandler PackageCommitted;

        public int RemainingCount
        {
            get
            {
                return _packages.Count;
            }
        }

        internal PendingPackages()
        {
            _packages = new Dictionary<Guid, PackageInfo>();
        }

        internal void Add(Guid id, PackageInfo pi)
        {
            _packages.Add(id, pi);
        }

        internal void Remove(Guid id)
        {
            // Removing an unknown id throws before anything changes or any event is raised.
            if (!_packages.ContainsKey(id))
            {
                throw new KeyNotFoundException("Internal error.");
            }
            PackageInfo pi = _packages[id];
            _packages.Remove(id);
            // The count is taken after removal, so the event marks this package last when it
            // emptied the set.
            if(PackageCommitted !=null)
                PackageCommitted(this, new LoggerArguments.PackageCommittedEventArgs(pi, _packages.Count == 0));
        }

        public IEnumerator<Guid> GetEnumerator()
        {
            // Enumerating while Add or Remove changes the set throws, as Dictionary enumerators
            // do.
            return _packages.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

    }

    /// <summary>
    /// Information about single package.
    /// </summary>
    public class PackageInfo
    {
        public StatementClass StatementsClasses { get; private set; }

        public int Size { get; private set; }

        internal PackageInfo(int size, StatementClass sclass)
        {
            this.Size = size;
            this.StatementsClasses = sclass;
        }
    }

    public class OntologyPackage
    {
        public PackageInfo Info{ get; private set; }
        public List<string> Statements { get; private set; }

        internal OntologyPackage(StatementClass packageContentClass, List<string> statements)
        {
            // Size is the count at construction, and the list is copied, so later changes to the
            // caller's list affect neither.
            Info = new PackageInfo(statements.Count, packageContentClass);
            Statements = new List<string>(statements);
        }
    }

    public class PendingProcesses : IEnumerable<Guid>
    {
        /// <summary>
        /// A plain list, so the same id can be added more than once.
        /// </summary>
        private List<Guid> processes;

        public event EventHandler ProccessCompleted;


        public int Count
        {
            get
            {
                return processes.Count;
            }
        }

        public PendingProcesses()
        {
            processes = new List<Guid>();
        }

        public void Add(Guid jobId)
        {
            processes.Add(jobId);
        }

        public void Remove(Guid jobId)
        {
            // Only the first matching id is removed, and the event is raised whether or not the id
            // was found.
            processes.Remove(jobId);
            if (ProccessCompleted != null)
                ProccessCompleted(this, new LoggerArguments.ProccessCompletedEventArgs());
        }

        public IEnumerator<Guid> GetEnumerator()
        {
            return processes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class LoggerArguments
    {
        public class ProccessCompletedEventArgs : EventArgs
        {
            internal ProccessCompletedEventArgs() { }
        }

        public class PackageCommittedEventArgs : EventArgs
        {
            /// <summary>
            /// Static, so the phase accumulator is shared by every instance created in the process.
            /// </summary>
            private static StatementClass phaseStatements = StatementClass.Unassigned;
            private static bool clearPhaseStatements = false;

            public int Size
            {
                get
                {
                    return packageInfo.Size;
                }
            }
            public DateTimeOffset DateTime { get; private set; }
            private PackageInfo packageInfo;
            
            public string StatementClasses
            {
                get
                {
                    return FlagsToString(packageInfo.StatementsClasses);
                }
            }

            public string PhaseStatements
            {
                get
                {
                    return FlagsToString(phaseStatements);
                }
            }

            public bool LastInPhase{ get; private set; }

            internal PackageCommittedEventArgs(PackageInfo info, bool last)
            {
                // If the previous event ended a phase, the accumulator starts over; e.g.
                // References then References marked last give " References", and a following Rules
                // package restarts it as " Rules".
                if (clearPhaseStatements)
                {
                    clearPhaseStatements = !clearPhaseStatements;
                    phaseStatements = StatementClass.Unassigned;
                }
                phaseStatements |= info.StatementsClasses;
                this.DateTime = DateTimeOffset.UtcNow;
                this.packageInfo = info;
                this.LastInPhase = last;
                // Remembers whether this package closed the phase, for the next constructor.
                clearPhaseStatements = last;
            }

            /// <summary>
            /// Builds a string with a leading space before each set flag name, in Enum.GetValues
            /// order; the zero value is skipped because HasFlag is true for it on any value.
            /// </summary>
            private string FlagsToString(Enum enumm)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Enum e in Enum.GetValues(enumm.GetType()))
                {
                    if ((int)((StatementClass)(object)e) == 0) continue;
                    if (enumm.HasFlag(e)) sb.AppendFormat(" {0}", Enum.GetName(typeof(StatementClass), e));
                }
                return sb.ToString();
            }

        }

        public class LogEventArg : EventArgs
        {
            public string Message { get; private set; }
            public DateTimeOffset DateTime { get; private set; }

            public int Npacks { get; private set; }

            /// <summary>
            /// True only when a positive package count was passed to the third constructor.
            /// </summary>
            public bool IsNpackInfo
            {
                get
                {
                    if (this.Npacks > 0)
                        return true;
                    else
                        return false;
                }
            }

            public bool IsLastMessage { get; private set; }

            public LogEventArg(string message)
            {
                this.Message = message;
                this.DateTime = DateTimeOffset.UtcNow;
                this.Npacks = 0;
            }

            /// <summary>
            /// Only this constructor sets IsLastMessage; the others leave it false.
            /// </summary>
            public LogEventArg(string message, bool IsLastMessage)
            {
                this.Message = message;
                this.DateTime = DateTimeOffset.UtcNow;
                this.Npacks = 0;
                this.IsLastMessage = IsLastMessage;
            }

            public LogEventArg(string message, int allPacks)
            {
                this.Message = message;
                this.DateTime = DateTimeOffset.UtcNow;
                this.Npacks = allPacks;
            }
        }
    }
}
