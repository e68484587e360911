/*
 * Plain field-only classes describe rows of Cassandra tables, each tagged with the LordarioTable
 * attribute and mapped through the driver's PartitionKey and ClusteringKey attributes. Several
 * tables share key layouts, and modularizer declares one row shape for two table names.
 */
using Cassandra;
using CassandraUtils;
using Cassandra.Data.Linq;
using System.Numerics;
using System.Collections.Generic;
using System;

namespace Lordario.Splitting.Cassandra
{
    #region Cassandra tables
    /// <summary>
    /// One partition per expression, one row per kind, each holding a list of elements; annotations
    /// uses the same layout.
    /// </summary>
    [LordarioTable]
    public class knowledge_by_sentence
    {
        [PartitionKey(0)]
        public string expression;
        [ClusteringKey(1)]
        public string kind;
        public List<string> elements;
    }

    /// <summary>
    /// Partitioned by symbol and clustered by kind then expression, so one partition holds all of a
    /// symbol's expressions, grouped by kind.
    /// </summary>
    [LordarioTable]
    public class knowledge
    {
        [PartitionKey(0)]
        public string symbol;
        [ClusteringKey(1)]
        public string kind;
        [ClusteringKey(2)]
        public string expression;
    }

    [LordarioTable]
    public class annotations
    {
        [PartitionKey(0)]
        public string expression;
        [ClusteringKey(1)]
        public string kind;
        public List<string> elements;
    }
    
    [LordarioTable]
    public class bulk_phase2_mark
    {
        [PartitionKey(0)]
        public string symbol;
        [ClusteringKey(1)]
        public bool valid;
    }
    
    /// <summary>
    /// ns and symbol together form a composite partition key; rows within it are ordered by
    /// expression, then loci.
    /// </summary>
    [LordarioTable("mod_top"), LordarioTable("mod_bot")]
    public class modularizer
    {
        [PartitionKey(1)]
        public string ns;
        [PartitionKey(2)]
        public string symbol;
        [ClusteringKey(1)]
        public string expression;
        [ClusteringKey(2)]
        public string loci;
        public int num_loci;
    }
    
    [LordarioTable]
    public class module_lock
    {
        [PartitionKey(0)]
        public string symbol;
        public Guid ackID;
    }
    #endregion
}
