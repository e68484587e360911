// Stand-in for the Teamcenter SOA client model (a host system that can't be had here): the type of
// an object, its properties and the base model object. SetPropertyValue stands in for the server
// response that fills an object's properties.
using System;
using System.Collections.Generic;

namespace Teamcenter.Soa.Client.Model
{
    public class SoaType
    {
        public SoaType(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Property
    {
        readonly object value;

        public Property(object value)
        {
            this.value = value;
        }

        public string StringValue { get { return Convert.ToString(value); } }
        public int IntValue { get { return Convert.ToInt32(value); } }
        public bool BoolValue { get { return Convert.ToBoolean(value); } }
    }

    public class ModelObject
    {
        readonly Dictionary<string, Property> properties = new Dictionary<string, Property>();

        public ModelObject(SoaType type, string uid)
        {
            SoaType = type;
            Uid = uid;
        }

        public SoaType SoaType { get; private set; }
        public string Uid { get; private set; }

        /// <summary>
        /// Stands in for the server response: gives the object the value of one property.
        /// </summary>
        public void SetPropertyValue(string name, object value)
        {
            properties[name] = new Property(value);
        }

        public Property GetProperty(string name)
        {
            Property property;
            if (!properties.TryGetValue(name, out property))
                throw new InvalidOperationException("Property " + name + " of " + Uid + " has not been loaded.");
            return property;
        }
    }
}
