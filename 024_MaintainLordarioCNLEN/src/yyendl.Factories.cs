/*
 * Builds parser-related objects on demand: each public static method takes a Parser, passes it
 * unchanged to the constructor of one type, and returns the new instance typed as object. Every
 * method has the same shape, object(Parser), so any of them can be stored and called the same way
 * as the others without knowing which concrete type it builds. None of the methods reads or writes
 * any field, so they share no state and need no call order; the order in which they appear here
 * has no effect on behaviour. Callers get back object and must cast the result to use anything
 * specific to the built type.
 */
namespace Maintain.Lordario.CNL.EN
{
    using Tools;


    public partial class yyendl : Tools.YyParser
    {
        /// <summary>
        /// Every factory below follows this pattern: the parser given is the only input, it is
        /// forwarded as is to the constructor, and no check, conversion or caching happens here.
        /// Each call runs new, so two calls always return two distinct objects even with the same
        /// parser. Whatever the constructor does with the parser, including any exception it
        /// throws, reaches the caller directly.
        /// </summary>
        public static object exeargs_f23e9daeff3b401c9c58511c94a9e531_factory( Parser yyp ) { return new exeargs_f23e9daeff3b401c9c58511c94a9e531( yyp ); }

        /// <summary>
        /// Names with a long suffix build their own separate type, not a flavour of the type with
        /// the shorter name. Editing or removing one must be done by exact full name, because a
        /// near-identical neighbour would still compile and silently build the wrong object.
        /// </summary>
        public static object orObjectRoleExprChain_2852658f45b84434a33d0eaf3e15ec4b_factory( Parser yyp ) { return new orObjectRoleExprChain_2852658f45b84434a33d0eaf3e15ec4b( yyp ); }

        /// <summary>
        /// A factory whose name has no suffix builds the type of the same name; the factory's name
        /// is always the type's name plus _factory, which keeps lookups by name predictable when
        /// new ones are added.
        /// </summary>
        public static object boundTop_factory( Parser yyp ) { return new boundTop( yyp ); }

        public static object word_number_981da2da7e174ae5abe93ce7a6810650_factory( Parser yyp ) { return new word_number_981da2da7e174ae5abe93ce7a6810650( yyp ); }

        /// <summary>
        /// oobjectBnd_a8808e70738546c49703575b1dd81bc9 and plain oobjectBnd further down are two
        /// separate types with two separate factories; changing what one builds has no effect on
        /// the other.
        /// </summary>
        public static object oobjectBnd_a8808e70738546c49703575b1dd81bc9_factory( Parser yyp ) { return new oobjectBnd_a8808e70738546c49703575b1dd81bc9( yyp ); }

        public static object notRoleWithXY_factory( Parser yyp ) { return new notRoleWithXY( yyp ); }

        public static object datavalList_factory( Parser yyp ) { return new datavalList( yyp ); }

        public static object word_number_75f2321ead0a4cfc83ea0d3773bc314d_factory( Parser yyp ) { return new word_number_75f2321ead0a4cfc83ea0d3773bc314d( yyp ); }

        public static object boundTotal_fe3a4de9a3b14e82b4b653f679441ea8_factory( Parser yyp ) { return new boundTotal_fe3a4de9a3b14e82b4b653f679441ea8( yyp ); }

        /// <summary>
        /// This factory and StrData_factory further down construct different types, so a caller
        /// holding one result cannot assume it is the other's type when casting.
        /// </summary>
        public static object StrData_9dc0dc7d48e847d1bc4eecc2e66396e9_factory( Parser yyp ) { return new StrData_9dc0dc7d48e847d1bc4eecc2e66396e9( yyp ); }

        public static object doesNot_67a6a510ed9d4715bc8425db29007dc3_factory( Parser yyp ) { return new doesNot_67a6a510ed9d4715bc8425db29007dc3( yyp ); }

        /// <summary>
        /// exerule has three factories in this file (this one and two with suffixes further down),
        /// each constructing its own type; all three take the same parser argument and differ only
        /// in which constructor they run.
        /// </summary>
        public static object exerule_factory( Parser yyp ) { return new exerule( yyp ); }

        public static object subjectNo_factory( Parser yyp ) { return new subjectNo( yyp ); }

        public static object objectr_io_44f9eee300b54cc7aae5e4c43194f792_factory( Parser yyp ) { return new objectr_io_44f9eee300b54cc7aae5e4c43194f792( yyp ); }

        public static object doesNotBy_9d7db98f4a6c4fad8d7f841a50648ef5_factory( Parser yyp ) { return new doesNotBy_9d7db98f4a6c4fad8d7f841a50648ef5( yyp ); }

