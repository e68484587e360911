/*
 * Declares the symbol classes that a Tools-based parser and lexer work with: three partial symbols
 * built from a Parser, and a long run of token classes built from a Lexer. Each class only reports
 * a fixed name string and a fixed integer through overridden properties, so code holding just a
 * base reference can read which kind of symbol it has without type tests. The partial symbols also
 * carry an accept hook for an IVisitor that returns null, so any real visiting result has to come
 * from an override. None of the classes adds fields; all data lives in the PartialSymbol or TOKEN
 * base.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using Tools;
namespace Lordario.CNL.EN {
/// <summary>
/// objectr passes the Parser straight to PartialSymbol and adds no fields, so everything it holds
/// comes from the base class.
/// </summary>
public class objectr : PartialSymbol, iaccept {public objectr(Parser yyp) : base(yyp) {}
/// <summary>
/// accept ignores the visitor and returns null; because it is virtual, only an override can give a
/// non-null result, and callers visiting a plain objectr get null. Its identity, objectr and 216,
/// is reported through yyname_endl and yynum_endl, not through the yyname and yynum pair the tokens
/// below use.
/// </summary>
public virtual Object accept(IVisitor v) {return null;} public override String yyname_endl { get { return "objectr"; } } public override int yynum_endl { get { return 216; } }
}
/// <summary>
/// identobject and datavaler also implement iexevar, so either can be used where an iexevar is
/// expected, while objectr cannot.
/// </summary>
public class identobject : PartialSymbol, iexevar, iaccept {public identobject(Parser yyp) : base(yyp) {}
/// <summary>
/// The name string and the number 220 are separate literals with nothing tying them together, so a
/// rename must update both by hand.
/// </summary>
public virtual Object accept(IVisitor v) {return null;} public override String yyname_endl { get { return "identobject"; } } public override int yynum_endl { get { return 220; } }
}
public class datavaler : PartialSymbol, iexevar, iaccept {public datavaler(Parser yyp) : base(yyp) {}
/// <summary>
/// 216, 220 and 224 are all different, so yynum_endl alone tells the three partial symbols apart.
/// </summary>
public virtual Object accept(IVisitor v) {return null;} public override String yyname_endl { get { return "datavaler"; } } public override int yynum_endl { get { return 224; } }
}
/// <summary>
/// Every token class follows one pattern: a constructor that hands the Lexer to TOKEN, plus
/// overrides returning a name equal to the class name and a number. The numbers run without gaps
/// from 3 for STR to 54 for ITSELF, one per class, so a new token needs an unused number and both
/// overrides written to match.
/// </summary>
public class STR : TOKEN { public override String yyname { get { return "STR"; } } public override int yynum { get { return 3; } } public STR(Lexer yyl) : base(yyl) {} }
/// <summary>
/// ID is one of several token classes with very short names (ID, IF, IT, IS, AN, NO, OR, BY); they
/// follow exactly the same pattern as the longer ones.
/// </summary>
public class ID : TOKEN { public override String yyname { get { return "ID"; } } public override int yynum { get { return 4; } } public ID(Lexer yyl) : base(yyl) {} }
public class NAT : TOKEN { public override String yyname { get { return "NAT"; } } public override int yynum { get { return 5; } } public NAT(Lexer yyl) : base(yyl) {} }
public class NUM : TOKEN { public override String yyname { get { return "NUM"; } } public override int yynum { get { return 6; } } public NUM(Lexer yyl) : base(yyl) {} }
public class DBL : TOKEN { public override String yyname { get { return "DBL"; } } public override int yynum { get { return 7; } } public DBL(Lexer yyl) : base(yyl) {} }
public class BOL : TOKEN { public override String yyname { get { return "BOL"; } } public override int yynum { get { return 8; } } public BOL(Lexer yyl) : base(yyl) {} }
/// <summary>
/// CODE and COMMENT are plain tokens here; neither class adds anything beyond its name and number.
/// </summary>
public class CODE : TOKEN { public override String yyname { get { return "CODE"; } } public override int yynum { get { return 9; } } public CODE(Lexer yyl) : base(yyl) {} }
public class COMMENT : TOKEN { public override String yyname { get { return "COMMENT"; } } public override int yynum { get { return 10; } } public COMMENT(Lexer yyl) : base(yyl) {} }
/// <summary>
/// COMPARER is 11 and COMPARER2 is 13, with EITHER at 12 between them, so numbers follow
/// declaration order rather than any grouping by name.
/// </summary>
public class COMPARER : TOKEN { public override String yyname { get { return "COMPARER"; } } public override int yynum { get { return 11; } } public COMPARER(Lexer yyl) : base(yyl) {} }
public class EITHER : TOKEN { public override String yyname { get { return "EITHER"; } } public override int yynum { get { return 12; } } public EITHER(Lexer yyl) : base(yyl) {} }
public class COMPARER2 : TOKEN { public override String yyname { get { return "COMPARER2"; } } public override int yynum { get { return 13; } } public COMPARER2(Lexer yyl) : base(yyl) {} }
public class EQUALTO : TOKEN { public override String yyname { get { return "EQUALTO"; } } public override int yynum { get { return 14; } } public EQUALTO(Lexer yyl) : base(yyl) {} }
public class DIFFERENTFROM : TOKEN { public override String yyname { get { return "DIFFERENTFROM"; } } public override int yynum { get { return 15; } } public DIFFERENTFROM(Lexer yyl) : base(yyl) {} }
public class MATCHES : TOKEN { public override String yyname { get { return "MATCHES"; } } public override int yynum { get { return 16; } } public MATCHES(Lexer yyl) : base(yyl) {} }
public class THATHASLENGTH : TOKEN { public override String yyname { get { return "THATHASLENGTH"; } } public override int yynum { get { return 17; } } public THATHASLENGTH(Lexer yyl) : base(yyl) {} }
public class THEONEANDONLY : TOKEN { public override String yyname { get { return "THEONEANDONLY"; } } public override int yynum { get { return 18; } } public THEONEANDONLY(Lexer yyl) : base(yyl) {} }
public class THE : TOKEN { public override String yyname { get { return "THE"; } } public override int yynum { get { return 19; } } public THE(Lexer yyl) : base(yyl) {} }
public class NOTHINGBUT : TOKEN { public override String yyname { get { return "NOTHINGBUT"; } } public override int yynum { get { return 20; } } public NOTHINGBUT(Lexer yyl) : base(yyl) {} }
public class ISUNIQUEIF : TOKEN { public override String yyname { get { return "ISUNIQUEIF"; } } public override int yynum { get { return 21; } } public ISUNIQUEIF(Lexer yyl) : base(yyl) {} }
/// <summary>
/// IFANDONLYIF (22), IFANDONLYIFIT (23) and IFANDONLYIFITEITHER (24) are three distinct kinds; one
/// name being a prefix of another has no effect here, since each class returns only its own
/// literal.
/// </summary>
public class IFANDONLYIF : TOKEN { public override String yyname { get { return "IFANDONLYIF"; } } public override int yynum { get { return 22; } } public IFANDONLYIF(Lexer yyl) : base(yyl) {} }
public class IFANDONLYIFIT : TOKEN { public override String yyname { get { return "IFANDONLYIFIT"; } } public override int yynum { get { return 23; } } public IFANDONLYIFIT(Lexer yyl) : base(yyl) {} }
public class IFANDONLYIFITEITHER : TOKEN { public override String yyname { get { return "IFANDONLYIFITEITHER"; } } public override int yynum { get { return 24; } } public IFANDONLYIFITEITHER(Lexer yyl) : base(yyl) {} }
public class ANYTHING : TOKEN { public override String yyname { get { return "ANYTHING"; } } public override int yynum { get { return 25; } } public ANYTHING(Lexer yyl) : base(yyl) {} }
public class ORSOMETHINGELSE : TOKEN { public override String yyname { get { return "ORSOMETHINGELSE"; } } public override int yynum { get { return 26; } } public ORSOMETHINGELSE(Lexer yyl) : base(yyl) {} }
/// <summary>
/// DOESNOT, DONOT, ISNOT, BENOT and ARENOT each have their own number, 27 through 31, so code that
/// switches on yynum has to list each one separately.
/// </summary>
public class DOESNOT : TOKEN { public override String yyname { get { return "DOESNOT"; } } public override int yynum { get { return 27; } } public DOESNOT(Lexer yyl) : base(yyl) {} }
public class DONOT : TOKEN { public override String yyname { get { return "DONOT"; } } public override int yynum { get { return 28; } } public DONOT(Lexer yyl) : base(yyl) {} }
public class ISNOT : TOKEN { public override String yyname { get { return "ISNOT"; } } public override int yynum { get { return 29; } } public ISNOT(Lexer yyl) : base(yyl) {} }
public class BENOT : TOKEN { public override String yyname { get { return "BENOT"; } } public override int yynum { get { return 30; } } public BENOT(Lexer yyl) : base(yyl) {} }
public class ARENOT : TOKEN { public override String yyname { get { return "ARENOT"; } } public override int yynum { get { return 31; } } public ARENOT(Lexer yyl) : base(yyl) {} }
/// <summary>
/// ISTHESAMEAS (32) and ISNOTTHESAMEAS (33) are separate kinds, not one kind with a negation flag.
/// </summary>
public class ISTHESAMEAS : TOKEN { public override String yyname { get { return "ISTHESAMEAS"; } } public override int yynum { get { return 32; } } public ISTHESAMEAS(Lexer yyl) : base(yyl) {} }
public class ISNOTTHESAMEAS : TOKEN { public override String yyname { get { return "ISNOTTHESAMEAS"; } } public override int yynum { get { return 33; } } public ISNOTTHESAMEAS(Lexer yyl) : base(yyl) {} }
public class IF : TOKEN { public override String yyname { get { return "IF"; } } public override int yynum { get { return 34; } } public IF(Lexer yyl) : base(yyl) {} }
public class THEN : TOKEN { public override String yyname { get { return "THEN"; } } public override int yynum { get { return 35; } } public THEN(Lexer yyl) : base(yyl) {} }
public class IT : TOKEN { public override String yyname { get { return "IT"; } } public override int yynum { get { return 36; } } public IT(Lexer yyl) : base(yyl) {} }
/// <summary>
/// EVERY, NO, EVERYTHING, NOTHING, SOMETHING and NONE take the consecutive numbers 37 to 42.
/// </summary>
public class EVERY : TOKEN { public override String yyname { get { return "EVERY"; } } public override int yynum { get { return 37; } } public EVERY(Lexer yyl) : base(yyl) {} }
public class NO : TOKEN { public override String yyname { get { return "NO"; } } public override int yynum { get { return 38; } } public NO(Lexer yyl) : base(yyl) {} }
public class EVERYTHING : TOKEN { public override String yyname { get { return "EVERYTHING"; } } public override int yynum { get { return 39; } } public EVERYTHING(Lexer yyl) : base(yyl) {} }
public class NOTHING : TOKEN { public override String yyname { get { return "NOTHING"; } } public override int yynum { get { return 40; } } public NOTHING(Lexer yyl) : base(yyl) {} }
public class SOMETHING : TOKEN { public override String yyname { get { return "SOMETHING"; } } public override int yynum { get { return 41; } } public SOMETHING(Lexer yyl) : base(yyl) {} }
public class NONE : TOKEN { public override String yyname { get { return "NONE"; } } public override int yynum { get { return 42; } } public NONE(Lexer yyl) : base(yyl) {} }
public class THING : TOKEN { public override String yyname { get { return "THING"; } } public override int yynum { get { return 43; } } public THING(Lexer yyl) : base(yyl) {} }
/// <summary>
/// THING (43) and THINGS (44) differ only by the trailing S, yet they are separate classes with
/// separate numbers; which one applies depends on which class is built, and nothing here checks it.
/// </summary>
public class THINGS : TOKEN { public override String yyname { get { return "THINGS"; } } public override int yynum { get { return 44; } } public THINGS(Lexer yyl) : base(yyl) {} }
public class THAT : TOKEN { public override String yyname { get { return "THAT"; } } public override int yynum { get { return 45; } } public THAT(Lexer yyl) : base(yyl) {} }
/// <summary>
/// IS is 46 while ISNOT is 29, so the two cannot be told apart by a range check on nearby numbers.
/// </summary>
public class IS : TOKEN { public override String yyname { get { return "IS"; } } public override int yynum { get { return 46; } } public IS(Lexer yyl) : base(yyl) {} }
public class AN : TOKEN { public override String yyname { get { return "AN"; } } public override int yynum { get { return 47; } } public AN(Lexer yyl) : base(yyl) {} }
public class NOT : TOKEN { public override String yyname { get { return "NOT"; } } public override int yynum { get { return 48; } } public NOT(Lexer yyl) : base(yyl) {} }
public class AND : TOKEN { public override String yyname { get { return "AND"; } } public override int yynum { get { return 49; } } public AND(Lexer yyl) : base(yyl) {} }
public class OR : TOKEN { public override String yyname { get { return "OR"; } } public override int yynum { get { return 50; } } public OR(Lexer yyl) : base(yyl) {} }
/// <summary>
/// AND (49), OR (50) and ANDOR (51) are three distinct kinds; ANDOR is not built from the other
/// two.
/// </summary>
public class ANDOR : TOKEN { public override String yyname { get { return "ANDOR"; } } public override int yynum { get { return 51; } } public ANDOR(Lexer yyl) : base(yyl) {} }
public class ASWELLAS : TOKEN { public override String yyname { get { return "ASWELLAS"; } } public override int yynum { get { return 52; } } public ASWELLAS(Lexer yyl) : base(yyl) {} }
public class BY : TOKEN { public override String yyname { get { return "BY"; } } public override int yynum { get { return 53; } } public BY(Lexer yyl) : base(yyl) {} }
/// <summary>
/// ITSELF at 54 is the last and highest token number here, while the partial symbols above use 216
/// to 224, so no token number here matches a partial symbol number.
/// </summary>
public class ITSELF : TOKEN { public override String yyname { get { return "ITSELF"; } } public override int yynum { get { return 54; } } public ITSELF(Lexer yyl) : base(yyl) {} }
}
