using System;
using System.Collections.Generic;
using System.Globalization;
using Tools;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// A data value. Its type tag is the token name the CNL lexer gives such a literal (NUM, DBL,
    /// STR, BOL, DTM, DUR); getVal is its text as written.
    /// </summary>
    public abstract class Value : Node
    {
        public string val;

        public Value(Parser yyp) : base(yyp) { }

        public abstract string getTypeTag();

        public virtual string getVal() { return val; }

        public override object accept(GenericVisitor v) { return v.Visit(this); }

        /// <summary>Builds the value of the given type tag from its text.</summary>
        public static Value MakeFrom(string typeTag, string val)
        {
            Value v;
            switch (typeTag)
            {
                case "NUM": v = new Number(null); break;
                case "DBL": v = new Float(null); break;
                case "BOL": v = new Bool(null); break;
                case "DTM": v = new DateTimeVal(null); break;
                case "DUR": v = new Duration(null); break;
                case "STR": v = new String(null); break;
                default: throw new ArgumentException("Unknown value type " + typeTag);
            }
            v.val = val;
            return v;
        }

        /// <summary>The CLR value: int, double, bool, DateTime, TimeSpan or string.</summary>
        public static object ToObject(Value v)
        {
            switch (v.getTypeTag())
            {
                case "NUM": return int.Parse(v.val, CultureInfo.InvariantCulture);
                case "DBL": return double.Parse(v.val, CultureInfo.InvariantCulture);
                case "BOL": return bool.Parse(v.val);
                case "DTM": return DateTime.Parse(v.val, CultureInfo.InvariantCulture);
                case "DUR": return System.Xml.XmlConvert.ToTimeSpan(v.val);
                default: return v.val;
            }
        }
    }

    public class Number : Value
    {
        public Number(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "NUM"; }
    }

    public class Float : Value
    {
        public Float(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "DBL"; }
    }

    public class Bool : Value
    {
        public Bool(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "BOL"; }
    }

    public class DateTimeVal : Value
    {
        public DateTimeVal(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "DTM"; }
    }

    public class Duration : Value
    {
        public Duration(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "DUR"; }
    }

    /// <summary>A string value; inside this namespace "String" means this node, not System.String.</summary>
    public class String : Value
    {
        public String(Parser yyp) : base(yyp) { }
        public override string getTypeTag() { return "STR"; }
    }

    #region bounds of data values

    public class AbstractBound : Node
    {
        public AbstractBound(Parser yyp) : base(yyp) { }
    }

    /// <summary>One facet: a comparison Kind such as "=", "≥", "&lt;", "≠" with its value V.</summary>
    public class Facet : Node
    {
        public string Kind;
        public Value V;

        public Facet(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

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
        public string Kind;
        public Value V;

        public BoundVal(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class BoundOr : AbstractBound
    {
        public List<AbstractBound> List = new List<AbstractBound>();

        public BoundOr(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class BoundAnd : AbstractBound
    {
        public List<AbstractBound> List = new List<AbstractBound>();

        public BoundAnd(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    public class BoundNot : AbstractBound
    {
        public AbstractBound B;

        public BoundNot(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    /// <summary>Every value of one type, given by its type tag (NUM, STR, ...).</summary>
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
        public List<Value> Values = new List<Value>();

        public ValueSet(Parser yyp) : base(yyp) { }

        public override object accept(GenericVisitor v) { return v.Visit(this); }
    }

    #endregion
}
