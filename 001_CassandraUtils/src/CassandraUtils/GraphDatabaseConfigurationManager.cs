using Cassandra;
using CassandraUtils.CommonTables;
using Lordario.BackendConfiguration;
using Lordario.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using Cassandra.Data.Linq;

namespace CassandraUtils
{
    /// <summary>
    /// This class manages the configuration of the available graph databases.
    /// For the moment Virtuoso and Titan are configurable. Cumulus is not
    /// because it doesn't really support configurable options.
    /// </summary>
    public class GraphDatabaseConfigurationManager : BackendConfigurationManager
    {

        //properties
        Cassandra.Session session;
        /// <summary>
        /// Each list names the only keys a backend accepts; checkAndSaveConfiguration rejects any
        /// other key and checkConfigurationOrGetDefault keeps only these when reading.
        /// </summary>
        List<String> virtuosoConfigurableProperties = new List<String>() { "port", "contactPoints", "username", "password" };

        List<String> oracleConfigurableProperties = new List<String>() { "port", "contactPoints", "username", "password" };

        List<String> titanConfigurableProperties = new List<String>() { "contactPoints"};

        List<String> cumulusConfigurableProperties = new List<String>() { "contactPoints" };

        /// <summary>
        /// When the cassandra contact points are provided.
        /// </summary>
        public GraphDatabaseConfigurationManager(Cassandra.Session session, String[] cassandraContactPoints)
        {
            this.session = session;
            // Only this constructor sets defaultContactPoints, so defaults built after the other
            // constructor carry whatever the base class holds there.
            defaultContactPoints = cassandraContactPoints.ToList();
        }
        /// <summary>
        /// When the cassandra contact points are not provided.
        /// </summary>
        public GraphDatabaseConfigurationManager(Cassandra.Session session)
        {
            this.session = session;
        }

        /// <summary>
        /// Get the database configuration for a given graph database
        /// </summary>
        public Dictionary<String, Object> GetDatabaseConfigurationOrDefault(GraphBackend graphDb)
        {
            Dictionary<String, Object> configuration = new Dictionary<string, Object>();

            //Cumulus doesn't support configurable options, so it gets an empty configuration.

            if (graphDb == GraphBackend.CUMULUS) return configuration;
            // Any backend other than Virtuoso or Titan throws further down, because
            // DefaultConfigurations has no entry for it.
            return GetStoredConfigurationOrDefault(graphDb);
        }

        /// <summary>
        /// Returns the stored configurations or default if nothing has been stored.
        /// </summary>
        private Dictionary<String, Object> GetStoredConfigurationOrDefault(GraphBackend graphDb)
        {
            Dictionary<String, Object> configuration = new Dictionary<string, Object>();
            String comaSeparatedConfigurationString = "";


            // The whole table is read and filtered here, since stored graphdb_type values are
            // matched by parsing them back to the enum.
            var list = session.GetTable<graph_database_configuration>()
                   .Execute().ToList();

            if (list.Count() > 0)
            {
                for (int i = 0; i < list.Count(); i++)
                {
                    GraphBackend gTemp;
                    // Rows whose graphdb_type does not parse are skipped, not treated as an error.
                    if (Enum.TryParse(list[i].graphdb_type, out gTemp) && gTemp == graphDb)
                    {
                        //now we have the configuration string for this backend, if it exists
                        comaSeparatedConfigurationString = list[i].commaSeparatedConfiguration;
                        break;
                    }
                }
            }

            // A missing row and a blank string both leave the configuration empty, which falls
            // through to the defaults.
            if (!String.IsNullOrWhiteSpace(comaSeparatedConfigurationString))
            {
                // Values are split on every comma, so a value holding a comma of its own is cut
                // into pieces.
                String[] props = comaSeparatedConfigurationString.Split(',');
                foreach (String prop in props)
                {
                    String key = "";

                    // parseJsonValues fills key through the ref argument, and a key seen twice
                    // makes Add throw.
                    var value = parseJsonValues(prop, ref key);
                    configuration.Add(key, value);
                }
            }

            //check if the configuration values are ok, and if not set the default values.
            configuration = checkConfigurationOrGetDefault(graphDb, configuration);

            return configuration;
        }

