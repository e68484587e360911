/*
 * Converts a form name plus an entity kind into a three-character label and back, and maps ARS
 * entity kinds to lowercase kind strings. A label is the two-letter form code followed by the
 * one-letter kind code. FormKind2Label builds it, and Label2Form and Label2Kind each read one part
 * back. Any value outside the listed cases throws NotSupportedException.
 */
using System;

namespace Lordario.Graph
{
    public static class LinkedDataTools
    {
        /// <summary>
        /// The form is checked first, so a bad form throws before the kind is looked at, and
        /// matching is case-sensitive. For example, kind "role" with form "PastParticiple" gives
        /// "pp", then "R", so the result is "ppR".
        /// </summary>
        public static string FormKind2Label(string kind, string form)
        {
            string str = "";
            switch (form)
            {
                case "NormalForm":
                    str = "sg";
                    break;
                case "PastParticiple":
                    str = "pp";
                    break;
                case "SimplePast":
                    str = "sp";
                    break;
                case "PluralFormNoun":
                    str = "pn";
                    break;
                case "PluralFormVerb":
                    str = "pv";
                    break;
                default:
                    throw new NotSupportedException();
            }

            switch (kind)
            {
                case "instance":
                    str += "I";
                    break;
                case "role":
                    str += "R";
                    break;
                case "datarole":
                    str += "A";
                    break;
                case "concept":
                    str += "C";
                    break;
                default:
                    throw new NotSupportedException();
            }

            return str;
        }

        /// <summary>
        /// Reads only the third character, so "ppR" gives "role" and any characters after the third
        /// are ignored. A label shorter than three characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string Label2Kind(string label)
        {
            switch (label.Substring(2, 1))
            {
                case "I":
                    return "instance";
                case "R":
                    return "role";
                case "A":
                    return "datarole";
                case "C":
                    return "concept";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Reads the first two characters and undoes the form switch in FormKind2Label, so "ppR"
        /// gives "PastParticiple".
        /// </summary>
        public static string Label2Form(string label)
        {
            switch (label.Substring(0, 2))
            {
                case "sg":
                    return "NormalForm";
                case "pp":
                    return "PastParticiple";
                case "sp":
                    return "SimplePast";
                case "pn":
                    return "PluralFormNoun";
                case "pv":
                    return "PluralFormVerb";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Datatype, SWRLVariable and Annotation map to strings that FormKind2Label rejects. Only
        /// the instance, role, datarole and concept results can be turned into labels.
        /// </summary>
        public static string ARSKindToKind(Lordario.ARS.EntityKind kind)
        {
            switch (kind)
            {
                case Lordario.ARS.EntityKind.Concept:
                    return "concept";
                case Lordario.ARS.EntityKind.Role:
                    return "role";
                case Lordario.ARS.EntityKind.DataRole:
                    return "datarole";
                case Lordario.ARS.EntityKind.Datatype:
                    return "datatype";
                case Lordario.ARS.EntityKind.Instance:
                    return "instance";
                case Lordario.ARS.EntityKind.SWRLVariable:
                    return "swrlvariable";
                case Lordario.ARS.EntityKind.Annotation:
                    return "annotation";
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