        public static object word_number_ec970740411e4509b5142f4bd05b6fa1_factory( Parser yyp ) { return new word_number_ec970740411e4509b5142f4bd05b6fa1( yyp ); }

        public static object subjectEvery_factory( Parser yyp ) { return new subjectEvery( yyp ); }

        public static object subjectThe_3f4841237e664e23a1699a5f3d56eb2a_factory( Parser yyp ) { return new subjectThe_3f4841237e664e23a1699a5f3d56eb2a( yyp ); }

        public static object doesNotBy_43fce61aae904d4990c5f1b1fadba106_factory( Parser yyp ) { return new doesNotBy_43fce61aae904d4990c5f1b1fadba106( yyp ); }

        /// <summary>
        /// isBeAre here and isBeAre_47a76d818eae4f52bc9c2546871c518c further down are separate
        /// types, so the object returned depends only on which of the two methods is called.
        /// </summary>
        public static object isBeAre_factory( Parser yyp ) { return new isBeAre( yyp ); }

        public static object Bool_15714aa25dac4a4fb7987bffbf23025d_factory( Parser yyp ) { return new Bool_15714aa25dac4a4fb7987bffbf23025d( yyp ); }

        public static object oobjectSomething_a6d99e6f4330491a84b09466b8c89c41_factory( Parser yyp ) { return new oobjectSomething_a6d99e6f4330491a84b09466b8c89c41( yyp ); }

        /// <summary>
        /// notidentobject has five factories in this file, four with suffixes and one plain; the
        /// returned objects share no instance, since each call constructs afresh.
        /// </summary>
        public static object notidentobject_4cce651e802741979f0ea96c15810ba5_factory( Parser yyp ) { return new notidentobject_4cce651e802741979f0ea96c15810ba5( yyp ); }

        public static object bound_eab3dd26d1784f33ba1edb6c2e0df197_factory( Parser yyp ) { return new bound_eab3dd26d1784f33ba1edb6c2e0df197( yyp ); }

        public static object bound_e0e7dfcf0054442eaaa1b02a8af8c971_factory( Parser yyp ) { return new bound_e0e7dfcf0054442eaaa1b02a8af8c971( yyp ); }

        public static object andComma_factory( Parser yyp ) { return new andComma( yyp ); }

        public static object singleThingThat_7ef17c8793d24039bcd9b65a1da02090_factory( Parser yyp ) { return new singleThingThat_7ef17c8793d24039bcd9b65a1da02090( yyp ); }

        /// <summary>
        /// A name with two suffixes builds yet another type:
        /// modality_118f7ebbe1be4b7a95f1d435e394e096_28bd5a230d4d4f07a4ed44e72530e573 is not the
        /// same as modality_118f7ebbe1be4b7a95f1d435e394e096 further down, even though the first
        /// part matches. A search for the shorter name will also find this longer one, so edits by
        /// search need care.
        /// </summary>
        public static object modality_118f7ebbe1be4b7a95f1d435e394e096_28bd5a230d4d4f07a4ed44e72530e573_factory( Parser yyp ) { return new modality_118f7ebbe1be4b7a95f1d435e394e096_28bd5a230d4d4f07a4ed44e72530e573( yyp ); }

        public static object word_number_a91f1703bf1e4334b7e4419810cdc0b4_037aa543cf164010a99c917938375068_factory( Parser yyp ) { return new word_number_a91f1703bf1e4334b7e4419810cdc0b4_037aa543cf164010a99c917938375068( yyp ); }

        public static object word_number_dcc8a5a62d704cc280a0eef9ab08c94c_31ade3ebb58442dc9a8b7b05a3d8b252_factory( Parser yyp ) { return new word_number_dcc8a5a62d704cc280a0eef9ab08c94c_31ade3ebb58442dc9a8b7b05a3d8b252( yyp ); }

        public static object condition_factory( Parser yyp ) { return new condition( yyp ); }

        /// <summary>
        /// objectRoleExpr2 has six factories in this file: this one, four more with suffixes, and
        /// the plain one near the end. Each returns a different type.
        /// </summary>
        public static object objectRoleExpr2_af9d9cbe01694b9d9a3d02709a764272_factory( Parser yyp ) { return new objectRoleExpr2_af9d9cbe01694b9d9a3d02709a764272( yyp ); }

        public static object doesNotBy_fa850477d0864203b0c12f6ac34311cf_factory( Parser yyp ) { return new doesNotBy_fa850477d0864203b0c12f6ac34311cf( yyp ); }

