/*
 * Holds one entity's name and kind, with its role and attribute values keyed by property name.
 */
using Lordario.ARS;
using System.Collections.Generic;

namespace Lordario.Graph
{
    public class Row
    {
        public readonly string Entity;

        public readonly Dictionary<string, string> RelatedInstances = new Dictionary<string, string>();

        public readonly Dictionary<string, object> AttributeValues = new Dictionary<string, object>();

        public readonly EntityKind entKind;

        /// <summary>
        /// Keeps the empty dictionaries from the initializers, and entKind stays at the enum's zero
        /// value.
        /// </summary>
        public Row(string inst)
        {
            Entity = inst;
        }

        /// <summary>
        /// Stores the caller's dictionaries by reference in place of the initializers, so passing
        /// null leaves the field null.
        /// </summary>
        public Row(string instance, Dictionary<string, string> roles, Dictionary<string, object> attributes, EntityKind kind = EntityKind.Instance)
        {
            Entity = instance;
            RelatedInstances = roles;
            AttributeValues = attributes;
            entKind = kind;
        }
    }
}
