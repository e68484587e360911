// Stand-in for the maker's SRL mapping framework (assembly SRL.Mappings.Core): the mappeable
// element (code in the source, name, the elements it owns, its properties as an SRL artifact, its
// JSON content form), errors and the enums the connectors name. In memory; written from the
// callers (008, and the statistics stand-in).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SRL.Mappings.Core.Enums;

namespace SRL.Mappings.Core.Enums
{
    public enum DataModel
    {
        MappeableMetamodel
    }

    /// <summary>Kinds of connector.</summary>
    public enum Grammaticals
    {
        MappeableElement,
        MappeableElementWithExternalInterface,
        MappeableElementWithExternalInterfaceMultipleSynchronizations
    }
}

namespace SRL.Mappings.Core
{
    /// <summary>An element kept in the engine under its code in the source.</summary>
    public abstract class MappeableElement
    {
        private static readonly JsonSerializerSettings contentSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, NullValueHandling = NullValueHandling.Ignore };

        public enum SetValueError
        {
            None,
            PropertyNotFound,
            WrongType
        }

        public string CodeInSource { get; set; }

        public string ME_Name { get; set; }

        public string ME_Description { get; set; }

        public abstract bool PERSIST_in_SAS(bool incremental, bool save, object transaction);

        /// <summary>The element owning this one.</summary>
        [JsonIgnore]
        public MappeableElement Owner { get; set; }

        /// <summary>The elements directly owned, in the order added.</summary>
        public List<MappeableElement> OwnedElements { get; set; } = new List<MappeableElement>();

        /// <summary>The element's properties, as an SRL artifact.</summary>
        public SRL.ResourceShape.Artifact DataModel_Get_SRLArtifact { get; set; } = new SRL.ResourceShape.Artifact();

        /// <summary>The elements directly owned, by code in the source (load: read them from the source first; in memory they are all there).</summary>
        public Dictionary<string, MappeableElement> OwnedMEs(bool load)
        {
            var result = new Dictionary<string, MappeableElement>();
            foreach (MappeableElement element in OwnedElements)
                result[element.CodeInSource ?? element.ME_Name] = element;
            return result;
        }

        public string GetStringValueFromProperty(string key)
        {
            return DataModel_Get_SRLArtifact.GetPropertyByKey(key)?.Value;
        }

        /// <summary>Sets the value of an existing property; exists tells whether it was there.</summary>
        public bool SET_ValueToProperty(string key, string value, ref bool exists, ref bool changed, ref Type type, ref SetValueError error, ref string message)
        {
            SRL.ResourceShape.Property property = DataModel_Get_SRLArtifact.GetPropertyByKey(key);
            exists = property != null;
            changed = exists && property.Value != value;
            type = exists ? typeof(string) : null;
            error = exists ? SetValueError.None : SetValueError.PropertyNotFound;
            message = exists ? null : "No property " + key;
            if (changed)
                property.Value = value;
            return exists;
        }

        public bool ADD_Property(string key, Type type, object value)
        {
            if (DataModel_Get_SRLArtifact.GetPropertyByKey(key) != null)
                return false;
            DataModel_Get_SRLArtifact.AddProperty(new SRL.ResourceShape.Property(key, Convert.ToString(value)));
            return true;
        }

        /// <summary>The JSON content of an element and its owned elements (types named where they differ).</summary>
        public static string SerializeContent(MappeableElement element, DataModel dataModel)
        {
            return JsonConvert.SerializeObject(element, typeof(MappeableElement), contentSettings);
        }

        /// <summary>The element of a JSON content, with its owners set; null when the text is no such element.</summary>
        public static T DeserializeContent<T>(string json, DataModel dataModel) where T : MappeableElement
        {
            T element = JsonConvert.DeserializeObject<MappeableElement>(json, contentSettings) as T;
            element?.SetOwners();
            return element;
        }

        private void SetOwners()
        {
            foreach (MappeableElement owned in OwnedElements)
            {
                owned.Owner = this;
                owned.SetOwners();
            }
        }
    }

    /// <summary>An error of the mapping framework: a message, or the data a configuration step gave back.</summary>
    public class Error
    {
        public Error(SRL.ResourceShape.Artifact resultData, object source, bool isWarning, object exception)
        {
            ResultData = resultData;
            Message = resultData?.Description ?? resultData?.Name;
            IsWarning = isWarning;
        }

        public Error(string message, DataModel dataModel)
        {
            Message = message;
        }

        public string Message { get; private set; }

        public bool IsWarning { get; private set; }

        public SRL.ResourceShape.Artifact ResultData { get; private set; }

        public override string ToString()
        {
            return Message;
        }
    }
}