        public static object notidentobject_8bdb9aa70a1646b5976308ff337bddb7_factory( Parser yyp ) { return new notidentobject_8bdb9aa70a1646b5976308ff337bddb7( yyp ); }

        public static object oobjectBnd_factory( Parser yyp ) { return new oobjectBnd( yyp ); }

        public static object equivalence2_96e1e1a8002f455fb2b01abde5ee05c6_factory( Parser yyp ) { return new equivalence2_96e1e1a8002f455fb2b01abde5ee05c6( yyp ); }

        public static object oobjectOnly_factory( Parser yyp ) { return new oobjectOnly( yyp ); }

        public static object word_number_40e766f9ed6a4c2a94f8bf4f1a4509aa_factory( Parser yyp ) { return new word_number_40e766f9ed6a4c2a94f8bf4f1a4509aa( yyp ); }

        public static object role_1dbb45128c3f4414b95f884cb5a89a75_factory( Parser yyp ) { return new role_1dbb45128c3f4414b95f884cb5a89a75( yyp ); }

        public static object comparer_factory( Parser yyp ) { return new comparer( yyp ); }

        /// <summary>
        /// Two comparer factories with double suffixes sit side by side; they build different types
        /// even though both names begin with comparer_.
        /// </summary>
        public static object comparer_6ad8209b7671426e8fd6b9d5cb0400fe_ac6c7aaaead64125b2d1ea25acec70f6_factory( Parser yyp ) { return new comparer_6ad8209b7671426e8fd6b9d5cb0400fe_ac6c7aaaead64125b2d1ea25acec70f6( yyp ); }

        public static object comparer_655584c2fbf944de94c6e88878c0ad78_a0be88924169473a8edc753d2ce6e02a_factory( Parser yyp ) { return new comparer_655584c2fbf944de94c6e88878c0ad78_a0be88924169473a8edc753d2ce6e02a( yyp ); }

        public static object modality_118f7ebbe1be4b7a95f1d435e394e096_factory( Parser yyp ) { return new modality_118f7ebbe1be4b7a95f1d435e394e096( yyp ); }

        public static object orComma_c8af83570f684e7ba3c6fd4206710838_factory( Parser yyp ) { return new orComma_c8af83570f684e7ba3c6fd4206710838( yyp ); }

        public static object subsumption_if_factory( Parser yyp ) { return new subsumption_if( yyp ); }

        /// <summary>
        /// Second of the three exerule factories; it returns the suffixed type, not plain exerule.
        /// </summary>
        public static object exerule_fd3f169d4aa64703a4d62fee54586466_factory( Parser yyp ) { return new exerule_fd3f169d4aa64703a4d62fee54586466( yyp ); }

        public static object oobjectRelated_factory( Parser yyp ) { return new oobjectRelated( yyp ); }

        public static object subjectNothing_d9baf329567b403389a4cb11b3df67c3_factory( Parser yyp ) { return new subjectNothing_d9baf329567b403389a4cb11b3df67c3( yyp ); }

        public static object word_number_d58e6001a8e040a09bcdd911e4252fc3_factory( Parser yyp ) { return new word_number_d58e6001a8e040a09bcdd911e4252fc3( yyp ); }

        public static object datarolesubsumption_factory( Parser yyp ) { return new datarolesubsumption( yyp ); }

        public static object singleName_factory( Parser yyp ) { return new singleName( yyp ); }

        public static object andComma_3e47746038b340df80ba55ceb73d695f_factory( Parser yyp ) { return new andComma_3e47746038b340df80ba55ceb73d695f( yyp ); }

        public static object roledisjoint2_94af29ea774c4c9eae7bd55170e4b9c4_factory( Parser yyp ) { return new roledisjoint2_94af29ea774c4c9eae7bd55170e4b9c4( yyp ); }

        public static object subsumption_a3bc30181f0a445896cc3c54d15c95fb_factory( Parser yyp ) { return new subsumption_a3bc30181f0a445896cc3c54d15c95fb( yyp ); }

        public static object subject_factory( Parser yyp ) { return new subject( yyp ); }

        public static object orloop_factory( Parser yyp ) { return new orloop( yyp ); }

        public static object word_number_e529de3e55844935b1e728a80d66aeb4_factory( Parser yyp ) { return new word_number_e529de3e55844935b1e728a80d66aeb4( yyp ); }

        public static object oobjectA_2fc9b2e025194910a2c99f859cbbc60b_factory( Parser yyp ) { return new oobjectA_2fc9b2e025194910a2c99f859cbbc60b( yyp ); }

