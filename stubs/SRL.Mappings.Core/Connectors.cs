// Stand-in for the maker's SRL mapping framework (assembly SRL.Mappings.Core): the connector base
// (TrcISource2MappeableElement) and what a connection builds in memory: database, project,
// modules, workproducts, physical models and components. Written from the callers (008).
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Newtonsoft.Json;
using ReuseDesign.Icons;
using SRL.Configuration;
using SRL.Mappings.Core;
using SRL.Mappings.Core.BasicElements;
using SRL.Mappings.Core.Enums;
using SRL.Mappings.Core.SESContent;
using SRL.Mappings.SESContent;
using Artifact = SRL.ResourceShape.Artifact;

namespace SRL.Configuration
{
    /// <summary>A module a connection offers.</summary>
    public class ModuleInfoDefinition
    {
        public string Name { get; set; }

        public string CodeInSource { get; set; }
    }

    public class MinimalProjectInfoUserControlConfiguration
    {
    }

    public class ContentManagerConfiguration
    {
    }
}

namespace SRL.Mappings.Core.SESContent
{
    /// <summary>The configuration panel of a connector, set up from its configuration artifacts.</summary>
    public abstract class SRLConnectionConfigurationUserControl
    {
        public abstract bool Init(Artifact configurationArtifact, Artifact sensitiveInformation, ref Artifact resultData);
    }
}

namespace SRL.Mappings.Core.BasicElements
{
    /// <summary>The source a connection reads (a server or a folder).</summary>
    public class Database
    {
        public string Name { get; set; }

        public string Server { get; set; }

        public string Path { get; set; }

        public Cake.BaseRepositoryConnectionManager.TrcISource2MappeableElement API { get; set; }

        public Artifact Configuration { get; set; }

        public List<Project> Projects { get; } = new List<Project>();

        public static Database CreateDatabase(string name, string description, string path, object credentials, Cake.BaseRepositoryConnectionManager.TrcISource2MappeableElement api, Artifact configuration)
        {
            return new Database { Name = name, Path = path, API = api, Configuration = configuration };
        }
    }

    /// <summary>A project of a database: the modules a connection brought in.</summary>
    public class Project
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsAggregated { get; set; }

        public Database Database { get; set; }

        public List<Module> Modules { get; } = new List<Module>();

        public static Project CreateProject(string name, string description, bool isAggregated, bool isSystem, bool isDocument, bool isRegulation, bool isContract, string path, Database database)
        {
            var project = new Project { Name = name, Path = path, IsAggregated = isAggregated, Database = database };
            database?.Projects.Add(project);
            return project;
        }
    }
}

namespace SRL.Mappings.SESContent
{
    /// <summary>A module of a project: the root of the elements a connection reads.</summary>
    public class Module : MappeableElement
    {
        private static readonly List<Module> openModules = new List<Module>();

        [JsonIgnore]
        public string Name { get => ME_Name; set => ME_Name = value; }

        [JsonIgnore]
        public string Description { get => ME_Description; set => ME_Description = value; }

        public bool CanRead { get; set; }

        public bool CanCreate { get; set; }

        public bool CanModify { get; set; }

        public bool CanCreateAttribute { get; set; }

        public bool CanDelete { get; set; }

        [JsonIgnore]
        public Project Project { get; set; }

        /// <summary>The connector that opened the module (null while no connection holds it).</summary>
        [JsonIgnore]
        public Cake.BaseRepositoryConnectionManager.TrcISource2MappeableElement API { get; set; }

        /// <summary>Whether a connection of the engine holds the module of this code already (that module comes back).</summary>
        public static bool IsModuleUsedInConnection(CAKEEngine engine, string codeInSource, ref Module module, ref object connection)
        {
            lock (openModules)
            {
                module = openModules.FirstOrDefault(m => m.API != null && m.API.Engine == engine && m.CodeInSource == codeInSource);
            }
            connection = module?.API;
            return module != null;
        }

        /// <summary>The module of the code in the project, made when missing.</summary>
        public static Module GetOrCreate(string name, string description, bool canRead, bool canCreate, bool canModify, bool canCreateAttribute, bool canDelete, string codeInSource, Project project)
        {
            Module module = project?.Modules.FirstOrDefault(m => m.CodeInSource == codeInSource);
            if (module == null)
            {
                module = new Module { Name = name, Description = description, CanRead = canRead, CanCreate = canCreate, CanModify = canModify, CanCreateAttribute = canCreateAttribute, CanDelete = canDelete, CodeInSource = codeInSource, Project = project };
                project?.Modules.Add(module);
                lock (openModules)
                {
                    openModules.Add(module);
                }
            }
            return module;
        }

        /// <summary>Lets go of the modules the connector opened.</summary>
        internal static void Release(Cake.BaseRepositoryConnectionManager.TrcISource2MappeableElement api)
        {
            lock (openModules)
            {
                openModules.RemoveAll(m => m.API == api);
            }
        }

        /// <summary>The module lives in memory with its project; nothing else to write.</summary>
        public override bool PERSIST_in_SAS(bool incremental, bool save, object transaction)
        {
            return Project != null;
        }
    }
}

namespace SRL.Mappings.Engineering
{
    /// <summary>A work product: an element with a file behind it.</summary>
    public class Workproduct : MappeableElement
    {
        [JsonIgnore]
        public string Name { get => ME_Name; set => ME_Name = value; }

