using System;
using System.Data;
using System.Runtime.Serialization;

namespace Lordario.Client
{
    #region Language
    /// <summary>
    /// Not marked [DataContract], so it is only used on the client side. Members take implicit
    /// values from 0 in declaration order, with ANY as 0, so inserting a code anywhere but the end
    /// shifts every later value.
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// Any language will do.
        /// </summary>
        ANY,
        /// <summary>
        /// Members are two-letter lowercase codes matched by name, so they must keep that spelling.
        /// </summary>
        en,
        pl,
        be,
        bg,
        cr,
        cy,
        cs,
        da,
        de,
        el,
        eo,
        es,
        et,
        fa,
        fi,
        fr,
        he,
        hu,
        hy,
        it,
        ja,
        ka,
        kl,
        ko,
        lb,
        lt,
        lv,
        nl,
        no,
        pt,
        ru,
        sk,
        sl,
        sq,
        sr,
        sv,
        tr,
        uk
    }
    #endregion

    #region MappingType
    /// <summary>
    /// Local is 0 and so is the default value of an unset MappingType field.
    /// </summary>
    public enum MappingType
    {
        /// <summary>
        /// Determine the mapping type from the word form (specified as method parameter).
        /// E.g. 'eat' (lowercase) and 'Eat' (cased) will map to 'eat/wordlower' and 'eat/wordupper', respectively.
        /// </summary>
        Local,

        /// <summary>
        /// Generate all possible mappings of a word form, i.e. 'eat', 'Eat' and 'EAT'.
        /// </summary>
        Default
    }
    #endregion

    #region Ordering
    /// <summary>
    /// None is 0, so an unset Ordering means no sort order is applied.
    /// </summary>
    public enum Ordering
    {
        None,
        Ascending, 
        Descending
    }
    #endregion

    #region OwlFormat
    /// <summary>
    /// Marked [DataContract] with [EnumMember] values so the format can cross the service boundary;
    /// members are exchanged by name, so renaming one breaks the contract with the server.
    /// </summary>
    [DataContract]
    public enum OwlFormat
    {
        [EnumMember]
        OWLXML,

        [EnumMember]
        RDFXML,
        OwlXml = OWLXML
    }
    #endregion

    #region RoleKind
    /// <summary>
    /// This is the lexical classification of roles (verbs).
    /// It provides 4 classes of verbs: normal (e.g. 'to be acquired by'), 
    /// past participle (i.e. last word is in a past participle form),
    /// simple past (idem on following complements), plural form.
    /// The 4 groups are disjoint.
    /// </summary>
    [DataContract]
    public enum RoleKind
    {
        /// <summary>
        /// Practically all verbs
        /// </summary>
        [EnumMember]
        Normal,

        /// <summary>
        /// 'acquired by', 'built by'
        /// For use in generating property names
        /// </summary>
        [EnumMember]
        PastParticiple,

        /// <summary>
        /// 'owed', 'designed'
        /// For use in generating property names
        /// </summary>
        [EnumMember]
        SimplePast,

        /// <summary>
        /// 'are', 'supply'
        /// These are never used for properties
        /// </summary>
        [EnumMember]
        PluralForm,
        // the editor support (029) names these word kinds too
        [EnumMember]
        Zero,
        [EnumMember]
        Inverse,
        [EnumMember]
        SAnd
    }
    #endregion

    #region StatementType
    /// <summary>
    /// Type of statement.
    /// </summary>
    [DataContract]
    public enum StatementType
    {
        /// <summary>
        /// The 'a is a b' class.
        /// </summary>
        [EnumMember]
        Concept,

        /// <summary>
        /// A statement like 'a b c'.
        /// </summary>
        [EnumMember]
        Rule,

        /// <summary>
        /// The verb in a rule.
        /// </summary>
        [EnumMember]
        Role,

        /// <summary>
        /// An instance.
        /// </summary>
        [EnumMember]
        Instance,

        /// <summary>
        /// An annotation (comment).
        /// </summary>
        [EnumMember]
        Annotation,

        /// <summary>
        /// A constraint (or restriction).
        /// </summary>
        [EnumMember]
        Constraint,

        /// <summary>
        /// A statement fragment (GetQueryForFragmentOf).
        /// </summary>
        [EnumMember]
        Statement,
    }
    #endregion
}