        /// <summary>
        /// Get the configurable properties for a given graph backend. 
        /// </summary>
        private List<string> GetConfigurableProperties(GraphBackend graphDb)
        {
            List<String> properties = new List<string>();

            // Any backend not listed here gets an empty list, which lets nothing through the save
            // check.
            switch (graphDb)
            {
                case GraphBackend.TITAN: properties = titanConfigurableProperties; break;
                case GraphBackend.VIRTUOSO: properties = virtuosoConfigurableProperties; break;
            }
            return properties;
        }

        /// <summary>
        /// Dictionary that represents the default configurations, for every configurable GraphDb backend.
        /// This is where the defaults should be configured for creating the backend on server startup.
        /// </summary>
        public Dictionary<GraphBackend, Dictionary<string, object>> DefaultConfigurations
        {
            // A new dictionary is built on each read, so callers can change the result without
            // touching later defaults.
            get
            {
                Dictionary<GraphBackend, Dictionary<String, object>> defaultConfigurations = new Dictionary<GraphBackend, Dictionary<string, object>>();

                Dictionary<String, object> defaultVirtuosoConfiguration = new Dictionary<string, object>();
                defaultVirtuosoConfiguration.Add("port", "1111");
                defaultVirtuosoConfiguration.Add("username", "dba");
                defaultVirtuosoConfiguration.Add("password", "dba");
                // The same contact point list object goes into both the Virtuoso and the Titan
                // default.
                defaultVirtuosoConfiguration.Add("contactPoints", defaultContactPoints);
                defaultConfigurations.Add(GraphBackend.VIRTUOSO, defaultVirtuosoConfiguration);

                Dictionary<String, object> defaultTitanConfiguration = new Dictionary<string, object>();
                defaultTitanConfiguration.Add("contactPoints", defaultContactPoints);
                defaultConfigurations.Add(GraphBackend.TITAN, defaultTitanConfiguration);

                return defaultConfigurations;
            }
        }

        /// <summary>
        /// Checks that the configuration that come from Cassandra are ok.
        /// </summary>
        private Dictionary<String, object> checkConfigurationOrGetDefault(GraphBackend graphDb, Dictionary<String, object> configuration)
        {
            // The default table doubles as the list of configurable backends; anything missing
            // from it is rejected here.
            if (!DefaultConfigurations.ContainsKey(graphDb))
            {
                throw new Exception("The graph database " + graphDb.ToString() + " cannot be configured.");
            }

            Dictionary<String, object> correctConfiguration = new Dictionary<string, object>();

            // An empty stored configuration returns the defaults without running them through
            // validation.
            if (configuration.Count() == 0)
            {
                return DefaultConfigurations[graphDb];
            }

            // Stored keys that are not configurable are dropped, and missing ones are filled from
            // the defaults one at a time; e.g. stored {port} for Virtuoso keeps port and takes
            // contactPoints, username and password from the defaults.
            foreach (String confProp in GetConfigurableProperties(graphDb))
            {
                object value;
                if (!configuration.ContainsKey(confProp))
                {
                    value = DefaultConfigurations[graphDb][confProp];
                }
                else
                {
                    value = configuration[confProp];
                }
                // A stored value that fails validation throws instead of being swapped for the
                // default.
                base.validateProperties(confProp, value);

                correctConfiguration.Add(confProp, value);
            }
            return correctConfiguration;

        }

