// Stand-in for the ModelSrlInterop model server (an outside process that reads engineering tools'
// models, e.g. AutoCAD drawings) and its client wrapper (ModelServerWrapper, IModel). The server's
// models are files in its data folder (DataFolder, by default ModelSrlInterop beside the program):
// <DataFolder>/<model type>/<instance>/<model>.json, each a drawing
// {"Path": "...", "Description": "...", "Components": [{"Code": "...", "Name": "...",
// "Properties": {"key": "value"}}]}. An instance is named by its folder; a model's content is a
// module owning the drawing's physical model, which owns its components. Written from the callers
// (008).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SRL.Mappings.Core;
using SRL.Mappings.Core.Enums;
using SRL.Mappings.Engineering.PhysicalLevel;
using SRL.Mappings.SESContent;
using SRLUtilities;
using Artifact = SRL.ResourceShape.Artifact;
using ArtifactType = SRL.ResourceShape.ArtifactType;

namespace SRL.Mappings.SESContent.Interface
{
    /// <summary>A model the server connected to.</summary>
    public interface IModel
    {
        bool GetContent(string request, ref string jsonResponse, ref string error);
    }

    /// <summary>The client of the model server.</summary>
    public class ModelServerWrapper : IDisposable
    {
        public static string DataFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModelSrlInterop");

        public ModelServerWrapper()
        {
            Server = new ModelServer(DataFolder);
        }

        public ModelServer Server { get; private set; }

        public void Dispose()
        {
            Server = null;
        }
    }

    public class ModelServer
    {
        private readonly string folder;

        internal ModelServer(string folder)
        {
            this.folder = folder;
        }

        /// <summary>The instances of the model type: each as SRL artifact JSON and its id.</summary>
        public bool GetInstancesByType(string type, ref string[] instancesSrl, ref string[] instancesId, ref string serializedInstances)
        {
            string typeFolder = Path.Combine(folder, type ?? string.Empty);
            if (!Directory.Exists(typeFolder))
                return false;
            string[] ids = Directory.GetDirectories(typeFolder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            instancesId = ids;
            instancesSrl = ids.Select(id => JsonSerialize.SerializeToJson(new Artifact { Identifier = id, Name = id, Type = new ArtifactType(type) }, false, true)).ToArray();
            serializedInstances = "[" + string.Join(",", instancesSrl) + "]";
            return true;
        }

        /// <summary>The models of the instance, each as SRL artifact JSON named by its path.</summary>
        public bool GetModelsByInstance(string instanceId, ref string[] modelsSrl, ref string response)
        {
            string instanceFolder = FindInstance(instanceId);
            if (instanceFolder == null)
            {
                response = "No instance " + instanceId;
                return false;
            }
            modelsSrl = Directory.GetFiles(instanceFolder, "*.json").OrderBy(f => f)
                .Select(f => JsonSerialize.SerializeToJson(new Artifact { Identifier = Path.GetFileNameWithoutExtension(f), Name = (string)JObject.Parse(File.ReadAllText(f))["Path"], Type = new ArtifactType("Model") }, false, true)).ToArray();
            return true;
        }

        public IModel ConnectModel(string type, string instanceId, string modelSrl, ref string error)
        {
            Artifact model = JsonSerialize.DeserializeFromJsonString(modelSrl);
            string instanceFolder = FindInstance(instanceId);
            string file = instanceFolder == null || model == null ? null : Path.Combine(instanceFolder, model.Identifier + ".json");
            if (file == null || !File.Exists(file))
            {
                error = "No model " + model?.Name + " in instance " + instanceId;
                return null;
            }
            return new DrawingModel(file);
        }

        private string FindInstance(string instanceId)
        {
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(t => Path.Combine(t, instanceId ?? string.Empty)).FirstOrDefault(Directory.Exists) : null;
        }
    }

    /// <summary>A drawing file of the server: its content is read when asked.</summary>
    internal class DrawingModel : IModel
    {
        private readonly string file;

        internal DrawingModel(string file)
        {
            this.file = file;
        }

        public bool GetContent(string request, ref string jsonResponse, ref string error)
        {
            try
            {
                JObject drawing = JObject.Parse(File.ReadAllText(file));
                string path = (string)drawing["Path"];
                var module = new Module { Name = Path.GetFileName(path), Description = (string)drawing["Description"], CodeInSource = path, CanRead = true };
                var physicalModel = PhysicalModel.GetOrCreate(path, Path.GetFileNameWithoutExtension(path), (string)drawing["Description"], null, path, null, null, null, module, true);
                foreach (JObject item in drawing["Components"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                {
                    var component = PhysicalComponent.GetOrCreate((string)item["Code"], (string)item["Name"], (string)item["Description"], null, path, null, null, null, physicalModel, false);
                    foreach (JProperty property in item["Properties"]?.Children<JProperty>() ?? Enumerable.Empty<JProperty>())
                        component.ADD_Property(property.Name, typeof(string), (string)property.Value);
                }
                jsonResponse = MappeableElement.SerializeContent(module, DataModel.MappeableMetamodel);
                return true;
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                error = e.Message;
                return false;
            }
        }
    }
}
