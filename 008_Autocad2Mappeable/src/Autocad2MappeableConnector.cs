/*
 * Connects the platform to drawing models served by a separately running interop server process,
 * and turns one chosen model into a project whose module holds physical models and components.
 * ConfigureConnection drives the flow. It asks the server for instances of the model type, then
 * for each instance's models, and opens the model whose name matches the configured path. It then
 * fetches that model's content as JSON and copies its owned elements recursively into the new
 * module. The server wrapper is created on demand and disposed after each instance or model query,
 * so the connect helper must be called again before the model itself is opened. The configuration
 * control is loaded by reflection from a separate presentation assembly.
 */
using Autocad2Mappeable.Configurations;
using Cake.Engine;
using Cake.Engine.Enums;
using Core.Logging;
using Core.ReflectionUtils;
using ReuseDesign.Icons;
using SRL.Configuration;
using SRL.DataManagement;
using SRL.Mappings.Core;
using SRL.Mappings.Core.BasicElements;
using SRL.Mappings.Core.Enums;
using SRL.Mappings.Core.SESContent;
using SRL.Mappings.Engineering;
using SRL.Mappings.Engineering.PhysicalLevel;
using SRL.Mappings.SESContent;
using SRL.Mappings.SESContent.Interface;
using SRL.ResourceShape;
using SRL.Utils;
using SRLUtilities;
using SRLUtilities.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Media;
using Cake.BaseRepositoryConnectionManager;
using ConstructorInfo = System.Reflection.ConstructorInfo;
using Artifact = SRL.ResourceShape.Artifact;
using ArtifactType = SRL.ResourceShape.ArtifactType;
using ParameterInfo = System.Reflection.ParameterInfo;

namespace Autocad2Mappeable
{
    public class Autocad2MappeableConnector : TrcISource2MappeableElement
    {

        private const string Autocad2MappeableConnectorVersion = "1.0";
        private const string Autocad2MappeableConnectorAuthor = "Sample Vendor Ltd";
        private const string Autocad2MappeableConnectorName = "Autocad";
        private const string Autocad2MappeableConnectorDescription = "Allows connect Autocad to offer knowledge management processes";

        /// <summary>
        /// Model type name sent to the interop server, both when listing instances and when opening
        /// a model.
        /// </summary>
        private const string AutocadModelType = "AutoCad";
        /// <summary>
        /// Property name under which each model artifact keeps its own serialized JSON, which is
        /// later handed back to the server to open that model.
        /// </summary>
        protected const string ModelJsonIdPropertyName = "ModelJson";
        /// <summary>
        /// Property name under which each model artifact records the identifier of the instance it
        /// came from.
        /// </summary>
        protected const string InstanceIdPropertyName = "InstanceId";

        //PL Configuration
        private const string PL_AssemblyName = "Autocad2Mappeable.PL.dll";
        /// <summary>
        /// The assembly file and class name searched by reflection for the configuration control;
        /// renaming either one here or in that assembly makes the control lookup fail.
        /// </summary>
        private const string PL_UserControlName = "Autocad2MappeableConfigurationUserControl";

        /// <summary>
        /// Model opened on the interop server by ConfigureConnection; it stays null when no model
        /// name matches or the connection fails.
        /// </summary>
        protected IModel _myModel;

        /// <summary>
        /// Interop server wrapper shared by the query and connect methods. It is null when
        /// disconnected, and ConnectModelInteropServer creates it only when it is null.
        /// </summary>
        public ModelServerWrapper myModelServer;

        /// <summary>
        /// Buffers handed by reference to the server's instance query;
        /// GetAvailableInstancesByTypeFromInteropServer reallocates them on every call, pairing the
        /// JSON entry and the identifier at each index.
        /// </summary>
        private string[] instancesSrlArray;
        private string[] instancesIdArray;

        /// <summary>
        /// Module built from the fetched content in ConfigureConnection and cleared in Dispose.
        /// </summary>
        private SRL.Mappings.SESContent.Module theModule;

        public override string ProcessName { get { return null; } }

        public Autocad2MappeableConnector() : base()
        {
        }

        public override void Dispose()
        {
            // Drops the reference to the built module before the base class releases its own
            // resources.
            theModule = null;
            base.Dispose();
        }