        /// <summary>
        /// Check that the configuration is correct and save it. It will not save a configuration that contains empty values.
        /// If even one configuration wasn't empty this object will be the new configuration.
        /// </summary>
        public void checkAndSaveConfiguration(GraphBackend graphDb, Dictionary<string, object> config)
        {
            if (config.Count() == 0)
            {
                throw new Exception("Cannot save an empty configuration.");
            }

            // Set when at least one key differs from the stored or default value; when it stays
            // false nothing is written.
            bool wasConfigSaved = false;  //flag that check that the new config is different. Otherwise won't save.

            List<string> configurableProperties = GetConfigurableProperties(graphDb); //get configurable properties

            // The comparison is against the effective values, so sending the defaults back
            // unchanged counts as nothing new.
            Dictionary<string, object> existingConfig = GetStoredConfigurationOrDefault(graphDb);  //get existing config

            foreach (KeyValuePair<string, object> pair in config)
            {
                //check the value with type base
                base.validateProperties(pair.Key, pair.Value);

                if (!configurableProperties.Contains(pair.Key))
                {
                    var temp = "You cannot set the property " + pair.Key + " for the graph database " + graphDb + ".\n The configurable properties for this graph database are:" ;
                    foreach (var conf in configurableProperties)
                    {
                        temp += conf + "\n";
                    }

                    throw new Exception(temp);
                }

                //check for new properties
                if (existingConfig.ContainsKey(pair.Key))
                {
                    // For a value that is not a list, such as a string or a port saved as a number,
                    // any difference in its string form counts as a change.
                    if (!(existingConfig[pair.Key] is List<string>) &&
                        !existingConfig[pair.Key].ToString().Equals(pair.Value.ToString()))
                    {
                        wasConfigSaved = true;
                    }
                    else if (existingConfig[pair.Key] is List<string>)
                    {
                        // For a list, entries added or removed both count as a change. A new value
                        // that is not a List<string> makes currentValueAsList null and the check throws.
                        List<string> oldValueAsList = (existingConfig[pair.Key] as List<string>);
                        List<string> currentValueAsList = (pair.Value as List<string>);

                        if (oldValueAsList.Any(v => !currentValueAsList.Contains(v)))
                        {
                            wasConfigSaved = true;
                        }

                        foreach (string value in currentValueAsList)
                        {
                            if (!oldValueAsList.Contains(value))
                            {
                                wasConfigSaved = true;
                                break;  //no need to continue if one new value is found
                            }
                        }
                    }

                }
                else //if property didn't exist it is new.
                {
                    wasConfigSaved = true;
                }
            }

            //save config only if it's different from the original
            if (!wasConfigSaved)
            {
                throw new Exception("Nothing new to save.");
            }

            // The insert overwrites the row keyed by graphdb_type, and only the keys passed in are
            // written, not a merge with the old values.
            session.GetTable<graph_database_configuration>().Insert(new graph_database_configuration()
            {
                graphdb_type = graphDb.ToString(),
                commaSeparatedConfiguration = base.commaSeparatedConf(config)
            }).Execute();


        }

        /// <summary>
        /// Just deletes the configuration for a given graphdb.
        /// </summary>
        public void ResetConfiguration(GraphBackend graphDb)
        {
            // The scan only tells whether a row with a non-empty value exists before the delete is
            // issued.
            string comaSeparatedConfigurationString = "";

            var list = session.GetTable<graph_database_configuration>()
                               .Execute().ToList();

            if (list.Count() > 0)
            {
                for (int i = 0; i < list.Count(); i++)
                {
                    GraphBackend gTemp;
                    if (Enum.TryParse(list[i].graphdb_type, out gTemp) && gTemp == graphDb)
                    {
                        //now we have the configuration string for this backend, if it exists
                        comaSeparatedConfigurationString = list[i].commaSeparatedConfiguration;
                        break;
                    }
                }
            }

            if (!String.IsNullOrEmpty(comaSeparatedConfigurationString))
            {
                // The delete matches on the enum name, the same key that checkAndSaveConfiguration
                // writes.
                session.GetTable<graph_database_configuration>()
                             .Where(x => x.graphdb_type == graphDb.ToString()).Delete()
                             .Execute();
            }
        }
    }
}
