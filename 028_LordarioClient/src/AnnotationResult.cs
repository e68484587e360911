/*
 * Carries one entity annotation over the service contract as plain strings and an untyped value.
 * The read-only members turn these strings into the entity kind and the annotation object that the
 * OWL export needs.
 */
using System.Runtime.Serialization;
using Lordario.CNL;

namespace Lordario.Client
{
    [DataContract]
    public class AnnotationResult
    {
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string SubjectType { get; set; }
        [DataMember]
        public string Property { get; set; }
        [DataMember]
        public object Value { get; set; }
        [DataMember]
        public string Language { get; set; }

        // The OWL export (ToOwl) reads an annotation as its subject, the subject's kind and the value.
        public string QueryOrEntity { get { return Subject; } }

        /// <summary>
        /// Parsing ignores letter case; a null SubjectType, or one that names no EntityKind member,
        /// makes Enum.Parse throw.
        /// </summary>
        public Lordario.ARS.EntityKind EntityType { get { return (Lordario.ARS.EntityKind)System.Enum.Parse(typeof(Lordario.ARS.EntityKind), SubjectType, true); } }

        /// <summary>
        /// Builds a new annotation object on every read.
        /// </summary>
        public W3CAnnotation AnnotationObject { get { return new W3CAnnotation(true) { Type = Property, Value = Value, Language = Language }; } }

    }
}
