using Lordario.Configuration;
using Lordario.BackendConfiguration;
using CassandraUtils.CommonTables;
using Cassandra;
using Cassandra.Data.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CassandraUtils
{
  /// <summary>
  /// Reads, checks, saves and resets the per-backend cache settings kept in
  /// cache_backend_configuration, with one row per cache_type.
  /// </summary>
  public class CacheConfigurationManager : BackendConfigurationManager
  {
    private Session session;
    private List<string> inMemoryConfigurableProperties = new List<string>() {"maximumMemoryPercentage"};
    private List<string> cassandraConfigurableProperties = new List<string>() { "maximumMemoryPercentage", "contactPoints" };

    /// <summary>
    /// The contact points given here become the cassandra default. The other constructor leaves
    /// defaultContactPoints as the base class sets it.
    /// </summary>
    public CacheConfigurationManager(Session session, string[] cassandraContactPoints)
    {
      this.session = session;
      this.defaultContactPoints = cassandraContactPoints.ToList();
    }

    public CacheConfigurationManager(Session session)
    {
      this.session = session;
    }

    public Dictionary<string, object> GetDatabaseConfigurationOrDefault(CacheBackend cacheDb)
    {
      var config = new Dictionary<string, object>();

      return GetStoredConfigurationOrDefault(cacheDb);
    }

    /// <summary>
    /// Missing, empty or whitespace-only stored strings all give the full default configuration for
    /// the backend.
    /// </summary>
    private Dictionary<string,object> GetStoredConfigurationOrDefault(CacheBackend cacheDb)
    {
      var config = new Dictionary<string, object>();
      var confString = "";

      // get the configuration string saved in cassandra
      var cacheConfTable = session.GetTable<cache_backend_configuration>();
      var result = cacheConfTable.Execute().ToList();

      if (result.Count() > 0)
      {
        // get the stored configuration string for the cacheDb under examination, or an empty string if nothing is stored.
        for (int i = 0; i < result.Count(); i++)
        {
          CacheBackend _cb;
          // This parse is case-sensitive, so a row whose cache_type differs only in case is
          // skipped.
          if (Enum.TryParse<CacheBackend>(result[i].cache_type, out _cb) && _cb == cacheDb)
          {
            confString = result[i].commaSeparatedConfiguration;
            break;
          }
        }
      }

      if (!string.IsNullOrWhiteSpace(confString))
      {
        //fill the config dictionary with the values stored.
        foreach (var conf in confString.Split(','))
        {
          var key = "";
          var value = parseJsonValues(conf, ref key);
          config.Add(key, value);
        }
      }

      // get unset and invalid configurations, and set default values.
      config = checkConfigurationOrGetDefault(cacheDb, config);

      return config;
    }

    /// <summary>
    /// A backend not listed here gets an empty list, which means nothing is configurable and
    /// nothing gets validated.
    /// </summary>
    private List<string> GetConfigurableProperties(CacheBackend graphDb)
    {
      var GetConfigurableList = new List<string>();

      switch (graphDb)
      {
        case CacheBackend.inmemory:
          GetConfigurableList = inMemoryConfigurableProperties;
          break;
        case CacheBackend.cassandra:
          GetConfigurableList = cassandraConfigurableProperties;
          break;
      }

      return GetConfigurableList;
    }

    #region Configuration Defaults

    /// <summary>
    /// A new dictionary is built on every access, so callers can change what they get without
    /// affecting later calls.
    /// </summary>
    public Dictionary<CacheBackend, Dictionary<string, object>> DefaultConfigurations
    {
      get
      {
        var configs = new Dictionary<CacheBackend, Dictionary<string, object>>();

        // in-memory configuration
        var inMemoryConfig = new Dictionary<string, object>();
        inMemoryConfig.Add("maximumMemoryPercentage", 40);
        configs.Add(CacheBackend.inmemory, inMemoryConfig);

        // cassandra configuration
        var cassandraConfig = new Dictionary<string, object>();
        cassandraConfig.Add("contactPoints", defaultContactPoints);
        cassandraConfig.Add("maximumMemoryPercentage", 40);
        configs.Add(CacheBackend.cassandra, cassandraConfig);

        return configs;
      }
    }

    #endregion Configuration Defaults

    private Dictionary<string, object> checkConfigurationOrGetDefault(CacheBackend cacheDb,
      Dictionary<string, object> configuration)
    {
      if (!DefaultConfigurations.ContainsKey(cacheDb))
      {
        throw new Exception("The cache database " + cacheDb.ToString() + " cannot be configured.");
      }

      var validConfig = new Dictionary<string, object>();

      // if no configuration is set, return the default configuration
      if (configuration.Count() == 0)
      {
        // The defaults are returned without validation, unlike the stored values below.
        return DefaultConfigurations[cacheDb];
      }

      //check if the configurations are valid and in case fill the missing ones with a default value.
      foreach (var conf in GetConfigurableProperties(cacheDb))
      {
        object value;
        if (!configuration.ContainsKey(conf))
        {
          // the configuration field is not filled, fill it with a default value
          value = DefaultConfigurations[cacheDb][conf];
        }
        else
        {
          // the configuration field is filled, check that it is ok.
          value = configuration[conf];
        }

        validateProperties(conf, value);

        // configuration is ok, proceed to the next field.
        validConfig.Add(conf, value);
      }

      return validConfig;
    }

    public void checkAndSaveConfiguration(CacheBackend cacheDb, Dictionary<string, object> config)
    {
      if (config.Count() == 0)
      {
        throw new Exception("Cannot save an empty configuration.");
      }

      bool saveConf = false;
      var GetConfigurableList = GetConfigurableProperties(cacheDb);
      // This is read before the loop, so the comparison is made against stored values with
      // defaults filled in.
      var StoredConfiguration = GetStoredConfigurationOrDefault(cacheDb);

      foreach (var c in config)
      {
        validateProperties(c.Key, c.Value);

        //check that the key is in agreement with the database type
        if (!GetConfigurableList.Contains(c.Key))
        {
          var txt = "You cannot set the property " + c.Key + " for the cache database " + cacheDb
            + ".\n The configurable properties for this cache database are:";
          foreach (var valProp in GetConfigurableList)
          {
            txt += valProp + "\n";
          }
          throw new Exception(txt);
        }

        // check that something new is filled in.
        if (StoredConfiguration.ContainsKey(c.Key))
        {
          // Values that are not string lists, such as the int percentage, are compared by their
          // string form.
          if (!(StoredConfiguration[c.Key] is List<string>) &&
            (!StoredConfiguration[c.Key].ToString().Equals(c.Value.ToString())))
          {
            // the configuration entry stored and the new one are differnt, save this configuration.
            saveConf = true;
          }
          else if (StoredConfiguration[c.Key] is List<string>)
          {
            // the configuration entry is a list of string, check if everything in the list is equal
            var storedConfList = StoredConfiguration[c.Key] as List<string>;
            // Both new entries missing from the stored list and stored entries removed from the new
            // list count as a change.
            if (storedConfList.Any(s => !(c.Value as List<string>).Contains(s)))
            {
              saveConf = true;
            }
            foreach (var l in (c.Value as List<string>))
            {
              if (!storedConfList.Contains(l))
              {
                // if at least one element in the new list is different from the elements saved, save this configuration
                saveConf = true;
                break;
              }
            }
          }
        }
        else
        {
          //there are new configuration to save. In this point this case should not happen.
          saveConf = true;
        }

      }

      // save the configuration in cassandra.
      if (!saveConf)
      {
        throw new Exception("Nothing new to save.");
      }
      var configurationTable = session.GetTable<cache_backend_configuration>();
      // The insert replaces the whole stored string with only the keys in config. Keys that are
      // not given fall back to defaults on the next read.
      var cassConfig = new cache_backend_configuration
      {
        cache_type = cacheDb.ToString(),
        commaSeparatedConfiguration = commaSeparatedConf(config)
      };
      configurationTable.Insert(cassConfig).Execute();
    }

    public void ResetConfiguration(CacheBackend cacheDb)
    {
      var confString = "";

      // get the configuration string saved in cassandra
      var cacheConfTable = session.GetTable<cache_backend_configuration>();
      var result = cacheConfTable.Execute().ToList();
      if (result.Count() > 0)
      {
        // get the stored configuration string for the cacheDb under examination, or an empty string if nothing is stored.
        for (int i = 0; i < result.Count(); i++)
        {
          CacheBackend _cb;
          if (Enum.TryParse<CacheBackend>(result[i].cache_type, out _cb) && _cb == cacheDb)
          {
            confString = result[i].commaSeparatedConfiguration;
            break;
          }
        }
      }

      // When no row exists, nothing is deleted and no exception is raised.
      if (!string.IsNullOrEmpty(confString))
      {
        // Delete from the table the configuration for the cacheDb under examination.
        cacheConfTable
          .Where(x => x.cache_type == cacheDb.ToString())
          .Delete()
          .Execute();
      }
    }
  }
}