        public static object bound_5b22531510784f1ab78fdcae1dee4857_factory( Parser yyp ) { return new bound_5b22531510784f1ab78fdcae1dee4857( yyp ); }

        /// <summary>
        /// comparer_70a1efd58b814823beb1d3279c2ad819 here and
        /// comparer_70a1efd58b814823beb1d3279c2ad819_ebbf2b90c0f94688a1d727b98c626c1e further down
        /// share a prefix but are separate types with separate constructors.
        /// </summary>
        public static object comparer_70a1efd58b814823beb1d3279c2ad819_factory( Parser yyp ) { return new comparer_70a1efd58b814823beb1d3279c2ad819( yyp ); }

        public static object instanceList_163bd5cfae13485083fbb5752af73239_factory( Parser yyp ) { return new instanceList_163bd5cfae13485083fbb5752af73239( yyp ); }

        /// <summary>
        /// condition_is has three factories in this file (this one, plain condition_is and another
        /// suffixed one); which object comes back depends only on the method called.
        /// </summary>
        public static object condition_is_74e98ce464254921b7a08cd25aebd68a_factory( Parser yyp ) { return new condition_is_74e98ce464254921b7a08cd25aebd68a( yyp ); }

        public static object modality_ad9de0e6d52d4899acee71e582a9d2f7_712f7333b77949ab9ddde2bd715a78cb_factory( Parser yyp ) { return new modality_ad9de0e6d52d4899acee71e582a9d2f7_712f7333b77949ab9ddde2bd715a78cb( yyp ); }

        public static object subjectNo_204534255af94e77abbe27c53bfb0e91_factory( Parser yyp ) { return new subjectNo_204534255af94e77abbe27c53bfb0e91( yyp ); }

        public static object objectRoleExpr2_379c7109f5cf4790b3ee7d97e0deb171_factory( Parser yyp ) { return new objectRoleExpr2_379c7109f5cf4790b3ee7d97e0deb171( yyp ); }

        public static object dataval_factory( Parser yyp ) { return new dataval( yyp ); }

        public static object doesNot_factory( Parser yyp ) { return new doesNot( yyp ); }

        public static object andanyrolechain_24612f590312451ba933e27854d73dd3_factory( Parser yyp ) { return new andanyrolechain_24612f590312451ba933e27854d73dd3( yyp ); }

        public static object word_number_d39edf05f34242459ed223b567b85aa4_factory( Parser yyp ) { return new word_number_d39edf05f34242459ed223b567b85aa4( yyp ); }

        public static object instancer_a1d11f635e0348aa9d1c5a1187688762_factory( Parser yyp ) { return new instancer_a1d11f635e0348aa9d1c5a1187688762( yyp ); }

        public static object orComma_4ccf037281ea4e4298bc19f81cba3fd5_factory( Parser yyp ) { return new orComma_4ccf037281ea4e4298bc19f81cba3fd5( yyp ); }

        public static object roleequivalence2_factory( Parser yyp ) { return new roleequivalence2( yyp ); }

        public static object objectRoleExpr2_75bc270929c244569297b871f9d8d87d_factory( Parser yyp ) { return new objectRoleExpr2_75bc270929c244569297b871f9d8d87d( yyp ); }

        public static object abstractbound_factory( Parser yyp ) { return new abstractbound( yyp ); }

        public static object swrlrule_factory( Parser yyp ) { return new swrlrule( yyp ); }

        public static object nosubsumption_9c6749e260a94220b612422e3584effc_factory( Parser yyp ) { return new nosubsumption_9c6749e260a94220b612422e3584effc( yyp ); }

        public static object modality_ad9de0e6d52d4899acee71e582a9d2f7_factory( Parser yyp ) { return new modality_ad9de0e6d52d4899acee71e582a9d2f7( yyp ); }

        public static object modality_0b5f66880de04c4fbc41829ca8c28bdf_factory( Parser yyp ) { return new modality_0b5f66880de04c4fbc41829ca8c28bdf( yyp ); }

        public static object word_number_441821f4f1354258b9bf66525e6426b1_c784f028e5a14ddd9cf854fdbf412c2e_factory( Parser yyp ) { return new word_number_441821f4f1354258b9bf66525e6426b1_c784f028e5a14ddd9cf854fdbf412c2e( yyp ); }

        public static object word_number_aa68e6b57219477886722665d0b8d5a6_factory( Parser yyp ) { return new word_number_aa68e6b57219477886722665d0b8d5a6( yyp ); }

        public static object nosubject_factory( Parser yyp ) { return new nosubject( yyp ); }

