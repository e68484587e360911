// Stand-in for the SRL resource shapes (SRL.ResourceShape, SRL.DataManagement): the artifact of
// the SRL repositories with its named properties, as the transformations (021) read and build it.
// Written from the callers.
using System.Collections.Generic;
using System.Linq;

namespace SRL.ResourceShape
{
    /// <summary>A named property of an artifact.</summary>
    public class Property
    {
        public Property()
        {
        }

        public Property(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }

    /// <summary>A property holding plain data: the form an artifact keeps its values in.</summary>
    public class GeneralData : Property
    {
        public GeneralData()
        {
        }

        public GeneralData(string key, string value) : base(key, value)
        {
        }
    }

    public static class SRLShapeConstants
    {
        public const string EngineeringStudioWorkproductArtifactType = "EngineeringStudioWorkproduct";
    }

    public class Artifact
    {
        public string Identifier { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public List<Property> Properties { get; set; } = new List<Property>();

        /// <summary>Adds the property's value as general data, in place of a property of the same key unless repeated keys are allowed.</summary>
        public void AddProperty(Property property, bool allowRepeatedKey = false)
        {
            if (!allowRepeatedKey)
                Properties.RemoveAll(p => p.Key == property.Key);
            Properties.Add(property as GeneralData ?? new GeneralData(property.Key, property.Value));
        }

        /// <summary>The property of the key, or null.</summary>
        public Property GetPropertyByKey(string key)
        {
            return Properties?.FirstOrDefault(p => p.Key == key);
        }
    }
}

namespace SRL.DataManagement
{
    /// <summary>Kinds of SRL data the repositories manage.</summary>
    public enum DataKind
    {
        Artifact,
        Property
    }
}
