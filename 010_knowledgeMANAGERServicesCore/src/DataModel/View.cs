/*
 * A data holder describing a named view with its type, subtype and relation type, plus an optional
 * open-ended dictionary of extra values.
 */
using System.Collections.Generic;

namespace knowledgeMANAGER.Services.Core.DataModel
{
    public class View
    {
        public int id;
        public string type;
        public string subType;
        public string relType;
        public string name;
        public string description;
        public string title;
        public Dictionary<string, object> additionalInformation;

        /// <summary>
        /// Leaves additionalInformation null, so readers must check it before indexing.
        /// </summary>
        public View(int id, string name, string description, string type, string subType, string relType)
        {
            this.id = id;
            this.name = name;
            this.description = description;
            this.type = type;
            this.subType = subType;
            this.relType = relType;
            // Title is copied once here, so later changes to name do not update title.
            this.title = this.name;
        }

        /// <summary>
        /// Stores the caller's dictionary reference as is, so later edits by either side are
        /// shared.
        /// </summary>
        public View(int id, string name, string description, string type, string subType, string relType, Dictionary<string, object> additionalInformation)
        {
            this.id = id;
            this.name = name;
            this.description = description;
            this.type = type;
            this.subType = subType;
            this.relType = relType;
            this.additionalInformation = additionalInformation;
            this.title = this.name;
        }
    }
}
