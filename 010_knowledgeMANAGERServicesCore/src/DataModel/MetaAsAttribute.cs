/*
 * Holds one attribute's metadata with value equality. Two instances are equal when id,
 * description, meaningYes, meaningNo, isVisible and name match. url, euros, the comment fields,
 * value and Status are ignored, so instances that differ only in those count as duplicates in sets
 * and dictionary keys.
 */
using Cake.Engine;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class MetaAsAttribute
    {
        public string id { get; set; }
        public string description { get; set; }
        public bool isVisible { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string additionalComments { get; set; }
        public string additionalCommentsNational { get; set; }
        public float euros { get; set; }
        public string meaningYes { get; set; }
        public string meaningNo { get; set; }

        public int value { get; set; }

        public TermStatus Status { get; set; }

        /// <summary>
        /// Returns false for null or any other type. String fields compare ordinally and
        /// case-sensitively, and two nulls match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MetaAsAttribute meta))
            {
                return false;
            }

            return id == meta.id && description == meta.description && meaningYes == meta.meaningYes
                && meaningNo == meta.meaningNo && isVisible == meta.isVisible && name == meta.name;
        }

        /// <summary>
        /// Starts from 17 times 23, then folds in each field by multiplying by 23 and adding its
        /// hash, with a null string adding 0.
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares.
            int hashCode = unchecked(17 * 23);

            hashCode = hashCode * 23 + (id?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (description?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (meaningYes?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (meaningNo?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (name?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + isVisible.GetHashCode();

            return hashCode;
        }
    }
}
