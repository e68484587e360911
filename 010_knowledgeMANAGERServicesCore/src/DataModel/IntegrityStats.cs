/*
 * Holds totals for a set of test runs (tests, passed, failed and execution time) and three
 * per-date counts keyed by DateTime.
 */
using System;
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class IntegrityStats
    {
        public int TotalTests
        {
            get;
            set;
        }

        public TimeSpan TotalExecutionTime
        {
            get;
            set;
        }

        public int TotalFailedTests
        {
            get;
            set;
        }

        public int TotalPassedTests
        {
            get;
            set;
        }

        /// <summary>
        /// The three by-date dictionaries have no initializer, so they stay null until a caller
        /// assigns them.
        /// </summary>
        public Dictionary<DateTime, int> PassedTestByDate 
        {
            get;
            set;
        }

        public Dictionary<DateTime, int> FailedTestByDate
        {
            get;
            set;
        }

        public Dictionary<DateTime, int> TotalTestsByDate
         {
            get;
            set;
        }
    }
}
