/*
 * Data literals and data-range bounds of the DL tree. A Value keeps its text in val, while the
 * concrete subclass fixes its one-letter type tag. MakeFrom builds a value from a tag and text,
 * ToObject parses the text into a CLR value according to the tag, and FromObject goes the other
 * way. Bounds form small trees: BoundAnd, BoundOr and BoundNot combine leaves such as BoundFacets,
 * BoundVal, TotalBound, DTBound, TopBound and ValueSet. Every bound class with an accept override
 * dispatches to its own Visit overload, while all value kinds share the one Visit(Value).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Tools;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// A data value. Its type tag is one character (I integer, F real, B boolean, S string,
    /// D date-time, U duration), as the graph tables store a value as tag + text; getVal is its
    /// text as written.
    /// </summary>
    public abstract class Value : Node
    {
        /// <summary>
        /// val is the literal's text exactly as written. Nothing parses or checks it until
        /// ToObject.
        /// </summary>
        public string val;

        public Value(Parser yyp) : base(yyp) { }

        /// <summary>
        /// Each concrete subclass returns one fixed letter, and MakeFrom and ToObject switch on
        /// that letter.
        /// </summary>
        public abstract string getTypeTag();

        /// <summary>
        /// None of the subclasses here override getVal, so it returns val unchanged.
        /// </summary>
        public virtual string getVal() { return val; }

        /// <summary>
        /// The subclasses inherit this accept, so a single Visit(Value) handles every kind. A
        /// visitor that needs the kind reads getTypeTag.
        /// </summary>
        public override object accept(GenericVisitor v) { return v.Visit(this); }

        /// <summary>Builds the value of the given type tag from its text.</summary>
        public static Value MakeFrom(string typeTag, string val)
        {
            // The value is built with a null parser because it does not come from parsing source
            // text.
            Value v;
            switch (typeTag)
            {
                case "I": v = new Number(null); break;
                case "F": v = new Float(null); break;
                case "B": v = new Bool(null); break;
                case "D": v = new DateTimeVal(null); break;
                case "U": v = new Duration(null); break;
                case "S": v = new StringValue(null); break;
                // A null tag also reaches default, so it throws ArgumentException as well.
                default: throw new ArgumentException("Unknown value type " + typeTag);
            }
            // The text is stored without checking. MakeFrom("I", "abc") succeeds, and only
            // ToObject later throws FormatException.
            v.val = val;
            return v;
        }

        /// <summary>The CLR value: int, double, bool, DateTime, TimeSpan or string.</summary>
        public static object ToObject(Value v)
        {
            switch (v.getTypeTag())
            {
                // The invariant culture keeps parsing independent of the machine's locale.
                case "I": return int.Parse(v.val, CultureInfo.InvariantCulture);
                // With the invariant culture, "3.5" parses to 3.5 even where the local decimal
                // separator is a comma.
                case "F": return double.Parse(v.val, CultureInfo.InvariantCulture);
                // bool.Parse accepts "true" and "false" in any letter case and throws on anything
                // else.
                case "B": return bool.Parse(v.val);
                // RoundtripKind keeps the kind the text states, so a trailing "Z" gives a Utc
                // DateTime and text with no zone gives Unspecified.
                case "D": return DateTime.Parse(v.val, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                // The text is read as an XML Schema duration, for example "PT1H30M" becomes 1 hour
                // 30 minutes.
                case "U": return System.Xml.XmlConvert.ToTimeSpan(v.val);
                // The default case covers "S", returning the text itself.
                default: return v.val;
            }
        }

        /// <summary>The value of a CLR value, the reverse of ToObject.</summary>
        public static Value FromObject(object o)
        {
            // Both int and long are tagged "I" and written in invariant digits, so 42 becomes
            // "42".
            if (o is int || o is long) return MakeFrom("I", Convert.ToString(o, CultureInfo.InvariantCulture));
            // float and decimal are also tagged "F", and ToObject always returns a double. So 2.5m
            // comes back as 2.5 of type double, not as the type that went in.
            if (o is double || o is float || o is decimal) return MakeFrom("F", Convert.ToString(o, CultureInfo.InvariantCulture));
            // Lower-case text is written here, and bool.Parse in ToObject reads it back.
            if (o is bool) return MakeFrom("B", (bool)o ? "true" : "false");
            // The "o" round-trip format writes the DateTime together with its kind, which
            // ToObject's RoundtripKind parse reads back.
            if (o is DateTime) return MakeFrom("D", ((DateTime)o).ToString("o", CultureInfo.InvariantCulture));
            // XmlConvert writes a duration such as 90 minutes as "PT1H30M", the same form ToObject
            // parses.
            if (o is TimeSpan) return MakeFrom("U", System.Xml.XmlConvert.ToString((TimeSpan)o));
            // Any other type is stored as its ToString text with the "S" tag. A null argument
            // throws NullReferenceException here.
            return MakeFrom("S", o.ToString());
        }
    }

    public class Number : Value
    {
        public Number(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "I"; }
    }

    public class Float : Value
    {
        public Float(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "F"; }
    }

    public class Bool : Value
    {
        public Bool(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "B"; }
    }

    public class DateTimeVal : Value
    {
        public DateTimeVal(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "D"; }
    }

    public class Duration : Value
    {
        public Duration(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "U"; }
    }

    /// <summary>A string value (named so that String stays System.String where this namespace is used).</summary>
    public class StringValue : Value
    {
        public StringValue(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "S"; }
    }

    #region bounds of data values

    /// <summary>
    /// AbstractBound is a common base for all data-range bounds and adds no accept of its own.
    /// </summary>
    public class AbstractBound : Node
    {
        public AbstractBound(Parser yyp) : base(yyp) { }
    }

    /// <summary>One facet: a comparison Kind such as "=", "≥", "&lt;", "≠" with its value V.</summary>
    public class Facet : Node
    {
        /// <summary>
        /// Kind stays as the symbol text, and the serializer writes it before the value with one
        /// space, as in "≥ 18".
        /// </summary>
        public string Kind;
        public Value V;

        public Facet(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>
    /// FacetList has no accept override, so BoundFacets' visitor reads FL.List directly instead of
    /// visiting it.
    /// </summary>
    public class FacetList : Node
    {
        public List<Facet> List = new List<Facet>();

        public FacetList(Parser yyp) : base(yyp) { }
    }

    public class BoundFacets : AbstractBound
    {
        public FacetList FL;

        public BoundFacets(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class BoundVal : AbstractBound
    {
        /// <summary>
        /// BoundVal has the same Kind-plus-value shape as Facet, but it stands alone as a bound
        /// rather than sitting in a facet list.
        /// </summary>
        public string Kind;
        public Value V;

        public BoundVal(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class BoundOr : AbstractBound
    {
        /// <summary>
        /// The operands are kept in order. The serializer joins them with ⊔ inside one pair of
        /// brackets.
        /// </summary>
        public List<AbstractBound> List = new List<AbstractBound>();

        public BoundOr(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class BoundAnd : AbstractBound
    {
        /// <summary>
        /// The operands are kept in order. The serializer joins them with ⊓ inside one pair of
        /// brackets.
        /// </summary>
        public List<AbstractBound> List = new List<AbstractBound>();

        public BoundAnd(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class BoundNot : AbstractBound
    {
        /// <summary>
        /// B is the negated bound, written after ¬ without extra brackets of its own.
        /// </summary>
        public AbstractBound B;

        public BoundNot(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>Every value of one type, given by its type tag (I, S, ...).</summary>
    public class TotalBound : AbstractBound
    {
        public string Kind;

        public TotalBound(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>A named datatype.</summary>
    public class DTBound : AbstractBound
    {
        public string name;

        public DTBound(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>Any value at all.</summary>
    public class TopBound : AbstractBound
    {
        public TopBound(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class ValueSet : AbstractBound
    {
        /// <summary>
        /// The serializer lists these values in braces, in order, as in "{1, 2, 3}".
        /// </summary>
        public List<Value> Values = new List<Value>();

        public ValueSet(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    #endregion
}