        /// <summary>
        /// instancer and instancer_a1d11f635e0348aa9d1c5a1187688762 above are built by separate
        /// factories; the plain name does not act as a default for the suffixed one.
        /// </summary>
        public static object instancer_factory( Parser yyp ) { return new instancer( yyp ); }

        public static object comparer_aabf9e6956824a0c8a26e1549d179d79_1efa29132d28424c8f48f4d131c9f9e5_factory( Parser yyp ) { return new comparer_aabf9e6956824a0c8a26e1549d179d79_1efa29132d28424c8f48f4d131c9f9e5( yyp ); }

        public static object comparer_f00609f5923248079e358356d10f1f0b_factory( Parser yyp ) { return new comparer_f00609f5923248079e358356d10f1f0b( yyp ); }

        public static object bound_607de4df00ac471b8b514db374ca92f6_factory( Parser yyp ) { return new bound_607de4df00ac471b8b514db374ca92f6( yyp ); }

        public static object notidentobject_2556bc24c23644ebaba8d56e8a277ab5_factory( Parser yyp ) { return new notidentobject_2556bc24c23644ebaba8d56e8a277ab5( yyp ); }

        public static object clause_factory( Parser yyp ) { return new clause( yyp ); }

        /// <summary>
        /// exeargs and exeargs_f23e9daeff3b401c9c58511c94a9e531 at the top are two types; each
        /// factory always constructs exactly its own one.
        /// </summary>
        public static object exeargs_factory( Parser yyp ) { return new exeargs( yyp ); }

        public static object doesNot_eb78f4814c3f4b87b70d376dc27d80dd_factory( Parser yyp ) { return new doesNot_eb78f4814c3f4b87b70d376dc27d80dd( yyp ); }

        public static object andloop_ab9183bccedf495381bebaa4254c180b_factory( Parser yyp ) { return new andloop_ab9183bccedf495381bebaa4254c180b( yyp ); }

        public static object thatOrLoop_1422a42acd644d1581a4f9259feb47f8_factory( Parser yyp ) { return new thatOrLoop_1422a42acd644d1581a4f9259feb47f8( yyp ); }

        public static object oobjectCmp_factory( Parser yyp ) { return new oobjectCmp( yyp ); }

        public static object oobjectInstance_b331daef6fb14fe0987778934e58c7e4_factory( Parser yyp ) { return new oobjectInstance_b331daef6fb14fe0987778934e58c7e4( yyp ); }

        public static object word_number_072e1b0e4ff649ebb4315c73836c82c9_factory( Parser yyp ) { return new word_number_072e1b0e4ff649ebb4315c73836c82c9( yyp ); }

        public static object identobject_name_838aac71843e4e1dad037d6896b6eee6_factory( Parser yyp ) { return new identobject_name_838aac71843e4e1dad037d6896b6eee6( yyp ); }

        /// <summary>
        /// Plain single is built here; singleName, singleOneOf, singleThing and the singleThingThat
        /// variants each have their own factory and are not produced by this one.
        /// </summary>
        public static object single_factory( Parser yyp ) { return new single( yyp ); }

        public static object condition_result_sub_3907d5da7e214dfb88d374fb5adc35dc_factory( Parser yyp ) { return new condition_result_sub_3907d5da7e214dfb88d374fb5adc35dc( yyp ); }

        public static object singleOneOf_factory( Parser yyp ) { return new singleOneOf( yyp ); }

        public static object word_number_dcc8a5a62d704cc280a0eef9ab08c94c_factory( Parser yyp ) { return new word_number_dcc8a5a62d704cc280a0eef9ab08c94c( yyp ); }

        public static object objectr_factory( Parser yyp ) { return new objectr( yyp ); }

        public static object objectRoleExpr1_factory( Parser yyp ) { return new objectRoleExpr1( yyp ); }

        public static object identobject_name_bdb96d849c04477491ee25cf9d440ed3_factory( Parser yyp ) { return new identobject_name_bdb96d849c04477491ee25cf9d440ed3( yyp ); }

        public static object objectRoleExpr1_74ade734b6ee4537b351018365f625c3_factory( Parser yyp ) { return new objectRoleExpr1_74ade734b6ee4537b351018365f625c3( yyp ); }

        public static object identobject_factory( Parser yyp ) { return new identobject( yyp ); }

        /// <summary>
        /// Like all the others, this factory constructs a fresh object on each call; nothing is
        /// reused between calls, even with the same parser.
        /// </summary>
        public static object paragraph_factory( Parser yyp ) { return new paragraph( yyp ); }