        public override SRLConnectionConfigurationUserControl GetConfigurationUserControl(out Error errors)
        {
            // Passing true makes the reflected control run Init with no configuration, giving a
            // fresh, empty setup.
            bool init = true;
            return GetConfigurationUserControlByReflection(init, out errors);
        }

        public override SRLConnectionConfigurationUserControl GetConfigurationUserControl(Artifact configurationArtifact, Artifact sensitiveInformation, out Error errors)
        {
            errors = null;
            SRLConnectionConfigurationUserControl result = null;
            if (configurationArtifact != null)
            {
                // Init is run below with the given artifacts, so the reflection helper is told not
                // to initialise the control itself.
                result = GetConfigurationUserControlByReflection(false, out errors);
                Artifact mResultData = null;
                // A failed Init is reported as an error built from the data the control returns.
                // The control is still returned.
                if (result != null && !result.Init(configurationArtifact, sensitiveInformation, ref mResultData))
                {
                    // The data the control returned from Init becomes the error content, and the
                    // result keeps the control.
                    errors = new Error(mResultData, null, false, null);
                }
            }
            return result;
        }

        protected SRLConnectionConfigurationUserControl GetConfigurationUserControlByReflection(bool init, out Error errors)
        {
            errors = null;
            SRLConnectionConfigurationUserControl result = null;
            // The control's constructor must take exactly one parameter of this connector's
            // runtime type, and the connector passes itself as that argument.
            Type[] cparams = new Type[] { this.GetType() };
            String log = String.Empty;
            // Finds the constructor in the named presentation assembly and class, using
            // ValidateConfigurationUserControlConstructor as the filter; load messages accumulate
            // in log.
            ConstructorInfo userControlConstructor = ReflectionUtilsModule.GetConstructorByReflectionFromAssemblyNameAndClassName(PL_AssemblyName, PL_UserControlName, cparams, ValidateConfigurationUserControlConstructor, null, ref log);
            if (userControlConstructor != null)
            {
                result = (SRLConnectionConfigurationUserControl)userControlConstructor.Invoke(new object[] { this });
                if (result != null)
                {
                    if (init)
                    {
                        Artifact mResultData = null;
                        // The Init return value is not checked here; any result data it fills in
                        // is reported as an error, while the control is still returned.
                        result.Init(null, null, ref mResultData);
                        if (mResultData != null)
                        {
                            errors = new Error(mResultData, null, false, null);
                        }
                    }
                }
                else
                {
                    // The constructor was found but produced no instance, so the caller receives a
                    // null control along with this error.
                    errors = new Error(Autocad2Mappeable.Properties.Resources.Error_UserControlInstance, DataModel.MappeableMetamodel);
                }
            }
            else
            {
                // No matching constructor was found in the assembly, so no control is created.
                errors = new Error(Autocad2Mappeable.Properties.Resources.Error_UserControlConstructor, DataModel.MappeableMetamodel);
            }
            return result;
        }

        private static bool ValidateConfigurationUserControlConstructor(ConstructorInfo constructorInfo, ParameterInfo[] currentParamters, string assembly, string @class, List<string> loadingLog)
        {
            bool[] optionalParams = null;
            Type baseType = typeof(SRLConnectionConfigurationUserControl);
            // Passes SRLConnectionConfigurationUserControl as the base type, so the constructor is
            // matched against that control type with no optional parameters marked.
            return ReflectionUtilsModule.ValidateConstructor(constructorInfo, null, optionalParams, baseType, currentParamters, assembly, @class, loadingLog);
        }

        public override Grammaticals GetConnectorType()
        {
            // Declares this connector as a mappeable element with an external interface that
            // allows multiple synchronizations.
            return Grammaticals.MappeableElementWithExternalInterfaceMultipleSynchronizations;
        }

