/*
 * Keeps the configuration of one keyspace, named by dbName, as a row of its database_configuration
 * table and exposes each setting as a property. The constructor reads that row without throwing;
 * it inserts a row of defaults when none exists, and otherwise adds any columns the table lacks,
 * fills them with defaults and rejects a second namespace. Every getter queries the row again
 * through getConfigLine. Every setter reads the row, changes one field and re-inserts the whole
 * row, which in Cassandra overwrites the row with the same primary key. getDatabaseConfiguration
 * and changeDatabaseConfiguration translate between ConfigurationEntry values and these
 * properties, and Dispose releases the session.
 */
using CassandraUtils.CommonTables;
using Cassandra;
using Cassandra.Data.Linq;
using Lordario.Configuration;
using Lordario.BackendConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CassandraUtils
{
  public class CassandraConfigurationManager : ConfigurationManager, IDisposable
  {
    private Session session;
    private string dbName;
    /// <summary>
    /// Source of every default value; it is built in the constructor, so setDefaultValue and the
    /// default-row insert can only run after that point.
    /// </summary>
    private DefaultValue dfltVal;
    /// <summary>
    /// Reassigned by every getConfigLine call; each setter calls getConfigLine first, so it inserts
    /// into the table just looked up.
    /// </summary>
    private Table<database_configuration> confTable;

    /// <summary>
    /// graphdb defaults to inmemory; a null or empty default_namespace skips the namespace check
    /// for an existing row.
    /// </summary>
    public CassandraConfigurationManager(Session session, string dbName, Version lordarioVersion,
      GraphBackend graphdb = GraphBackend.inmemory, string default_namespace = null)
    {
      this.session = session;
      this.dbName = dbName;

      // Passing false makes a missing row come back as null instead of an exception, which the
      // branch below relies on.
      database_configuration result = getConfigLine(false);

      // gets the default values of each parameter defined in the configuration.
      dfltVal = new DefaultValue(lordarioVersion, default_namespace, graphdb);

      // A null result means the keyspace's table has no configuration row yet.
      if (result == null)
      {
        // if no configuration line exists for the dbName given, create one with default parameters.
        Table<database_configuration> table = session.GetTable<database_configuration>(null, dbName);
        // Each "as bool?" or "as int?" followed by .Value throws InvalidOperationException if
        // DefaultValue returns a value of another type for that entry.
        var dbConfig = new database_configuration
        {
          default_namespace = dfltVal.getDefaultValue(ConfigurationEntry.default_namespace) as string,
          public_endpoint = (dfltVal.getDefaultValue(ConfigurationEntry.public_endpoint) as bool?).Value,
          check_integrity_constraints = (dfltVal.getDefaultValue(ConfigurationEntry.check_integrity_constraints) as bool?).Value,
          reasoning_profile = dfltVal.getDefaultValue(ConfigurationEntry.reasoning_profile) as string,
          reasoning_radius = (dfltVal.getDefaultValue(ConfigurationEntry.reasoning_radius) as int?).Value,
          breaking_change_radius = (dfltVal.getDefaultValue(ConfigurationEntry.breaking_change_radius) as int?).Value,
          database_version = dfltVal.getDefaultValue(ConfigurationEntry.database_version) as string,
          graph_database = dfltVal.getDefaultValue(ConfigurationEntry.graph_database) as string,
          cache_enabled = (dfltVal.getDefaultValue(ConfigurationEntry.cache_enabled) as bool?).Value,
          cache_database = dfltVal.getDefaultValue(ConfigurationEntry.cache_database) as string,
          namespace_modularization_enabled = (dfltVal.getDefaultValue(ConfigurationEntry.namespace_modularization_enabled) as bool?).Value,
          domain_range_materialization = (dfltVal.getDefaultValue(ConfigurationEntry.domain_range_materialization) as bool?).Value
        };
        table.Insert(dbConfig).Execute();
      }
      else
      {
        // Column names come from cluster metadata for the table database_configuration in the
        // keyspace dbName.
        TableColumn[] tblCol = session.Cluster.Metadata.GetTable(dbName, "database_configuration").TableColumns;
        // Example: with 12 ConfigurationEntry values and a table of 10 columns, the counts differ
        // and the two missing columns are added.
        if (tblCol.Count() != Enum.GetValues(typeof(ConfigurationEntry)).Length)
        {
          // if the number of columns in cassandra is less than the number of parameters defined for Lordario,
          // then the missing columns (parameters added in the current version) are added with their default values.
          // Note that the number of columns is never greater than the number of parameters defined for Lordario.
          UpdateColumnWithDefaultValues(tblCol);
        }
        // Example: a row stored with namespace "a" and a caller passing "b" throws; passing null
        // or "a" does not.
        if (!string.IsNullOrEmpty(default_namespace) && default_namespace != result.default_namespace)
        {
          throw new Exception("Only one namespace per dbName is allowed. The namespace associated with "
            + dbName + " is already stored and equal to " + result.default_namespace 
            +". Try dropping the dbName and creating it again.");
        }
      }
    }

    /// <summary>
    /// Compares the table's column names with the public field names of database_configuration, so
    /// every field name must equal its column name for this to find the right gaps.
    /// </summary>
    private void UpdateColumnWithDefaultValues(TableColumn[] tblCol)
    {
      // List of columns that already exist in Cassandra
      var presentColumns = new List<string>();
      foreach (TableColumn col in tblCol)
      {
        presentColumns.Add(col.Name);
      }

      // List of columns that are missing in Cassandra and need to be added.
      var columnsToAdd = new List<string>();

      // Reflection returns the public fields of the mapped row type; each one absent from the
      // table becomes a new column.
      foreach (FieldInfo field in (new database_configuration()).GetType().GetFields())
      {
        if (!presentColumns.Contains(field.Name))
        {
          columnsToAdd.Add(field.Name);
          // Builds ALTER TABLE "keyspace".database_configuration ADD name type, doubling any quote
          // in the keyspace name so it stays one quoted identifier; CqlQuery throws for a field it
          // has no type for.
          string cql = "ALTER TABLE \"" + dbName.Replace("\"", "\"\"") + "\"." + (new database_configuration()).GetType().Name + " " + CqlQuery(field.Name);
          SimpleStatement query = new SimpleStatement(cql);
          // Each ALTER runs at once, so if a later field throws, the columns already added stay in
          // the table.
          session.Execute(query);
        }
      }

      // Add default values for all changed columns
      foreach (string col in columnsToAdd)
      {
        // Defaults are written only after all ALTER statements, since each setter re-inserts the
        // whole row, including every new column.
        setDefaultValue(col);
      }
    }

    // add new columns when new configurations are defined. Do so in the CqlQuery and setDefaultValue.

    private string CqlQuery(string col)
    {
      // Maps a field name to the CQL clause that adds it with its column type; any new field in
      // database_configuration needs a case here and in setDefaultValue.
      switch(col)
      {
      case "default_namespace":
        return "ADD " + col + " varchar";
      case "public_endpoint":
        return "ADD " + col + " boolean";
      case "reasoning_profile":
        return "ADD " + col + " varchar";
      case "reasoning_radius":
        return "ADD " + col + " int";
      case "breaking_change_radius":
        return "ADD " + col + " int";
      case "check_integrity_constraints":
        return "ADD " + col + " boolean";
      case "database_version":
        return "ADD " + col + " varchar";
      case "graph_database":
        return "ADD " + col + " varchar";
      case "cache_enabled":
        return "ADD " + col + " boolean";
      case "cache_database":
        return"ADD " + col + " varchar";
      case "namespace_modularization_enabled":
        return "ADD " + col + " boolean";
      case "domain_range_materialization":
        return "ADD " + col + " boolean";
      default:
        throw new Exception("The column " + col + " was removed in the current Lordario version, cannot use this database version.");
      }
    }

    /// <summary>
    /// Writes the default through the matching property setter, so each missing column costs one
    /// read and one full-row insert.
    /// </summary>
    private void setDefaultValue(string col)
    {
      switch (col)
      {
      case "default_namespace":
        DefaultNamespace = dfltVal.getDefaultValue(ConfigurationEntry.default_namespace) as string;
        break;
      case "public_endpoint":
        IsSPARQLEndpointPublic = (dfltVal.getDefaultValue(ConfigurationEntry.public_endpoint) as bool?).Value;
        break;
      case "reasoning_profile":
        ReasoningProfile = dfltVal.getDefaultValue(ConfigurationEntry.reasoning_profile) as string;
        break;
      case "reasoning_radius":
        ReasoningRadius = (dfltVal.getDefaultValue(ConfigurationEntry.reasoning_radius) as int?).Value;
        break;
      case "breaking_change_radius":
        BreakingChangeRadius = (dfltVal.getDefaultValue(ConfigurationEntry.breaking_change_radius) as int?).Value;
        break;
      case "check_integrity_constraints":
        CheckIntegrityConstraints = (dfltVal.getDefaultValue(ConfigurationEntry.check_integrity_constraints) as bool?).Value;
        break;
      case "database_version":
        DatabaseVersion = dfltVal.getDefaultValue(ConfigurationEntry.database_version) as string;
        break;
      case "graph_database":
        GraphBackend _gb;
        // Parsed ignoring case, so a stored default such as "inmemory" or "InMemory" gives the
        // same enum value.
        if (!Enum.TryParse<GraphBackend>(dfltVal.getDefaultValue(ConfigurationEntry.graph_database) as string, true, out _gb))
        {
          throw new Exception("Could not parse the graph database type given.");
        }
        GraphDatabase = _gb;
        break;
      case "cache_enabled":
        CacheEnabled = (dfltVal.getDefaultValue(ConfigurationEntry.cache_enabled) as bool?).Value;
        break;
      case "cache_database":
        CacheBackend _cb;
        if (!Enum.TryParse<CacheBackend>(dfltVal.getDefaultValue(ConfigurationEntry.cache_database) as string, true, out _cb))
        {
          throw new Exception("Could not parse the cache database type given.");
        }
        CacheDatabase = _cb;
        break;
      case "domain_range_materialization":
        DomainAndRangeMaterialization = (dfltVal.getDefaultValue(ConfigurationEntry.domain_range_materialization) as bool?).Value;
        break;
      case "namespace_modularization_enabled":
        NamespaceModularizationEnabled = (dfltVal.getDefaultValue(ConfigurationEntry.namespace_modularization_enabled) as bool?).Value;
        break;
      default:
        throw new Exception("The column " + col + " was removed in the current Lordario version, cannot use this database version.");
      }
    }

    #region Configuration Gets and Sets

    public string DatabaseVersion
    {
      get
      {
        // Reads the row afresh on each access and throws if no row exists.
        return getConfigLine().database_version;
      }
      // Only setDefaultValue writes this value through the setter.
      private set
      {
        var configLine = getConfigLine();
        configLine.database_version = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public GraphBackend GraphDatabase
    {
      get
      {
        GraphBackend _gb;
        // The column holds the enum name as a string and is parsed ignoring case.
        if (!Enum.TryParse<GraphBackend>(getConfigLine().graph_database.ToString(), true, out _gb))
        {
          throw new Exception("Could not parse the graph database type from Cassandra.");
        }
        return _gb;
      }
      private set
      {
        var configLine = getConfigLine();
        // Stored as the enum's name, which the getter parses back.
        configLine.graph_database = value.ToString();
        confTable.Insert(configLine).Execute();
      }
    }

    public CacheBackend CacheDatabase
    {
      get
      {
         CacheBackend _cb;
        if (!Enum.TryParse<CacheBackend>(getConfigLine().cache_database.ToString(), true, out _cb))
        {
          throw new Exception("Could not parse the cache database type from Cassandra.");
        }
        return _cb;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.cache_database = value.ToString();
        confTable.Insert(configLine).Execute();
      }
    }

    public string DefaultNamespace
    {
      get
      {
        return getConfigLine().default_namespace;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.default_namespace = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public string ReasoningProfile
    {
      get
      {
        ReasoningConfiguration _res;
        // Returns the enum's own spelling, so a stored "none" comes back as "NONE".
        if (!Enum.TryParse<ReasoningConfiguration>(getConfigLine().reasoning_profile, true, out _res))
        {
          throw new Exception("Could not parse the reasoning mode from Cassandra!.");
        }
        return _res.ToString();
      }
      set
      {
        // The string is written as given and is only parsed when read.
        var configLine = getConfigLine();
        configLine.reasoning_profile = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public ReasoningConfiguration ReasoningProfileEnum
    {
      get
      {
        ReasoningConfiguration _res;
        // Same parse as ReasoningProfile, but returns the enum value itself.
        if (!Enum.TryParse<Lordario.Configuration.ReasoningConfiguration>
          (getConfigLine().reasoning_profile, true, out _res))
        {
          throw new Exception("Could not parse the reasoning mode from Cassandra!.");
        }
        return _res;
      }
    }

    public ReasoningMode ReasoningModeTBox
    {
      get
      {
        ReasoningConfiguration _res;
        if (!Enum.TryParse<Lordario.Configuration.ReasoningConfiguration>
          (getConfigLine().reasoning_profile, true, out _res))
        {
          throw new Exception("Could not parse the reasoning mode from Cassandra!.");
        }
        // For TBox reasoning both NONE and BOTH map to ReasoningMode.NONE; any other profile
        // throws.
        switch (_res)
        {
          case ReasoningConfiguration.NONE:
            return ReasoningMode.NONE;
          case ReasoningConfiguration.BOTH:
            return ReasoningMode.NONE;
          default:
            throw new Exception("No TBox reasoning mode defined for " + _res.ToString());
        }
      }
    }

    public ReasoningMode ReasoningModeABox
    {
      get
      {
        ReasoningConfiguration _res;
        if (!Enum.TryParse<Lordario.Configuration.ReasoningConfiguration>
          (getConfigLine().reasoning_profile, true, out _res))
        {
          throw new Exception("Could not parse the reasoning mode from Cassandra!.");
        }
        // For ABox reasoning NONE maps to NONE and BOTH to LIMITED; any other profile throws.
        switch (_res)
        {
          case ReasoningConfiguration.NONE:
            return ReasoningMode.NONE;
          case ReasoningConfiguration.BOTH:
            return ReasoningMode.LIMITED;
          default:
            throw new Exception("No TBox reasoning mode defined for " + _res.ToString());
        }
      }
    }

    public bool IsSPARQLEndpointPublic
    {
      get
      {
        return getConfigLine().public_endpoint;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.public_endpoint = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public int ReasoningRadius
    {
      get
      {
        return getConfigLine().reasoning_radius;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.reasoning_radius = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public int BreakingChangeRadius
    {
      get
      {
        return getConfigLine().breaking_change_radius;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.breaking_change_radius = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public bool CheckIntegrityConstraints
    {
      get
      {
        return getConfigLine().check_integrity_constraints;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.check_integrity_constraints = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public bool CacheEnabled
    {
      get
      {
        return getConfigLine().cache_enabled;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.cache_enabled = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public bool DomainAndRangeMaterialization
    {
      get
      {
        return getConfigLine().domain_range_materialization;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.domain_range_materialization = value;
        confTable.Insert(configLine).Execute();
      }
    }

    public bool NamespaceModularizationEnabled
    {
      get
      {
        return getConfigLine().namespace_modularization_enabled;
      }
      set
      {
        var configLine = getConfigLine();
        configLine.namespace_modularization_enabled = value;
        confTable.Insert(configLine).Execute();
      }
    }

    #endregion Configuration Gets and Sets

    /// <summary>
    /// Every property access goes through here, so each read or write issues its own query against
    /// the keyspace's table.
    /// </summary>
    private database_configuration getConfigLine(bool throwException = true)
    {
      // Refreshes the shared confTable field that the setters insert into.
      confTable = session.GetTable<database_configuration>(null, dbName);
      // Both operands are bools, so the non-short-circuit & gives the same result as &&.
      if (confTable == null & throwException)
      {
        throw new Exception("No configuration for " + dbName + " is defined.");
      }

      if (confTable == null) return null;
      // Reads only the first row; an empty table gives null, which throws unless throwException is
      // false.
      database_configuration result = confTable.FirstOrDefault().Execute();
      if (result == null & throwException)
      {
        throw new Exception("No configuration for " + dbName + " is defined.");
      }
      return result;
    }

    /// <summary>
    /// Reads every ConfigurationEntry through its property and returns its value as a string, one
    /// query per entry.
    /// </summary>
    public Dictionary<ConfigurationEntry, string> getDatabaseConfiguration()
    {
      var config = new Dictionary<ConfigurationEntry, string>();
      foreach (string param in Enum.GetNames(typeof(ConfigurationEntry)))
      {
        // The name comes from Enum.GetNames, so this parse succeeds for every entry.
        ConfigurationEntry _param; Enum.TryParse<ConfigurationEntry>(param, true, out _param);
        switch (_param)
        {
          case ConfigurationEntry.database_version:
            config.Add(_param, DatabaseVersion);
            break;
          case ConfigurationEntry.default_namespace:
            config.Add(_param, DefaultNamespace);
            break;
          case ConfigurationEntry.check_integrity_constraints:
            config.Add(_param, CheckIntegrityConstraints.ToString());
            break;
          case ConfigurationEntry.public_endpoint:
            config.Add(_param, IsSPARQLEndpointPublic.ToString());
            break;
          case ConfigurationEntry.reasoning_profile:
            config.Add(_param, ReasoningProfile.ToString());
            break;
          case ConfigurationEntry.reasoning_radius:
            config.Add(_param, ReasoningRadius.ToString());
            break;
          case ConfigurationEntry.breaking_change_radius:
            config.Add(_param, BreakingChangeRadius.ToString());
            break;
          case ConfigurationEntry.graph_database:
            config.Add(_param, GraphDatabase.ToString());
            break;
          case ConfigurationEntry.cache_enabled:
            config.Add(_param, CacheEnabled.ToString());
            break;
          case ConfigurationEntry.cache_database:
            config.Add(_param, CacheDatabase.ToString());
            break;
          case ConfigurationEntry.namespace_modularization_enabled:
            config.Add(_param, NamespaceModularizationEnabled.ToString());
            break;
          case ConfigurationEntry.domain_range_materialization:
            config.Add(_param, DomainAndRangeMaterialization.ToString());
            break;
          default:
            // Reached only by an entry with no case here, which makes the whole call throw.
            throw new Exception("Unkown configuration");
        }
      }
      return config;
    }

    /// <summary>
    /// Applies changes in dictionary order, each as its own row insert, so a failing entry leaves
    /// the earlier ones already saved.
    /// </summary>
    public void changeDatabaseConfiguration(Dictionary<ConfigurationEntry, object> configToChange)
    {
      foreach (var conf in configToChange)
      {
        // database_version, default_namespace and graph_database have no case and throw through
        // the default branch.
        switch (conf.Key)
        {
          case ConfigurationEntry.check_integrity_constraints:
            // The value must be a boxed bool; any other type makes the as-cast null and .Value
            // throw InvalidOperationException.
            CheckIntegrityConstraints = (conf.Value as bool?).Value;
            break;
          case ConfigurationEntry.public_endpoint:
            IsSPARQLEndpointPublic = (conf.Value as bool?).Value;
            break;
          case ConfigurationEntry.reasoning_profile:
            ReasoningProfile = conf.Value as string;
            break;
          case ConfigurationEntry.reasoning_radius:
            // The value must be a boxed int; a long or string here makes .Value throw.
            ReasoningRadius = (conf.Value as int?).Value;
            break;
          case ConfigurationEntry.breaking_change_radius:
            BreakingChangeRadius = (conf.Value as int?).Value;
            break;
          case ConfigurationEntry.cache_enabled:
            CacheEnabled = (conf.Value as bool?).Value;
            break;
          case ConfigurationEntry.cache_database:
            CacheBackend _cb;
            // Parses the value's string form case-sensitively, so an enum value or its exact name
            // is accepted while a differently cased name is rejected.
            if (!Enum.TryParse<CacheBackend>(conf.Value.ToString(), out _cb))
            {
              throw new Exception("No graph backend named: " + conf.Value + " is known.");
            }
            CacheDatabase = _cb;
            break;
          case ConfigurationEntry.namespace_modularization_enabled:
            NamespaceModularizationEnabled = (conf.Value as bool?).Value;
            break;
          case ConfigurationEntry.domain_range_materialization:
            DomainAndRangeMaterialization = (conf.Value as bool?).Value;
            break;
          default:
            throw new Exception("Cannot configure property " + conf.Key);
        }
      }
    }

    #region IDisposable

    /// <summary>
    /// Disposes the session given to the constructor, so the caller must not use that session
    /// afterward.
    /// </summary>
    public void Dispose()
    {
      if (session != null && !session.IsDisposed)
      {
        session.Dispose();
      }
    }

    #endregion IDisposable
  }
}