        public static object word_number_b26043e014cb4c29afbe9cc661f9282b_c8bff7b720694262a52fd2c74aed9454_factory( Parser yyp ) { return new word_number_b26043e014cb4c29afbe9cc661f9282b_c8bff7b720694262a52fd2c74aed9454( yyp ); }

        public static object comparer_c83934d476f84d07b5a21a505db2d9d4_26e80a3ce12848da987567142101dd0c_factory( Parser yyp ) { return new comparer_c83934d476f84d07b5a21a505db2d9d4_26e80a3ce12848da987567142101dd0c( yyp ); }

        public static object nosubsumption_factory( Parser yyp ) { return new nosubsumption( yyp ); }

        public static object objectRoleExpr_factory( Parser yyp ) { return new objectRoleExpr( yyp ); }

        public static object comparer_8f0a1163a98f4c4082075cdc92eb39a2_factory( Parser yyp ) { return new comparer_8f0a1163a98f4c4082075cdc92eb39a2( yyp ); }

        public static object exclusives_3856195ca9de46d78fb177b5e3f3d4d4_factory( Parser yyp ) { return new exclusives_3856195ca9de46d78fb177b5e3f3d4d4( yyp ); }

        public static object word_number_31c5435319ee430f9946354dcdaef364_a352fad4d8a64f5eb1cfa98ae276c005_factory( Parser yyp ) { return new word_number_31c5435319ee430f9946354dcdaef364_a352fad4d8a64f5eb1cfa98ae276c005( yyp ); }

        public static object condition_definition_440b42866af2429cb369bdc549b5fd8f_factory( Parser yyp ) { return new condition_definition_440b42866af2429cb369bdc549b5fd8f( yyp ); }

        public static object objectRoleExpr2_e6401019bd204db69a2eabbc152c09c7_factory( Parser yyp ) { return new objectRoleExpr2_e6401019bd204db69a2eabbc152c09c7( yyp ); }

        public static object isBeAre_47a76d818eae4f52bc9c2546871c518c_factory( Parser yyp ) { return new isBeAre_47a76d818eae4f52bc9c2546871c518c( yyp ); }

        public static object identobject_name_1040ad09678a4a5fb201f5c9f5b6be4e_factory( Parser yyp ) { return new identobject_name_1040ad09678a4a5fb201f5c9f5b6be4e( yyp ); }

        /// <summary>
        /// Plain word_number_a91f1703bf1e4334b7e4419810cdc0b4 is built here; the variant with a
        /// second suffix further up is a different type built by its own factory.
        /// </summary>
        public static object word_number_a91f1703bf1e4334b7e4419810cdc0b4_factory( Parser yyp ) { return new word_number_a91f1703bf1e4334b7e4419810cdc0b4( yyp ); }

        public static object condition_result_role_4a2cb358af2742f19ed9e4d1f74734ca_factory( Parser yyp ) { return new condition_result_role_4a2cb358af2742f19ed9e4d1f74734ca( yyp ); }

        public static object annotation_6cf3274121df4cdcbbaac013121046e1_factory( Parser yyp ) { return new annotation_6cf3274121df4cdcbbaac013121046e1( yyp ); }

        public static object comparer_70a1efd58b814823beb1d3279c2ad819_ebbf2b90c0f94688a1d727b98c626c1e_factory( Parser yyp ) { return new comparer_70a1efd58b814823beb1d3279c2ad819_ebbf2b90c0f94688a1d727b98c626c1e( yyp ); }

        public static object comparer_ccd96e98c60245b9b4349d7991665f89_factory( Parser yyp ) { return new comparer_ccd96e98c60245b9b4349d7991665f89( yyp ); }

        /// <summary>
        /// This is the only notidentobject factory without a suffix; the four suffixed ones build
        /// different types.
        /// </summary>
        public static object notidentobject_factory( Parser yyp ) { return new notidentobject( yyp ); }

        public static object condition_result_sub_factory( Parser yyp ) { return new condition_result_sub( yyp ); }

        public static object notidentobject_ff30b4d3cb074cec87f239ba30f6eb31_factory( Parser yyp ) { return new notidentobject_ff30b4d3cb074cec87f239ba30f6eb31( yyp ); }

        public static object roleWithXY_af8bbc5ffddc4a37b448a118ef1c4167_factory( Parser yyp ) { return new roleWithXY_af8bbc5ffddc4a37b448a118ef1c4167( yyp ); }

        public static object condition_is_factory( Parser yyp ) { return new condition_is( yyp ); }