        public override bool ConfigureConnection(Artifact connectionConfiguration, Artifact sensitiveInformation, bool showGUI, bool isSynchronizer, out Error error, out bool isCancel)
        {
            bool result = false;
            error = null;
            isCancel = false;
            // Nothing happens and false is returned when there is no configuration or the
            // directory path can't be read; in the read case the reader's error is passed out.
            if (connectionConfiguration != null && Autocad2MappeableConfigurationArtifactFactory.ReadConfigurationParameters(connectionConfiguration, out string directoryPath, out error))
            {
                // The path's file name without its extension names both the database and the
                // project, so a path ending in plant.dwg gives "plant".
                string filename = Path.GetFileNameWithoutExtension(directoryPath);
                // The configured path is also stored as the database server. The project below is
                // created aggregated and is not marked as a system, document, regulation or
                // contract project.
                Database database = Database.CreateDatabase(filename, null, directoryPath, null, this, connectionConfiguration);
                database.Server = directoryPath;
                bool isProjectAggregated = true;
                bool isProjectSystem = false;
                bool isProjectDocument = false;
                bool isProjectRegulation = false;
                bool isProjectContract = false;
                Project project = Project.CreateProject(filename, null, isProjectAggregated, isProjectSystem, isProjectDocument, isProjectRegulation, isProjectContract, directoryPath, database);
                //Get Available Instances
                CoreLog.GetInstance().WriteEntry("trying To get available instances");
                // This query connects to the server and disconnects again in its finally block, so
                // the wrapper is null once it returns.
                var elementsInstances = GetAvailableInstancesByTypeFromInteropServer(AutocadModelType, out error);
                if (error != null)
                {
                    // Returns early with the query's error, before any configuration or project is
                    // stored on the connector.
                    return false;
                }
                if (elementsInstances?.Count > 0)
                {
                    foreach (Artifact itemElementInstance in elementsInstances)
                    {
                        if (itemElementInstance != null)
                        {
                            // A failing instance aborts the whole connection. A null list with no
                            // error, which happens when the server is not running, simply skips
                            // the instance.
                            var elementsProjects = GetAllProjectsFromInstance(itemElementInstance, out Error projectsError);
                            if (projectsError != null)
                            {
                                error = projectsError;
                                return false;
                            }
                            if (elementsProjects?.Count > 0)
                            {
                                CoreLog.GetInstance().WriteEntry("trying connectiong to Model Interop Server");
                                // The models query disposed the wrapper, so it must be recreated
                                // here before ConnectModel can use myModelServer. If the wrapper
                                // already exists from an earlier instance, this call leaves it
                                // unchanged.
                                ConnectModelInteropServer();
                                CoreLog.GetInstance().WriteEntry("Models founded: " + elementsProjects?.Count);
                                foreach (Artifact item in elementsProjects)
                                {
                                    CoreLog.GetInstance().WriteEntry("Comparing with model : "+item.Name);
                                    // The configured path has to equal a model name reported by
                                    // the server, ignoring case. Models whose names differ are
                                    // passed over.
                                    if (String.Compare(directoryPath, item.Name, true) == 0)
                                    {
                                        string errorConection = null;
                                        // Opens the model using the instance identifier and the
                                        // model's own JSON saved by GetAllProjectsFromInstance.
                                        // The error text is only logged, and success is judged by
                                        // whether a model object came back.
                                        _myModel = myModelServer.Server.ConnectModel(AutocadModelType, itemElementInstance.Identifier, item.GetData(ModelJsonIdPropertyName).Value, ref errorConection);
                                        if (string.IsNullOrWhiteSpace(errorConection))
                                        {
                                            CoreLog.GetInstance().WriteEntry("Connect Model Success");
                                        }
                                        else
                                        {
                                            CoreLog.GetInstance().WriteEntry(errorConection);
                                        }
                                        if (_myModel != null)
                                        {
                                            try
                                            {
                                                CoreLog.GetInstance().WriteEntry("Trying to get the Content from Interop");
                                                String jsonResponse = null;
                                                String error2 = null;
                                                // Sends a serialized request artifact named
                                                // GetContent. The call only counts as successful
                                                // when it returns true and reports no error text.
                                                var resultGetContent = _myModel.GetContent(GenerateAndSerializeSrlArtifactForJavaInteroperabilty(), ref jsonResponse, ref error2);
                                                if (resultGetContent && String.IsNullOrWhiteSpace(error2))
                                                {
                                                    CoreLog.GetInstance().WriteEntry("Get Content success");
                                                    //Probar que la cadena response no sea null
                                                    if (String.IsNullOrWhiteSpace(error2))
                                                    {
                                                        if (!String.IsNullOrWhiteSpace(jsonResponse))
                                                        {
                                                            CoreLog.GetInstance().WriteEntry("Response not null");
                                                            // The response is read as a module whose owned
                                                            // elements carry the model's work products.
                                                            var jsonDeserializedModule = MappeableElement.DeserializeContent<SRL.Mappings.SESContent.Module>(jsonResponse, DataModel.MappeableMetamodel);
                                                            if (jsonDeserializedModule != null)
                                                            {
                                                                SRL.Mappings.SESContent.Module result2 = null;
                                                                object alreadyused = null;
                                                                // Checks whether a module with the same source code
                                                                // is already used by a connection of the engine. If
                                                                // it is, the connection is treated as a cancellation
                                                                // instead of building a duplicate module.
                                                                if (!Module.IsModuleUsedInConnection(Engine, jsonDeserializedModule.CodeInSource, ref result2, ref alreadyused))
                                                                {
                                                                    //Esta si es la que utilizo para hacer el mapeo recursivo
                                                                    theModule = Module.GetOrCreate(jsonDeserializedModule.Name,
                                                                        jsonDeserializedModule.Description,
                                                                        jsonDeserializedModule.CanRead,
                                                                        jsonDeserializedModule.CanCreate,
                                                                        jsonDeserializedModule.CanModify,
                                                                        jsonDeserializedModule.CanCreateAttribute,
                                                                        jsonDeserializedModule.CanCreate,
                                                                        jsonDeserializedModule.CodeInSource,
                                                                        project);
                                                                    if (theModule != null)
                                                                    {
                                                                        // Ties the new module back to this connector, so
                                                                        // later operations on the module go through it.
                                                                        theModule.API = this;
                                                                    }
                                                                    //Process Workproducts
                                                                    ProcessOwnedElements(jsonDeserializedModule, theModule);
                                                                    CoreLog.GetInstance().WriteEntry("Module processed succesfull");
                                                                }
                                                                else
                                                                {
                                                                    // Marks the call as cancelled. Because of this the
                                                                    // configuration and project below are not stored,
                                                                    // and the method returns false.
                                                                    isCancel = true;
                                                                    error = new Error(String.Format(Cake.BaseRepositoryConnectionManager.Properties.Resources.ConnectionAlreadyOpenedFormat, jsonDeserializedModule.Name, jsonDeserializedModule.CodeInSource), DataModel.MappeableMetamodel);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                error = new Error(Autocad2Mappeable.Properties.Resources.Error_Deserializestring, DataModel.MappeableMetamodel);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            CoreLog.GetInstance().WriteEntry("Response is null");
                                                            error = new Error(Autocad2Mappeable.Properties.Resources.Error_NoResponseFromApi, DataModel.MappeableMetamodel);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        error = new Error(error2, DataModel.MappeableMetamodel);
                                                    }
                                                }
                                                else
                                                {
                                                    error = new Error(Autocad2Mappeable.Properties.Resources.Error_GetContent, DataModel.MappeableMetamodel);
                                                }
                                                // The first matching model that opened ends the scan
                                                // of this instance's models, whatever the outcome.
                                                // The outer loop still goes on to any remaining
                                                // instances.
                                                break;
                                            }
                                            catch (Exception e)
                                            {
                                                // Any exception while fetching or mapping content
                                                // becomes the error message, and the model scan
                                                // stops.
                                                error = new Error(e.Message, DataModel.MappeableMetamodel);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // The matching model could not be opened. The scan
                                            // stops without an error, so the final module-count
                                            // check reports the model as not found.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Even when an error was recorded, a call that was not cancelled stores the
                // configuration and project. The return value alone tells success.
                if (!isCancel)
                {
                    if (CurrentConfiguration == null)
                    {
                        // A configuration that is already stored is kept; the passed one is stored
                        // only when none is set.
                        CurrentConfiguration = connectionConfiguration;
                    }
                    if (project != null)
                    {
                        ConfiguredProject = project;
                    }
                    _DefaultContentManagerConfiguration = DefaultContentManagerConfiguration;
                    // With a null project, project?.Modules.Count > 0 is false, and so is a
                    // project with zero modules; either case reports the model as not found unless
                    // an earlier error is already set.
                    if (error == null && !(project?.Modules.Count > 0))
                    {
                        error = new Error(Autocad2Mappeable.Properties.Resources.Error_ModelNotFound, DataModel.MappeableMetamodel);
                    }
                    // True only when every step left the error null.
                    result = error == null;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the source tree depth first, creating a counterpart for each owned element under
        /// the matching new owner. Children of elements that could not be created, such as unnamed
        /// or unsupported ones, are skipped along with their whole subtree.
        /// </summary>
        private void ProcessOwnedElements(MappeableElement theElement, MappeableElement theNewElement)
        {
            if (theElement != null)
            {
                MappeableElement newElement;
                foreach (KeyValuePair<string, MappeableElement> item in theElement.OwnedMEs(true))
                {
                    // Each created element becomes the owner passed down for its own children in
                    // the recursive call.
                    newElement = CreateWorkproduct(theNewElement, item.Value);
                    if (newElement != null)
                    {
                        ProcessOwnedElements(item.Value, newElement);
                    }
                }
            }
        }

        /// <summary>
        /// Maps one source element to a platform element under owner. Only physical models and
        /// physical components with a non-blank name produce a result; anything else returns null.
        /// </summary>
        private MappeableElement CreateWorkproduct(MappeableElement owner, MappeableElement wp)
        {
            MappeableElement result = null;
            if (wp != null && !String.IsNullOrWhiteSpace(wp.ME_Name))
            {
                Workproduct element = wp as Workproduct;
                // A physical model is only created when the source is also a work product, because
                // the aggregation flag, path and snapshot are read through that view.
                if (wp is PhysicalModel physicalModel && element != null)
                {
                    bool isAggregated = false;
                    // A missing aggregation flag is treated as false.
                    if (element.IS_Aggregated.HasValue)
                    {
                        isAggregated = element.IS_Aggregated.Value;
                    }

                    result = PhysicalModel.GetOrCreate(physicalModel.CodeInSource, physicalModel.Name, physicalModel.Description, null, element.PhysicalPath, element.Snapshot, null, null, owner, isAggregated);
                }
                // This check does not depend on the first one. If an element passed both checks,
                // the component created here would replace the model result.
                if (wp is PhysicalComponent physicalComponent)
                {
                    // Components are always created as not aggregated, keeping the source code,
                    // name, description, physical path and snapshot.
                    PhysicalComponent physicalComponent2 = PhysicalComponent.GetOrCreate(physicalComponent.CodeInSource, physicalComponent.Name, physicalComponent.Description, null, physicalComponent.PhysicalPath, physicalComponent.Snapshot, null, null, owner, false);
                    TRCQueryableHashSet<Property, string> properties = physicalComponent.DataModel_Get_SRLArtifact.Properties;
                    if (properties?.Count > 0)
                    {
                        bool propertyExists = false;
                        bool valueChanged = false;
                        Type propertyType = null;
                        MappeableElement.SetValueError setValueError = default;
                        string setValueMessage = null;
                        try
                        {
                            // Copies each source property as a string value. When the target
                            // reports that the key does not exist, it is added as a string-typed
                            // property holding the same value.
                            foreach (Property item in properties)
                            {
                                string stringRef = physicalComponent.GetStringValueFromProperty(item.Key);
                                physicalComponent2.SET_ValueToProperty(item.Key, stringRef, ref propertyExists, ref valueChanged, ref propertyType, ref setValueError, ref setValueMessage);
                                if (!propertyExists)
                                {
                                    physicalComponent2.ADD_Property(item.Key, typeof(string), stringRef);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing property copy is logged and ends the copying of the
                            // remaining properties, while the component itself is still returned.
                            CoreLog.GetInstance().WriteException(ex);
                        }
                    }
                    result = physicalComponent2;
                }
            }
            if (result != null)
            {
                CoreLog.GetInstance().WriteEntry("Element created:" + result.CodeInSource + " name:" + result.ME_Name + " have a null name");
            }
            return result;
        }

        protected string GenerateAndSerializeSrlArtifactForJavaInteroperabilty()
        {
            // The request artifact sent to the model's GetContent call is named GetContent and
            // carries a type of the same name.
            Artifact artifact = new Artifact()
            {
                Name = "GetContent",
                Type = new ArtifactType("GetContent")
            };

            return JsonSerialize.SerializeToJson(artifact, true, true);
        }

        protected bool IsModelInteropServerRunning()
        {
            // True when at least one process with the interop server's name is running on this
            // machine.
            return Process.GetProcessesByName("ModelSrlInterop").Length > 0;
        }

        protected bool ConnectModelInteropServer()
        {
            bool result = false;
            // A wrapper is created only when none exists and the server process is running. The
            // method returns true only when it created one, so an existing wrapper or a stopped
            // server both give false.
            if (myModelServer == null && IsModelInteropServerRunning())
            {
                myModelServer = new ModelServerWrapper();
                result = true;
            }
            return result;
        }

        protected bool DisconnectModelInteropServer()
        {
            // Always returns true. The wrapper is disposed and set to null so the next connect
            // call creates a new one.
            bool result = true;
            if (myModelServer != null)
            {
                myModelServer.Dispose();
                myModelServer = null;
            }
            return result;
        }

        protected List<Artifact> GetAvailableInstancesByTypeFromInteropServer(string connectorTypeName, out Error error)
        {
            error = null;
            List<Artifact> result = null;
            // Both buffers start with 50 slots each. Because they are passed by reference, the
            // server may fill them or replace them.
            instancesSrlArray = new string[50];
            instancesIdArray = new string[50];
            ConnectModelInteropServer();
            Boolean ogiResult = false;
            String serializedInstanceArtifacts = null;
            try
            {
                if (myModelServer != null)
                {
                    // Without a running server the call is skipped, and ogiResult stays false. An
                    // exception thrown by the call also leaves it false, and the finally block
                    // still disconnects.
                    ogiResult = myModelServer.Server.GetInstancesByType(connectorTypeName, ref instancesSrlArray, ref instancesIdArray, ref serializedInstanceArtifacts);
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                DisconnectModelInteropServer();
            }
            if (ogiResult)
            {
                // The two arrays must be equally long and non-empty, because each index pairs a
                // JSON artifact with its identifier.
                if (instancesIdArray != null && instancesSrlArray != null && instancesIdArray.Length == instancesSrlArray.Length && instancesIdArray.Length > 0)
                {
                    result = new List<Artifact>();
                    Artifact deserializedArtifact;
                    for (Int32 index = 0; index < instancesSrlArray.Length; index++)
                    {
                        deserializedArtifact = JsonSerialize.DeserializeFromJsonString(instancesSrlArray[index]);
                        // The server's identifier for each entry becomes the artifact's
                        // Identifier, which GetAllProjectsFromInstance and ConnectModel then use
                        // to address the instance.
                        deserializedArtifact.Identifier = instancesIdArray[index];
                        result.Add(deserializedArtifact);
                    }
                }
                else
                {
                    // The server answered but with unpaired or empty arrays, which is reported
                    // with the same error as a failed call.
                    error = new Error(Autocad2Mappeable.Properties.Resources.Error_NoProjectsInteropServer, DataModel.MappeableMetamodel);
                }
            }
            else
            {
                error = new Error(Autocad2Mappeable.Properties.Resources.Error_NoProjectsInteropServer, DataModel.MappeableMetamodel);
            }
            return result;
        }

        protected List<Artifact> GetAllProjectsFromInstance(Artifact elementInstance, out Error errors)
        {
            List<Artifact> result = null;
            ArtifactOccurrence artifactOccurrence;
            errors = null;
            //Here the logic to get the models from that instance
            String[] modelsSrlArray = null;
            // When the server process is not running the wrapper stays null, and the method
            // returns null with no error.
            ConnectModelInteropServer();
            if (myModelServer != null)
            {
                if (elementInstance != null)
                {
                    // The models buffer starts with ten slots and is passed by reference for the
                    // server to fill.
                    modelsSrlArray = new string[10];
                    var ogiResult = false;
                    string response = null;
                    try
                    {
                        // An exception from this call is caught and leaves ogiResult false, so it
                        // is reported as the could-not-get-project error. The finally block
                        // disconnects in every case.
                        ogiResult = myModelServer.Server.GetModelsByInstance(elementInstance.Identifier, ref modelsSrlArray, ref response);
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        DisconnectModelInteropServer();
                    }
                    if (ogiResult && modelsSrlArray != null && modelsSrlArray?.Length > 0)
                    {
                        result = new List<Artifact>();
                        Artifact modelArtifact;
                        foreach (var item in modelsSrlArray)
                        {
                            modelArtifact = JsonSerialize.DeserializeFromJsonString(item);
                            if (modelArtifact != null)//Save the serialized version of the model
                            {
                                // Each model keeps its own JSON and its instance identifier as
                                // properties, which ConfigureConnection later uses to open the
                                // model.
                                modelArtifact.AddProperty(new Property(ModelJsonIdPropertyName, item));
                                modelArtifact.AddProperty(new Property(InstanceIdPropertyName, elementInstance.Identifier));
                                // The model is also attached to the instance artifact as an owned
                                // occurrence, placed at the instance's next concept order.
                                artifactOccurrence = ArtifactOccurrence.GetOccurrenceFromArtifact(modelArtifact, false, 0, 0, null, elementInstance.GetNextConceptOrder());
                                elementInstance.AddOwnedArtifact(artifactOccurrence, false);
                                result.Add(modelArtifact);
                            }
                        }
                    }
                    else
                    {
                        // Covers a failed call as well as an empty or missing result array.
                        errors = new Error(Autocad2Mappeable.Properties.Resources.Error_CouldNotGetProjectInstance, DataModel.MappeableMetamodel);
                    }
                }
                else
                {
                    errors = new Error(Autocad2Mappeable.Properties.Resources.Error_NoAvailableInstance, DataModel.MappeableMetamodel);
                }
            }
            return result;
        }

        public override string GetAuthor()
        {
            return Autocad2MappeableConnectorAuthor;
        }

        public override string GetDescription()
        {
            return Autocad2MappeableConnectorDescription;
        }

        public override ImageSource GetIcon()
        {
            // The JSON file icon is used, and the neutral icon below is the same image in the
            // neutral color.
            return RdImageSource.GetImageSource("Files/JSONFile");
        }

        public override string GetName()
        {
            return Autocad2MappeableConnectorName;
        }

        public override ImageSource GetNeutralIcon()
        {
            return RdImageSource.GetImageSource("Files/JSONFile", iconColor: IconColor.Neutral);
        }

        public override string GetVersion()
        {
            return Autocad2MappeableConnectorVersion;
        }

        public override IEnumerable<ModuleInfoDefinition> GetModulesInfoDefinition(Artifact connectionConfiguration, Artifact sensitiveInformation, out string errorMessage, out MinimalProjectInfoUserControlConfiguration minimalProjectInfoUserControlConfiguration)
        {
            return base.GetModulesInfoDefinition(connectionConfiguration, sensitiveInformation, out errorMessage, out minimalProjectInfoUserControlConfiguration);
        }

        public override bool SupportsExternalInterface => base.SupportsExternalInterface;

        protected override IEnumerable<Artifact> ConfigureExternalInterfaceConnection_Overridable(Artifact connectionConfiguration, Artifact sensitiveInformation, bool showGUI, bool isSyncronizer, out Error error, out bool isCancel)
        {
            return base.ConfigureExternalInterfaceConnection_Overridable(connectionConfiguration, sensitiveInformation, showGUI, isSyncronizer, out error, out isCancel);
        }

        /// <summary>
        /// Persisting changes back to the model, singly or in bulk, is not supported, while refresh
        /// is.
        /// </summary>
        public override bool SupportsPersist => false;

        public override bool SupportsPersistBulk => false;

        public override bool SupportsRefresh => true;

        /// <summary>
        /// Refresh is left entirely to the base implementation.
        /// </summary>
        public override bool Refresh(out Error error, out bool isCancel)
        {
            return base.Refresh(out error, out isCancel);
        }
    }


}
