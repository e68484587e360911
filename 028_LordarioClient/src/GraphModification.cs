/*
 * A serializable description of one graph change: a subject–verb–object triple plus the kind and
 * the type of the change.
 */
using System;
using System.Runtime.Serialization;

namespace Lordario.Client
{
    [DataContract]
    public class GraphModification
    {
        /// <summary>
        /// This member is serialized under its own name, so renaming the property changes the data
        /// member name that peers expect.
        /// </summary>
        [DataMember]
        public GraphModificationKind ModifiactionKind { get; set; }

        [DataMember]
        public GraphModificationType ModifiactionType { get; set; }


        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Verb { get; set; }

        [DataMember]
        public object Object { get; set; }
    }
}