        public static object modality_fc1e516e428d41f19532bf2c4424b0db_factory( Parser yyp ) { return new modality_fc1e516e428d41f19532bf2c4424b0db( yyp ); }

        public static object condition_role_2721d588f51e4c8a85f13ef9f2bde5c0_factory( Parser yyp ) { return new condition_role_2721d588f51e4c8a85f13ef9f2bde5c0( yyp ); }

        public static object role_5162ef88d80e419bbcb8fa72735240d0_factory( Parser yyp ) { return new role_5162ef88d80e419bbcb8fa72735240d0( yyp ); }

        public static object boundTotal_4908c02ef96944b198b2b7a6761eadb3_factory( Parser yyp ) { return new boundTotal_4908c02ef96944b198b2b7a6761eadb3( yyp ); }

        public static object condition_result_is_424abf87899343168081c487568de18b_factory( Parser yyp ) { return new condition_result_is_424abf87899343168081c487568de18b( yyp ); }

        public static object sentence_factory( Parser yyp ) { return new sentence( yyp ); }

        public static object word_number_5750727f421341289218fab2e2c0db7c_factory( Parser yyp ) { return new word_number_5750727f421341289218fab2e2c0db7c( yyp ); }

        public static object word_number_465e4a08e82b40e6a330fcc62925f430_factory( Parser yyp ) { return new word_number_465e4a08e82b40e6a330fcc62925f430( yyp ); }

        public static object singleNameThat_a177d3365e0b48c1bbb88d2638b39fbc_factory( Parser yyp ) { return new singleNameThat_a177d3365e0b48c1bbb88d2638b39fbc( yyp ); }

        /// <summary>
        /// Third exerule factory; it builds a type separate from the other two.
        /// </summary>
        public static object exerule_d95650ee335642529d1a8a572d323914_factory( Parser yyp ) { return new exerule_d95650ee335642529d1a8a572d323914( yyp ); }

        public static object modality_0cea52c8b97346c585542688c7dd0b1a_factory( Parser yyp ) { return new modality_0cea52c8b97346c585542688c7dd0b1a( yyp ); }

        public static object condition_data_property_factory( Parser yyp ) { return new condition_data_property( yyp ); }

        public static object andanyrolechain_3f14caebccd345c49bd9c2faf865fff6_factory( Parser yyp ) { return new andanyrolechain_3f14caebccd345c49bd9c2faf865fff6( yyp ); }

        public static object roleequivalence2_2cf91a73a953441fba4e0c53764ff814_factory( Parser yyp ) { return new roleequivalence2_2cf91a73a953441fba4e0c53764ff814( yyp ); }

        public static object aAn_ddd6b1e342754e9882b9e08dd98d17d0_factory( Parser yyp ) { return new aAn_ddd6b1e342754e9882b9e08dd98d17d0( yyp ); }

        public static object DateTimeData_factory( Parser yyp ) { return new DateTimeData( yyp ); }

        public static object notRoleWithXY_edb3ba6d0a7c40f8b828949b4ec8c3ed_factory( Parser yyp ) { return new notRoleWithXY_edb3ba6d0a7c40f8b828949b4ec8c3ed( yyp ); }

        public static object word_number_aa68e6b57219477886722665d0b8d5a6_88610c8b3d1e4f358f47feff607fa0ae_factory( Parser yyp ) { return new word_number_aa68e6b57219477886722665d0b8d5a6_88610c8b3d1e4f358f47feff607fa0ae( yyp ); }

        public static object bound_01a956f0f47542d88b466463764d242b_factory( Parser yyp ) { return new bound_01a956f0f47542d88b466463764d242b( yyp ); }

        /// <summary>
        /// condition_result and the condition_result_is, condition_result_role and
        /// condition_result_sub families each have their own factories; none of them builds
        /// another's type.
        /// </summary>
        public static object condition_result_factory( Parser yyp ) { return new condition_result( yyp ); }

        public static object condition_is_ca00057fb42842ca851af46fbb036b62_factory( Parser yyp ) { return new condition_is_ca00057fb42842ca851af46fbb036b62( yyp ); }

        public static object condition_result_is_factory( Parser yyp ) { return new condition_result_is( yyp ); }

        public static object word_number_96e013344c79424fb6a06c36888fdfdf_factory( Parser yyp ) { return new word_number_96e013344c79424fb6a06c36888fdfdf( yyp ); }

        public static object word_number_441821f4f1354258b9bf66525e6426b1_factory( Parser yyp ) { return new word_number_441821f4f1354258b9bf66525e6426b1( yyp ); }

