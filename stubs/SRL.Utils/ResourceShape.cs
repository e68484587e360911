// Stand-in for the SRL resource shapes (SRL.ResourceShape, SRL.DataManagement, SRLUtilities): the
// artifact of the SRL repositories with its named properties and owned artifacts, its JSON form
// (JsonSerialize, on Newtonsoft.Json), as the transformations (021) and the AutoCAD connector
// (008) read and build it. Written from the callers.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SRLUtilities;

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

    public class ArtifactType
    {
        public ArtifactType()
        {
        }

        public ArtifactType(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public static class SRLShapeConstants
    {
        public static readonly ArtifactType EngineeringStudioWorkproductArtifactType = new ArtifactType("EngineeringStudioWorkproduct");
    }

    /// <summary>An artifact inside another one, at a concept order.</summary>
    public class ArtifactOccurrence
    {
        public Artifact Artifact { get; set; }

        public int ConceptOrder { get; set; }

        public static ArtifactOccurrence GetOccurrenceFromArtifact(Artifact artifact, bool isOptional, int minOccurs, int maxOccurs, object role, int conceptOrder)
        {
            return new ArtifactOccurrence { Artifact = artifact, ConceptOrder = conceptOrder };
        }
    }

    public class Artifact
    {
        public string Identifier { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ArtifactType Type { get; set; }

        public TRCQueryableHashSet<Property, string> Properties { get; set; } = new TRCQueryableHashSet<Property, string>(p => p.Key);

        public List<ArtifactOccurrence> OwnedArtifacts { get; set; } = new List<ArtifactOccurrence>();

        /// <summary>Adds the property's value as general data, in place of a property of the same key unless repeated keys are allowed.</summary>
        public void AddProperty(Property property, bool allowRepeatedKey = false)
        {
            if (!allowRepeatedKey)
                Properties.RemoveWhere(p => p.Key == property.Key);
            Properties.Add(property as GeneralData ?? new GeneralData(property.Key, property.Value));
        }

        /// <summary>The property of the key, or null.</summary>
        public Property GetPropertyByKey(string key)
        {
            return Properties?.FirstOrDefault(p => p.Key == key);
        }

        /// <summary>The data of the key, or null.</summary>
        public GeneralData GetData(string key)
        {
            return GetPropertyByKey(key) as GeneralData;
        }

        public int GetNextConceptOrder()
        {
            return OwnedArtifacts.Count == 0 ? 1 : OwnedArtifacts.Max(o => o.ConceptOrder) + 1;
        }

        public void AddOwnedArtifact(ArtifactOccurrence occurrence, bool replace)
        {
            if (replace)
                OwnedArtifacts.RemoveAll(o => o.Artifact?.Identifier == occurrence.Artifact?.Identifier);
            OwnedArtifacts.Add(occurrence);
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

namespace SRLUtilities
{
    /// <summary>A set of items with unique keys, in the order added.</summary>
    public class TRCQueryableHashSet<T, TKey> : ICollection<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly System.Func<T, TKey> keyOf;

        public TRCQueryableHashSet() : this(null)
        {
        }

        public TRCQueryableHashSet(System.Func<T, TKey> keyOf)
        {
            this.keyOf = keyOf;
        }

        public int Count => items.Count;

        public bool IsReadOnly => false;

        /// <summary>Adds the item unless one of its key is there already.</summary>
        public void Add(T item)
        {
            if (keyOf == null || !items.Any(i => EqualityComparer<TKey>.Default.Equals(keyOf(i), keyOf(item))))
                items.Add(item);
        }

        public int RemoveWhere(System.Predicate<T> match)
        {
            return items.RemoveAll(match);
        }

        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public bool Remove(T item) => items.Remove(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The JSON form of SRL artifacts (types named where they differ from the declared ones).</summary>
    public static class JsonSerialize
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, NullValueHandling = NullValueHandling.Ignore };

        public static string SerializeToJson(object value, bool indented, bool withTypes)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None, withTypes ? settings : new JsonSerializerSettings());
        }

        public static SRL.ResourceShape.Artifact DeserializeFromJsonString(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<SRL.ResourceShape.Artifact>(json, settings);
        }
    }
}

namespace SRLUtilities.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }
    }
}