        [JsonIgnore]
        public string Description { get => ME_Description; set => ME_Description = value; }

        public bool? IS_Aggregated { get; set; }

        public string PhysicalPath { get; set; }

        public string Snapshot { get; set; }

        /// <summary>The element of the code under the owner, made (and owned) when missing.</summary>
        protected static T GetOrCreate<T>(string codeInSource, string name, string description, string physicalPath, string snapshot, MappeableElement owner, bool isAggregated) where T : Workproduct, new()
        {
            T element = owner?.OwnedElements.OfType<T>().FirstOrDefault(e => e.CodeInSource == codeInSource);
            if (element == null)
            {
                element = new T { CodeInSource = codeInSource, Name = name, Description = description, PhysicalPath = physicalPath, Snapshot = snapshot, IS_Aggregated = isAggregated };
                if (owner != null)
                {
                    owner.OwnedElements.Add(element);
                    element.Owner = owner;
                }
            }
            return element;
        }

        /// <summary>The element lives in memory under its owner; nothing else to write.</summary>
        public override bool PERSIST_in_SAS(bool incremental, bool save, object transaction)
        {
            return Owner != null;
        }
    }
}

namespace SRL.Mappings.Engineering.PhysicalLevel
{
    using SRL.Mappings.Engineering;

    /// <summary>A physical model (a drawing): it owns physical components.</summary>
    public class PhysicalModel : Workproduct
    {
        public static PhysicalModel GetOrCreate(string codeInSource, string name, string description, object type, string physicalPath, string snapshot, object version, object author, MappeableElement owner, bool isAggregated)
        {
            return GetOrCreate<PhysicalModel>(codeInSource, name, description, physicalPath, snapshot, owner, isAggregated);
        }
    }

    /// <summary>A physical component of a model, with its properties.</summary>
    public class PhysicalComponent : Workproduct
    {
        public static PhysicalComponent GetOrCreate(string codeInSource, string name, string description, object type, string physicalPath, string snapshot, object version, object author, MappeableElement owner, bool isAggregated)
        {
            return GetOrCreate<PhysicalComponent>(codeInSource, name, description, physicalPath, snapshot, owner, isAggregated);
        }
    }
}

namespace Cake.BaseRepositoryConnectionManager.Properties
{
    public static class Resources
    {
        public static string ConnectionAlreadyOpenedFormat => "The module {0} ({1}) is already opened in another connection.";
    }
}

namespace Cake.BaseRepositoryConnectionManager
{
    /// <summary>
    /// Base of the connectors that map a source's content to mappeable elements: its
    /// configuration, the project it configured, and the default behaviour of the optional parts.
    /// </summary>
    public abstract class TrcISource2MappeableElement : IDisposable
    {
        protected ContentManagerConfiguration _DefaultContentManagerConfiguration;

        /// <summary>The engine the connection works for.</summary>
        public CAKEEngine Engine { get; set; }

        public Artifact CurrentConfiguration { get; set; }

        public Project ConfiguredProject { get; set; }

        public virtual ContentManagerConfiguration DefaultContentManagerConfiguration => new ContentManagerConfiguration();

        public abstract string ProcessName { get; }

        public abstract SRLConnectionConfigurationUserControl GetConfigurationUserControl(out Error errors);

        public abstract SRLConnectionConfigurationUserControl GetConfigurationUserControl(Artifact configurationArtifact, Artifact sensitiveInformation, out Error errors);

        public abstract Grammaticals GetConnectorType();

        public abstract bool ConfigureConnection(Artifact connectionConfiguration, Artifact sensitiveInformation, bool showGUI, bool isSynchronizer, out Error error, out bool isCancel);

        public abstract string GetAuthor();

        public abstract string GetDescription();

        public abstract ImageSource GetIcon();

        public abstract string GetName();

        public abstract ImageSource GetNeutralIcon();

        public abstract string GetVersion();

        public abstract bool SupportsPersist { get; }

        public abstract bool SupportsPersistBulk { get; }

        public abstract bool SupportsRefresh { get; }

        /// <summary>The modules of the configured project.</summary>
        public virtual IEnumerable<ModuleInfoDefinition> GetModulesInfoDefinition(Artifact connectionConfiguration, Artifact sensitiveInformation, out string errorMessage, out MinimalProjectInfoUserControlConfiguration minimalProjectInfoUserControlConfiguration)
        {
            errorMessage = null;
            minimalProjectInfoUserControlConfiguration = null;
            return ConfiguredProject?.Modules.Select(m => new ModuleInfoDefinition { Name = m.Name, CodeInSource = m.CodeInSource }).ToList() ?? new List<ModuleInfoDefinition>();
        }

        public virtual bool SupportsExternalInterface => false;

        /// <summary>No external interface by default: nothing to configure.</summary>
        protected virtual IEnumerable<Artifact> ConfigureExternalInterfaceConnection_Overridable(Artifact connectionConfiguration, Artifact sensitiveInformation, bool showGUI, bool isSyncronizer, out Error error, out bool isCancel)
        {
            error = null;
            isCancel = false;
            return Enumerable.Empty<Artifact>();
        }

        /// <summary>Configures the connection again with the current configuration.</summary>
        public virtual bool Refresh(out Error error, out bool isCancel)
        {
            return ConfigureConnection(CurrentConfiguration, null, false, true, out error, out isCancel);
        }

        public virtual void Dispose()
        {
            SRL.Mappings.SESContent.Module.Release(this);
        }
    }
}