        public static object objectRoleExpr1_82b4ec68a03b4a0baec6a00e2dbc9d03_factory( Parser yyp ) { return new objectRoleExpr1_82b4ec68a03b4a0baec6a00e2dbc9d03( yyp ); }

        public static object comparer_0f1dd7d534bb47c694d8f6905a51f2ec_factory( Parser yyp ) { return new comparer_0f1dd7d534bb47c694d8f6905a51f2ec( yyp ); }

        public static object word_number_96e013344c79424fb6a06c36888fdfdf_cf1d0ea290d54dd6aec6f9a31875fae5_factory( Parser yyp ) { return new word_number_96e013344c79424fb6a06c36888fdfdf_cf1d0ea290d54dd6aec6f9a31875fae5( yyp ); }

        /// <summary>
        /// Plain StrData, separate from the suffixed StrData type near the top of the class.
        /// </summary>
        public static object StrData_factory( Parser yyp ) { return new StrData( yyp ); }

        public static object oobjectA_459d453b41c54652b3a624c9f74fc172_factory( Parser yyp ) { return new oobjectA_459d453b41c54652b3a624c9f74fc172( yyp ); }

        public static object objectr_nio_fc703c778d55450796a05a86e0199999_factory( Parser yyp ) { return new objectr_nio_fc703c778d55450796a05a86e0199999( yyp ); }

        /// <summary>
        /// This is the only factory that names its type with a namespace prefix. Tools.error always
        /// resolves to the error type in Tools, even if another type named error is visible here,
        /// so the object returned always comes from that namespace.
        /// </summary>
        public static object error_factory( Parser yyp ) { return new Tools.error( yyp ); }

        public static object instanceBigName_03615956f93d4314beda0652e012addd_factory( Parser yyp ) { return new instanceBigName_03615956f93d4314beda0652e012addd( yyp ); }

        public static object condition_exists_f0024d6d5d454405ab04054b9d686a79_factory( Parser yyp ) { return new condition_exists_f0024d6d5d454405ab04054b9d686a79( yyp ); }

        public static object objectRoleExpr2_e7eb449c54014b0c9b65b223693d8dfe_factory( Parser yyp ) { return new objectRoleExpr2_e7eb449c54014b0c9b65b223693d8dfe( yyp ); }

        public static object singleThingThat_ba3d0247d25d4174b93db5cc1558841d_factory( Parser yyp ) { return new singleThingThat_ba3d0247d25d4174b93db5cc1558841d( yyp ); }

        public static object modality_05102dc71400438fac637da78a164292_factory( Parser yyp ) { return new modality_05102dc71400438fac637da78a164292( yyp ); }

        public static object objectRoleExpr3_factory( Parser yyp ) { return new objectRoleExpr3( yyp ); }

        /// <summary>
        /// The plain objectRoleExpr2 factory; its five suffixed relatives above build other types
        /// and are not substitutes for it.
        /// </summary>
        public static object objectRoleExpr2_factory( Parser yyp ) { return new objectRoleExpr2( yyp ); }

        public static object haskey_982c2a9384a04ff29880664656437ed4_factory( Parser yyp ) { return new haskey_982c2a9384a04ff29880664656437ed4( yyp ); }

        public static object condition_result_is_1539783f498e4bfc95a4404c8d55aca0_factory( Parser yyp ) { return new condition_result_is_1539783f498e4bfc95a4404c8d55aca0( yyp ); }

        public static object role_74c1585a7c174e7d9a6265f8a6674608_factory( Parser yyp ) { return new role_74c1585a7c174e7d9a6265f8a6674608( yyp ); }

        public static object word_number_1f6454b1ad964e5a85b9d82b9f30e42e_d5c21329cb8542c2af21beee47b990b9_factory( Parser yyp ) { return new word_number_1f6454b1ad964e5a85b9d82b9f30e42e_d5c21329cb8542c2af21beee47b990b9( yyp ); }

        public static object singleThing_factory( Parser yyp ) { return new singleThing( yyp ); }

        public static object oobjectOnlyBnd_4840dac50df147df9376686b9b531dd1_factory( Parser yyp ) { return new oobjectOnlyBnd_4840dac50df147df9376686b9b531dd1( yyp ); }

        public static object thatOrLoop_factory( Parser yyp ) { return new thatOrLoop( yyp ); }

        /// <summary>
        /// A new factory added here only needs the same shape, public static object
        /// Name_factory(Parser yyp) returning new Name(yyp), to be usable the same way as the
        /// others; its place in the class does not matter.
        /// </summary>
        public static object instance_factory( Parser yyp ) { return new instance( yyp ); }
    }


}
