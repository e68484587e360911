using System.Collections.Generic;

namespace Lordario.Configuration
{
    /// <summary>
    /// Settings of one database, as its callers read and change them.
    /// </summary>
    public interface ConfigurationManager
    {
        string DefaultNamespace { get; }
        GraphBackend GraphDatabase { get; }
        bool IsSPARQLEndpointPublic { get; set; }
        Dictionary<ConfigurationEntry, string> getDatabaseConfiguration();
        void changeDatabaseConfiguration(Dictionary<ConfigurationEntry, object> configToChange);
    }

    /// <summary>
    /// Callers spell some backends two ways; both names stand for the same value.
    /// </summary>
    public enum GraphBackend
    {
        None = 0,
        inmemory = 1,
        InMemory = inmemory,
        CUMULUS = 2,
        TITAN = 3,
        VIRTUOSO = 4,
        Virtuoso = VIRTUOSO,
        gstore_v0_8_1 = 5
    }

    public enum CacheBackend
    {
        inmemory = 0,
        InMemory = inmemory,
        cassandra = 1,
        Cassandra = cassandra
    }

    /// <summary>
    /// One entry per column of database_configuration.
    /// </summary>
    public enum ConfigurationEntry
    {
        default_namespace,
        public_endpoint,
        reasoning_profile,
        reasoning_radius,
        breaking_change_radius,
        check_integrity_constraints,
        database_version,
        graph_database,
        cache_enabled,
        cache_database,
        namespace_modularization_enabled,
        domain_range_materialization
    }

    public enum ReasoningConfiguration
    {
        NONE,
        BOTH,
        // the reasoning profiles the ontology editor (023/025) chooses from
        OWL_RL,
        OWL_RL_PLUS,
        OWLDL,
        Materialization,
        None = NONE
    }

    public enum ReasoningMode
    {
        NONE,
        LIMITED,
        // the modes of the editor's reasoning service
        OWL_RL,
        OWL_RL_PLUS,
        Hermit,
        OwlRlPlus = OWL_RL_PLUS
    }

    /// <summary>
    /// The value a new database starts with for each entry, boxed as the column's type.
    /// </summary>
    public class DefaultValue
    {
        public const string DefaultNamespace = "http://www.ontology.example/testontology.owl#";

        private System.Version version;
        private string defaultNamespace;
        private GraphBackend graphBackend;

        public DefaultValue(System.Version version, string defaultNamespace, GraphBackend graphBackend)
        {
            this.version = version;
            this.defaultNamespace = string.IsNullOrEmpty(defaultNamespace) ? DefaultNamespace : defaultNamespace;
            this.graphBackend = graphBackend;
        }

        public object getDefaultValue(ConfigurationEntry entry)
        {
            switch (entry)
            {
                case ConfigurationEntry.default_namespace:
                    return defaultNamespace;
                case ConfigurationEntry.reasoning_profile:
                    return ReasoningConfiguration.BOTH.ToString();
                case ConfigurationEntry.reasoning_radius:
                case ConfigurationEntry.breaking_change_radius:
                    return 1;
                case ConfigurationEntry.database_version:
                    return version.ToString();
                case ConfigurationEntry.graph_database:
                    return graphBackend.ToString();
                case ConfigurationEntry.cache_database:
                    return CacheBackend.inmemory.ToString();
                default:
                    // public_endpoint, check_integrity_constraints, cache_enabled,
                    // namespace_modularization_enabled and domain_range_materialization start off.
                    return false;
            }
        }
    }
}
