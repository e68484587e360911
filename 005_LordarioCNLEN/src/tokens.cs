/*
 * Defines the token classes of an English-like input language and the lexer that produces them.
 * Each token class reports a fixed name and number. The yytokens class holds one factory per token
 * name and an OldAction switch that runs a lexer action chosen by its action number. Comments,
 * strings and code blocks are built up across several matches in the shared str field while the
 * lexer moves between start states. The opening action resets str, later actions append to it, and
 * the closing action puts the full text into yytext, goes back to YYINITIAL and returns a single
 * token.
 */
using Tools;
namespace Lordario.CNL.EN
{
/// <summary>
/// Each token class here passes the lexer to the TOKEN base and overrides only yyname and yynum.
/// yyname matches the class name, and yynum is a fixed number that runs from 55 for MODAL up to 99
/// for END, with no repeats in this file.
/// </summary>
public class MODAL : TOKEN { 
public override string yyname { get { return "MODAL"; } } 
public override int yynum { get { return 55; } } 
public MODAL(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// yynum 56. As with every class in this file, changing the number changes the value this token
/// reports, and nothing else in the class.
/// </summary>
public class BE : TOKEN { 
public override string yyname { get { return "BE"; } } 
public override int yynum { get { return 56; } } 
public BE(Lexer yyl) : base(yyl) {} 
}
public class X : TOKEN { 
public override string yyname { get { return "X"; } } 
public override int yynum { get { return 57; } } 
public X(Lexer yyl) : base(yyl) {} 
}
public class Y : TOKEN { 
public override string yyname { get { return "Y"; } } 
public override int yynum { get { return 58; } } 
public Y(Lexer yyl) : base(yyl) {} 
}
public class WORDNUM : TOKEN { 
public override string yyname { get { return "WORDNUM"; } } 
public override int yynum { get { return 59; } } 
public WORDNUM(Lexer yyl) : base(yyl) {} 
}
public class SOME : TOKEN { 
public override string yyname { get { return "SOME"; } } 
public override int yynum { get { return 60; } } 
public SOME(Lexer yyl) : base(yyl) {} 
}
public class VALUE : TOKEN { 
public override string yyname { get { return "VALUE"; } } 
public override int yynum { get { return 61; } } 
public VALUE(Lexer yyl) : base(yyl) {} 
}
public class VALUEOF : TOKEN { 
public override string yyname { get { return "VALUEOF"; } } 
public override int yynum { get { return 62; } } 
public VALUEOF(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// yynum 63. The name string is written out as a literal, so renaming the class does not change
/// what yyname returns.
/// </summary>
public class DATATYPENAME : TOKEN { 
public override string yyname { get { return "DATATYPENAME"; } } 
public override int yynum { get { return 63; } } 
public DATATYPENAME(Lexer yyl) : base(yyl) {} 
}
public class DATE : TOKEN { 
public override string yyname { get { return "DATE"; } } 
public override int yynum { get { return 64; } } 
public DATE(Lexer yyl) : base(yyl) {} 
}
public class TIME : TOKEN { 
public override string yyname { get { return "TIME"; } } 
public override int yynum { get { return 65; } } 
public TIME(Lexer yyl) : base(yyl) {} 
}
public class EXECUTE : TOKEN { 
public override string yyname { get { return "EXECUTE"; } } 
public override int yynum { get { return 66; } } 
public EXECUTE(Lexer yyl) : base(yyl) {} 
}
public class FOR : TOKEN { 
public override string yyname { get { return "FOR"; } } 
public override int yynum { get { return 67; } } 
public FOR(Lexer yyl) : base(yyl) {} 
}
public class EXISTS : TOKEN { 
public override string yyname { get { return "EXISTS"; } } 
public override int yynum { get { return 68; } } 
public EXISTS(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// yynum 69, the token number that BINOP_factory's objects report.
/// </summary>
public class BINOP : TOKEN { 
public override string yyname { get { return "BINOP"; } } 
public override int yynum { get { return 69; } } 
public BINOP(Lexer yyl) : base(yyl) {} 
}
public class SUBSTRING : TOKEN { 
public override string yyname { get { return "SUBSTRING"; } } 
public override int yynum { get { return 70; } } 
public SUBSTRING(Lexer yyl) : base(yyl) {} 
}
public class FROM : TOKEN { 
public override string yyname { get { return "FROM"; } } 
public override int yynum { get { return 71; } } 
public FROM(Lexer yyl) : base(yyl) {} 
}
public class WITH : TOKEN { 
public override string yyname { get { return "WITH"; } } 
public override int yynum { get { return 72; } } 
public WITH(Lexer yyl) : base(yyl) {} 
}
public class SUBSTRINGFIX : TOKEN { 
public override string yyname { get { return "SUBSTRINGFIX"; } } 
public override int yynum { get { return 73; } } 
public SUBSTRINGFIX(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// UNOP (74) and UNOP2 (75) are separate classes with separate numbers, so each reports its own
/// name and number even though the names are close.
/// </summary>
public class UNOP : TOKEN { 
public override string yyname { get { return "UNOP"; } } 
public override int yynum { get { return 74; } } 
public UNOP(Lexer yyl) : base(yyl) {} 
}
public class UNOP2 : TOKEN { 
public override string yyname { get { return "UNOP2"; } } 
public override int yynum { get { return 75; } } 
public UNOP2(Lexer yyl) : base(yyl) {} 
}
public class TRANSLATEDREPLACED : TOKEN { 
public override string yyname { get { return "TRANSLATEDREPLACED"; } } 
public override int yynum { get { return 76; } } 
public TRANSLATEDREPLACED(Lexer yyl) : base(yyl) {} 
}
public class EQ : TOKEN { 
public override string yyname { get { return "EQ"; } } 
public override int yynum { get { return 77; } } 
public EQ(Lexer yyl) : base(yyl) {} 
}
public class CMP : TOKEN { 
public override string yyname { get { return "CMP"; } } 
public override int yynum { get { return 78; } } 
public CMP(Lexer yyl) : base(yyl) {} 
}
public class PLUS : TOKEN { 
public override string yyname { get { return "PLUS"; } } 
public override int yynum { get { return 79; } } 
public PLUS(Lexer yyl) : base(yyl) {} 
}
public class MINUS : TOKEN { 
public override string yyname { get { return "MINUS"; } } 
public override int yynum { get { return 80; } } 
public MINUS(Lexer yyl) : base(yyl) {} 
}
public class DASH : TOKEN { 
public override string yyname { get { return "DASH"; } } 
public override int yynum { get { return 81; } } 
public DASH(Lexer yyl) : base(yyl) {} 
}
public class COLON : TOKEN { 
public override string yyname { get { return "COLON"; } } 
public override int yynum { get { return 82; } } 
public COLON(Lexer yyl) : base(yyl) {} 
}
public class TIMES : TOKEN { 
public override string yyname { get { return "TIMES"; } } 
public override int yynum { get { return 83; } } 
public TIMES(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// yynum 84, between TIMES (83) and DAYS (85) in the consecutive run.
/// </summary>
public class FOLLOWEDBY : TOKEN { 
public override string yyname { get { return "FOLLOWEDBY"; } } 
public override int yynum { get { return 84; } } 
public FOLLOWEDBY(Lexer yyl) : base(yyl) {} 
}
public class DAYS : TOKEN { 
public override string yyname { get { return "DAYS"; } } 
public override int yynum { get { return 85; } } 
public DAYS(Lexer yyl) : base(yyl) {} 
}
public class HOURS : TOKEN { 
public override string yyname { get { return "HOURS"; } } 
public override int yynum { get { return 86; } } 
public HOURS(Lexer yyl) : base(yyl) {} 
}
public class MINUTES : TOKEN { 
public override string yyname { get { return "MINUTES"; } } 
public override int yynum { get { return 87; } } 
public MINUTES(Lexer yyl) : base(yyl) {} 
}
public class SECONDS : TOKEN { 
public override string yyname { get { return "SECONDS"; } } 
public override int yynum { get { return 88; } } 
public SECONDS(Lexer yyl) : base(yyl) {} 
}
public class ALPHA : TOKEN { 
public override string yyname { get { return "ALPHA"; } } 
public override int yynum { get { return 89; } } 
public ALPHA(Lexer yyl) : base(yyl) {} 
}
public class RESULTOF : TOKEN { 
public override string yyname { get { return "RESULTOF"; } } 
public override int yynum { get { return 90; } } 
public RESULTOF(Lexer yyl) : base(yyl) {} 
}
public class OPEN : TOKEN { 
public override string yyname { get { return "OPEN"; } } 
public override int yynum { get { return 91; } } 
public OPEN(Lexer yyl) : base(yyl) {} 
}
public class CLOSE : TOKEN { 
public override string yyname { get { return "CLOSE"; } } 
public override int yynum { get { return 92; } } 
public CLOSE(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// DTM (93) and DUR (94) follow OPEN and CLOSE in the numbering.
/// </summary>
public class DTM : TOKEN { 
public override string yyname { get { return "DTM"; } } 
public override int yynum { get { return 93; } } 
public DTM(Lexer yyl) : base(yyl) {} 
}
public class DUR : TOKEN { 
public override string yyname { get { return "DUR"; } } 
public override int yynum { get { return 94; } } 
public DUR(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// NAME, BIGNAME and VERYBIGNAME are distinct tokens numbered 95, 96 and 97.
/// </summary>
public class NAME : TOKEN { 
public override string yyname { get { return "NAME"; } } 
public override int yynum { get { return 95; } } 
public NAME(Lexer yyl) : base(yyl) {} 
}
public class BIGNAME : TOKEN { 
public override string yyname { get { return "BIGNAME"; } } 
public override int yynum { get { return 96; } } 
public BIGNAME(Lexer yyl) : base(yyl) {} 
}
public class VERYBIGNAME : TOKEN { 
public override string yyname { get { return "VERYBIGNAME"; } } 
public override int yynum { get { return 97; } } 
public VERYBIGNAME(Lexer yyl) : base(yyl) {} 
}
public class COMMA : TOKEN { 
public override string yyname { get { return "COMMA"; } } 
public override int yynum { get { return 98; } } 
public COMMA(Lexer yyl) : base(yyl) {} 
}
/// <summary>
/// END has the highest number in this file, 99.
/// </summary>
public class END : TOKEN { 
public override string yyname { get { return "END"; } } 
public override int yynum { get { return 99; } } 
public END(Lexer yyl) : base(yyl) {} 
}
 public partial class yytokens : YyLexer{ 
/// <summary>
/// Each factory is a static method named after its token class with "_factory" added. It builds a
/// new instance of that class bound to the given lexer and returns it typed as object. The
/// factories are in no particular order, and they cover more token names than the classes declared
/// above.
/// </summary>
public static object NOTHINGBUT_factory(Lexer yyl) {return new NOTHINGBUT(yyl);} 
public static object TIMES_factory(Lexer yyl) {return new TIMES(yyl);} 
public static object BIGNAME_factory(Lexer yyl) {return new BIGNAME(yyl);} 
public static object VERYBIGNAME_factory(Lexer yyl) {return new VERYBIGNAME(yyl);} 
public static object ANYTHING_factory(Lexer yyl) {return new ANYTHING(yyl);} 
public static object VALUE_factory(Lexer yyl) {return new VALUE(yyl);} 
public static object SOMETHING_factory(Lexer yyl) {return new SOMETHING(yyl);} 
public static object SUBSTRINGFIX_factory(Lexer yyl) {return new SUBSTRINGFIX(yyl);} 
public static object AND_factory(Lexer yyl) {return new AND(yyl);} 
public static object ALPHA_factory(Lexer yyl) {return new ALPHA(yyl);} 
public static object EQUALTO_factory(Lexer yyl) {return new EQUALTO(yyl);} 
public static object THATHASLENGTH_factory(Lexer yyl) {return new THATHASLENGTH(yyl);} 
public static object FOLLOWEDBY_factory(Lexer yyl) {return new FOLLOWEDBY(yyl);} 
public static object WORDNUM_factory(Lexer yyl) {return new WORDNUM(yyl);} 
public static object DATATYPENAME_factory(Lexer yyl) {return new DATATYPENAME(yyl);} 
public static object OR_factory(Lexer yyl) {return new OR(yyl);} 
public static object BOL_factory(Lexer yyl) {return new BOL(yyl);} 
public static object DATE_factory(Lexer yyl) {return new DATE(yyl);} 
public static object COLON_factory(Lexer yyl) {return new COLON(yyl);} 
public static object OPEN_factory(Lexer yyl) {return new OPEN(yyl);} 
public static object UNOP2_factory(Lexer yyl) {return new UNOP2(yyl);} 
public static object CLOSE_factory(Lexer yyl) {return new CLOSE(yyl);} 
public static object BINOP_factory(Lexer yyl) {return new BINOP(yyl);} 
public static object ITSELF_factory(Lexer yyl) {return new ITSELF(yyl);} 
public static object MINUTES_factory(Lexer yyl) {return new MINUTES(yyl);} 
public static object THAT_factory(Lexer yyl) {return new THAT(yyl);} 
/// <summary>
/// COMMENT_factory builds the same token type that OldAction returns directly when a comment
/// closes.
/// </summary>
public static object COMMENT_factory(Lexer yyl) {return new COMMENT(yyl);} 
public static object DUR_factory(Lexer yyl) {return new DUR(yyl);} 
public static object COMPARER_factory(Lexer yyl) {return new COMPARER(yyl);} 
public static object AN_factory(Lexer yyl) {return new AN(yyl);} 
public static object NAME_factory(Lexer yyl) {return new NAME(yyl);} 
public static object MINUS_factory(Lexer yyl) {return new MINUS(yyl);} 
public static object NONE_factory(Lexer yyl) {return new NONE(yyl);} 
public static object IF_factory(Lexer yyl) {return new IF(yyl);} 
public static object IT_factory(Lexer yyl) {return new IT(yyl);} 
public static object EVERY_factory(Lexer yyl) {return new EVERY(yyl);} 
public static object DONOT_factory(Lexer yyl) {return new DONOT(yyl);} 
public static object TRANSLATEDREPLACED_factory(Lexer yyl) {return new TRANSLATEDREPLACED(yyl);} 
public static object NAT_factory(Lexer yyl) {return new NAT(yyl);} 
public static object FROM_factory(Lexer yyl) {return new FROM(yyl);} 
public static object IFANDONLYIFITEITHER_factory(Lexer yyl) {return new IFANDONLYIFITEITHER(yyl);} 
public static object NUM_factory(Lexer yyl) {return new NUM(yyl);} 
public static object EITHER_factory(Lexer yyl) {return new EITHER(yyl);} 
public static object TIME_factory(Lexer yyl) {return new TIME(yyl);} 
public static object ID_factory(Lexer yyl) {return new ID(yyl);} 
public static object THEONEANDONLY_factory(Lexer yyl) {return new THEONEANDONLY(yyl);} 
public static object NOT_factory(Lexer yyl) {return new NOT(yyl);} 
public static object EXECUTE_factory(Lexer yyl) {return new EXECUTE(yyl);} 
public static object THING_factory(Lexer yyl) {return new THING(yyl);} 
/// <summary>
/// CODE_factory creates the token type that OldAction returns when a code block closes.
/// </summary>
public static object CODE_factory(Lexer yyl) {return new CODE(yyl);} 
public static object THEN_factory(Lexer yyl) {return new THEN(yyl);} 
public static object ISNOT_factory(Lexer yyl) {return new ISNOT(yyl);} 
/// <summary>
/// STR_factory creates the token type that OldAction returns when a string closes.
/// </summary>
public static object STR_factory(Lexer yyl) {return new STR(yyl);} 
public static object CMP_factory(Lexer yyl) {return new CMP(yyl);} 
public static object IFANDONLYIF_factory(Lexer yyl) {return new IFANDONLYIF(yyl);} 
public static object VALUEOF_factory(Lexer yyl) {return new VALUEOF(yyl);} 
public static object SECONDS_factory(Lexer yyl) {return new SECONDS(yyl);} 
public static object DASH_factory(Lexer yyl) {return new DASH(yyl);} 
public static object DTM_factory(Lexer yyl) {return new DTM(yyl);} 
public static object HOURS_factory(Lexer yyl) {return new HOURS(yyl);} 
public static object EVERYTHING_factory(Lexer yyl) {return new EVERYTHING(yyl);} 
public static object IS_factory(Lexer yyl) {return new IS(yyl);} 
public static object THINGS_factory(Lexer yyl) {return new THINGS(yyl);} 
public static object DOESNOT_factory(Lexer yyl) {return new DOESNOT(yyl);} 
public static object IFANDONLYIFIT_factory(Lexer yyl) {return new IFANDONLYIFIT(yyl);} 
public static object END_factory(Lexer yyl) {return new END(yyl);} 
public static object BY_factory(Lexer yyl) {return new BY(yyl);} 
public static object THE_factory(Lexer yyl) {return new THE(yyl);} 
public static object X_factory(Lexer yyl) {return new X(yyl);} 
public static object ORSOMETHINGELSE_factory(Lexer yyl) {return new ORSOMETHINGELSE(yyl);} 
public static object MODAL_factory(Lexer yyl) {return new MODAL(yyl);} 
public static object SOME_factory(Lexer yyl) {return new SOME(yyl);} 
public static object ISUNIQUEIF_factory(Lexer yyl) {return new ISUNIQUEIF(yyl);} 
public static object RESULTOF_factory(Lexer yyl) {return new RESULTOF(yyl);} 
public static object ISNOTTHESAMEAS_factory(Lexer yyl) {return new ISNOTTHESAMEAS(yyl);} 
public static object COMMA_factory(Lexer yyl) {return new COMMA(yyl);} 
public static object EQ_factory(Lexer yyl) {return new EQ(yyl);} 
public static object NOTHING_factory(Lexer yyl) {return new NOTHING(yyl);} 
public static object FOR_factory(Lexer yyl) {return new FOR(yyl);} 
public static object EXISTS_factory(Lexer yyl) {return new EXISTS(yyl);} 
public static object ANDOR_factory(Lexer yyl) {return new ANDOR(yyl);} 
public static object BENOT_factory(Lexer yyl) {return new BENOT(yyl);} 
public static object ISTHESAMEAS_factory(Lexer yyl) {return new ISTHESAMEAS(yyl);} 
public static object DBL_factory(Lexer yyl) {return new DBL(yyl);} 
public static object WITH_factory(Lexer yyl) {return new WITH(yyl);} 
public static object PLUS_factory(Lexer yyl) {return new PLUS(yyl);} 
public static object MATCHES_factory(Lexer yyl) {return new MATCHES(yyl);} 
public static object DAYS_factory(Lexer yyl) {return new DAYS(yyl);} 
public static object SUBSTRING_factory(Lexer yyl) {return new SUBSTRING(yyl);} 
public static object BE_factory(Lexer yyl) {return new BE(yyl);} 
public static object Y_factory(Lexer yyl) {return new Y(yyl);} 
public static object UNOP_factory(Lexer yyl) {return new UNOP(yyl);} 
public static object NO_factory(Lexer yyl) {return new NO(yyl);} 
public static object ARENOT_factory(Lexer yyl) {return new ARENOT(yyl);} 
public static object COMPARER2_factory(Lexer yyl) {return new COMPARER2(yyl);} 
public static object ASWELLAS_factory(Lexer yyl) {return new ASWELLAS(yyl);} 
public static object DIFFERENTFROM_factory(Lexer yyl) {return new DIFFERENTFROM(yyl);} 
/// <summary>
/// Runs the action chosen by its number for the current match and returns the token to emit, or
/// null when the match only changes lexer state or text. Only three cases return a token: the
/// closing actions for COMMENT, STR and CODE. Every other case, including an unlisted action
/// number, reaches a return of null. Every case casts yym to tokens so it can reach the shared str
/// buffer. This assumes the lexer passed in is always a tokens instance.
/// </summary>
public override TOKEN OldAction(Lexer yym,ref string yytext,int action,ref bool reject) { 
switch(action) {
// Opens a comment. Switching to the COMMENT state and assigning str, not appending, throws away
// any text left over from an earlier comment, string or code block.
case 9507:  
{ yym.yy_begin("COMMENT"); ((tokens)yym).str=yytext;} break;
// Appends the match and enters COMMENTSTR, a nested state inside the comment. str is not reset, so
// the nested text becomes part of the same comment.
case 9588:  
{ ((tokens)yym).str+=yytext; yym.yy_begin("COMMENTSTR"); } break;
case 9595:  
{ ((tokens)yym).str+=yytext; } break;
// Leaves COMMENTSTR and returns to COMMENT, still appending. For example, with pieces "a", "b" and
// "c" matched across these switches, str goes from "a" to "ab" to "abc".
case 9609:  
{ ((tokens)yym).str+=yytext; yym.yy_begin("COMMENT"); } break;
case 9614:  
{ ((tokens)yym).str+=yytext; } break;
// Enters a second nested state, COMMENTSTR2, which works like COMMENTSTR but has its own state
// name. That keeps their closing rules apart.
case 9632:  
{ ((tokens)yym).str+=yytext; yym.yy_begin("COMMENTSTR2"); } break;
case 9637:  
{ ((tokens)yym).str+=yytext; } break;
// Returns from COMMENTSTR2 to COMMENT and appends the match, so the comment text stays continuous.
case 9651:  
{ ((tokens)yym).str+=yytext; yym.yy_begin("COMMENT"); } break;
case 9656:  
{ ((tokens)yym).str+=yytext; } break;
// Enters COMMENTSB and appends. The next case is the matching return to COMMENT.
case 9674:  
{ ((tokens)yym).str+=yytext; yym.yy_begin("COMMENTSB"); } break;
case 9679:  
{ ((tokens)yym).str+=yytext; yym.yy_begin("COMMENT"); } break;
case 9686:  
{ ((tokens)yym).str+=yytext; } break;
case 9704:  
{ ((tokens)yym).str+=yytext; } break;
// Closes the comment. The lexer's yytext field is set to the whole buffer plus this final match
// before the COMMENT token is built from the lexer, and the state returns to YYINITIAL so the next
// input is scanned normally. For example, str "abc" and a closing match "d" give a token text of
// "abcd". If the reset to YYINITIAL were removed, later input would still be matched by the
// comment rules.
case 9716:  
{ ((tokens)yym).yytext=((tokens)yym).str +yytext; yym.yy_begin("YYINITIAL"); return new COMMENT((tokens)yym); } break;
case 9721:  
{ ((tokens)yym).str+=yytext; } break;
// Opens a string in the STR state and starts str from this match, in the same way as a comment
// opens.
case 9739:  
{ yym.yy_begin("STR"); ((tokens)yym).str=yytext; } break;
// Appends a piece of string content. str keeps growing until the closing action for the string
// runs.
case 9744:  
{ ((tokens)yym).str+=yytext; } break;
// Closes a string. The same sequence as for comments applies: build yytext from str plus this
// match, go back to YYINITIAL, then create the STR token.
case 9758:  
{ ((tokens)yym).yytext=((tokens)yym).str +yytext; yym.yy_begin("YYINITIAL"); return new STR((tokens)yym); } break;
case 9763:  
{ ((tokens)yym).str+=yytext; } break;
// Opens a code block in the CODE state, replacing str with this match.
case 9781:  
{ yym.yy_begin("CODE"); ((tokens)yym).str=yytext; } break;
case 9787:  
{ ((tokens)yym).str+=yytext; } break;
// Closes a code block. The full text goes into the lexer's yytext before the CODE token is
// created, and scanning returns to YYINITIAL.
case 9795:  
{ ((tokens)yym).yytext=((tokens)yym).str +yytext; yym.yy_begin("YYINITIAL"); return new CODE((tokens)yym); } break;
case 9801:  
{ ((tokens)yym).str+=yytext; } break;
// This action has an empty body. The match is consumed and null is returned, so it produces no
// token and does not change state.
case 9819:  

break;
// Action numbers not listed above also produce no token.
default: return null; } return null;} } 
/// <summary>
/// The Lexer subclass that user code creates. Each constructor passes a yytokens instance to the
/// base lexer, or a YyLexer given by the caller.
/// </summary>
public class tokens : Lexer { 
/// <summary>
/// With no arguments, the lexer is built with a new ErrorHandler created with false. The second
/// constructor lets the caller supply that handler instead.
/// </summary>
public tokens() : base(new yytokens(new ErrorHandler(false))) { 
} 
public tokens(ErrorHandler eh) : base(new yytokens(eh)) { 
} 
 /// <summary>
 /// Accepts any YyLexer. OldAction still casts to tokens, which holds because the cast targets this
 /// class and not the YyLexer passed in.
 /// </summary>
 public tokens(YyLexer tks):base(tks){}
/// <summary>
/// The shared buffer for a comment, string or code block that is still being read. It starts as
/// null, is assigned by each opening action and is appended to until a closing action copies it
/// into yytext. Because it is a field on the lexer, only one such construct can be built at a time.
/// </summary>
public string str;
}
}
