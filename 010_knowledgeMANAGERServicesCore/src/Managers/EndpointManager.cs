/*
 * Names the route segments the services use, as string constants added to the base endpoint
 * manager. They are grouped by area: relationships, languages, statistics and logs, generic
 * ontology views, search, attributes, statements, attributes for terms, baselines and validation.
 * Because they are public const values, they are copied into every assembly that reads them, so
 * changing a value means rebuilding those callers too. Constant names don't always match their
 * values, so go by the string.
 */
namespace knowledgeMANAGER.Services.Core.Managers
{
    public class EndpointManager : Cake.Services.Core.Managers.EndpointManager
    {
        public const string URI_SET_ACTIVE_USER = "setActiveUser";
        public const string URI_LANGUAGE_LANGUAGEINFO = "languagesInfo";
        public const string URI_LANGUAGE_TRANSLATION = "translation";
        public const string URI_LANGUAGE_TERMTRANSLATIONS = "termTranslations";
        /// <summary>
        /// The value is "getMetadata", which shares nothing with the constant's name.
        /// </summary>
        public const string URI_GET_METADATA_TREE_CHILDREN = "getMetadata";
        public const string URI_GET_RELATIONSHIP_BY_TERM = "getRelationshipByTerm";
        public const string URI_GET_RELATIONSHIPS = "getRelationships";
        /// <summary>
        /// Despite the GET_ prefix, this constant and the next three carry create, remove, delete
        /// and delete-translation actions.
        /// </summary>
        public const string URI_GET_RELATIONSHIP_CREATE = "createRelationship";
        public const string URI_GET_RELATIONSHIP_REMOVE = "removeRelationship";
        public const string URI_GET_RELATIONSHIP_DELETE = "deleteRelationship";
        public const string URI_GET_TRANSLATION_RELATIONSHIP_DELETE = "deleteTranslationRelationship";
        public const string URI_TURN_SYNONYM_RELATIONSHIP = "turnSynonymRelationship";

        /// <summary>
        /// These two relationship segments, for adding and updating, use a POST_ prefix, unlike the
        /// relationship group above.
        /// </summary>
        public const string URI_POST_RELATIONSHIP_ADD = "addNewRelationship";
        public const string URI_POST_RELATIONSHIP_UPDATE = "updateRelationship";
        public const string URI_STATS = "stats";
        public const string URI_DASHBOARD_GETSTATISTICS = "getStatistics";
        public const string URI_GET_ALL_LANGUAGE_USERS = "getAllLanguageUsers";
        public const string URI_GET_ALL_LANGUAGE_STATISTICS = "getAllLanguageStatistics";
        public const string URI_WINDOWS_AUTENTICATION= "windowsAuthentication";
        public const string URI_GET_LOG = "getLog";
        /// <summary>
        /// The value is just "status", without the get prefix the name suggests.
        /// </summary>
        public const string URI_GET_STATUS = "status";
        public const string URI_GET_CRUD_LOG = "getCRUDLog";
        public const string URI_GET_CRUD_LOG_BY_LANGUAGES = "getCRUDLogByLanguages";
        public const string URI_UPDATE_TERM = "updateTerm";
        public const string URI_ADD_TERM_TRANSLATION = "addTermTranslation";
        public const string URI_ADD_HIERARCHICAL_TERM = "addHierarchicalTerm";

        //Generic Ontology Methods
        public const string URI_GETLISTENTITY = "getlistentity";
        /// <summary>
        /// The value is "gettreeentity", which differs from the constant's name.
        /// </summary>
        public const string URI_GETTREENODES = "gettreeentity";
        public const string URI_GETTREECHILDREN = "gettreechildren";
        /// <summary>
        /// Like the baseline entries, these values are short generic words rather than full action
        /// names.
        /// </summary>
        public const string URI_HIERARCHY = "hierarchy";
        public const string URI_LIST = "list"; 
        public const string URI_GENERAL_GETALLTYPEOFVIEWAVAILABLE = "getalltypesofviewavailable";

        //Language Methods
        public const string URI_LANGUAGE = "language";
        public const string URI_LANGUAGE_GETLANGUAGEBYID = "getlanguagebyid";
        public const string URI_LANGUAGE_GETTERMSBYLANGUAGEID = "gettermsbylanguageid";
        /// <summary>
        /// Unlike the other, lowercase values in this group, this one is mixed case, so it must be
        /// kept exactly as written.
        /// </summary>
        public const string URI_LANGUAGE_GETTERMSBYLANGUAGESIDS = "GetTermsByLanguagesIds";
        public const string URI_SET_ACTIVE_LANGUAGE = "setActiveLanguages";
        public const string URI_GET_ACTIVE_LANGUAGE = "getActiveLanguages";

        //Search Methods
        public const string URI_SEARCH_SEARCHALL = "searchAll";

        //Attribute Methods
        public const string URI_GET_ATTRIBUTES = "getAttributes";
        /// <summary>
        /// The attribute, statement and attribute-for-term groups each follow the same four
        /// actions: get, get available, set and remove. Each value carries its group's name.
        /// </summary>
        public const string URI_GET_AVAILABLE_ATTRIBUTES = "getAvailableAttributes";
        public const string URI_SET_ATTRIBUTE = "setAttribute";
        public const string URI_REMOVE_ATTRIBUTE = "removeAttribute";

        // Statement Methods
        public const string URI_GET_STATEMENTS = "getStatements";
        public const string URI_GET_AVAILABLE_STATEMENTS = "getAvailableStatements";
        public const string URI_SET_STATEMENT = "setStatement";
        public const string URI_REMOVE_STATEMENT = "removeStatement";

        //AttributeForTerm Methods
        public const string URI_GET_ATTRIBUTEFORTERM = "getAttributeForTerm";
        public const string URI_GET_AVAILABLE_ATTRIBUTEFORTERM = "getAvailableAttributeForTerm";
        public const string URI_SET_ATTRIBUTEFORTERM = "setAttributeForTerm";
        public const string URI_REMOVE_ATTRIBUTEFORTERM = "removeAttributeForTerm";

        //Baseline
        public const string URI_BASELINE = "baseline";
        /// <summary>
        /// The group value is "baseline", and these entries are the bare verbs "get", "add" and
        /// "diff", so on their own they name only the action, not the area.
        /// </summary>
        public const string URI_GET_BASELINE = "get";
        public const string URI_ADD_BASELINE = "add";
        public const string URI_DIFF_BASELINE = "diff";
        public const string URI_GETTERMCHANGESBETWEENVERSIONS_BASELINE = "getTermChangesBetweenVersions";
        public const string URI_GETTERMCHANGESWITHBASELINE_BASELINE = "getTermChangesWithBaseline";

        //Validation
        public const string URI_VALIDATION = "validation";
        /// <summary>
        /// The only action in the validation group. It spells out its target in full, unlike the
        /// baseline verbs.
        /// </summary>
        public const string URI_SET_ALL_TERMS_IN_REVIEW = "setAllTermsInReview";
    }
}
