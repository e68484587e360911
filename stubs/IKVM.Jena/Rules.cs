// Stand-in for the IKVM-converted Jena rule engine API (namespaces com.hp.hpl.jena.graph,
// .reasoner.rulesys, .reasoner.rulesys.builtins, .util, and the java.util collections they
// hand out), which is not served. It carries what custom rule built-ins (039) call: nodes,
// triples, the rule context they run in, the list and property helpers of Util and PrintUtil.
// A rule context is given by the caller (the rule engine, or a test): it resolves variables
// through its binding environment and finds the triples matching a pattern.
using System;
using System.Collections.Generic;
using com.hp.hpl.jena.graph;
using com.hp.hpl.jena.reasoner.rulesys;

namespace java.util
{
    public interface Iterator
    {
        bool hasNext();

        object next();
    }

    public interface List
    {
        Iterator iterator();

        int size();

        object get(int index);
    }

    public class ArrayList : List
    {
        readonly List<object> _items = new List<object>();

        public bool add(object item)
        {
            _items.Add(item);
            return true;
        }

        public int size() => _items.Count;

        public object get(int index) => _items[index];

        public Iterator iterator() => new Cursor(_items.GetEnumerator());

        sealed class Cursor : Iterator
        {
            readonly IEnumerator<object> _items;
            bool _has;

            public Cursor(IEnumerator<object> items)
            {
                _items = items;
                _has = items.MoveNext();
            }

            public bool hasNext() => _has;

            public object next()
            {
                if (!_has)
                    throw new InvalidOperationException("No more elements.");
                var item = _items.Current;
                _has = _items.MoveNext();
                return item;
            }
        }
    }
}

namespace com.hp.hpl.jena.graph
{
    /// <summary>An RDF node: a URI, a literal, a blank node, a rule variable or the wildcard ANY.</summary>
    public class Node
    {
        enum Kind { Uri, Literal, Blank, Variable, Any }

        static int _blanks;
        readonly Kind _kind;
        readonly string _label;

        Node(Kind kind, string label)
        {
            _kind = kind;
            _label = label;
        }

        /// <summary>Matches any node in a find pattern.</summary>
        public static readonly Node ANY = new Node(Kind.Any, "ANY");

        public static Node createURI(string uri) => new Node(Kind.Uri, uri);

        public static Node createLiteral(string lexicalForm) => new Node(Kind.Literal, lexicalForm);

        public static Node createAnon() => new Node(Kind.Blank, "b" + System.Threading.Interlocked.Increment(ref _blanks));

        public static Node createVariable(string name) => new Node(Kind.Variable, name);

        public bool isURI() => _kind == Kind.Uri;

        public bool isLiteral() => _kind == Kind.Literal;

        public bool isBlank() => _kind == Kind.Blank;

        public bool isVariable() => _kind == Kind.Variable;

        public string getURI() => isURI() ? _label : null;

        public string getLiteralLexicalForm() => isLiteral() ? _label : null;

        public string getBlankNodeLabel() => isBlank() ? _label : null;

        public string getName() => isVariable() ? _label : null;

        /// <summary>True when other is ANY, this is ANY, or both are the same node.</summary>
        public bool matches(Node other) => _kind == Kind.Any || (other != null && (other._kind == Kind.Any || Equals(other)));

        public bool equals(object o) => Equals(o);

        public override bool Equals(object obj) => obj is Node n && n._kind == _kind && n._label == _label;

        public override int GetHashCode() => ((int)_kind * 397) ^ _label.GetHashCode();

        public override string ToString() => _label;
    }

    public class Triple
    {
        readonly Node _s, _p, _o;

        public Triple(Node s, Node p, Node o)
        {
            _s = s;
            _p = p;
            _o = o;
        }

        public Node getSubject() => _s;

        public Node getPredicate() => _p;

        public Node getObject() => _o;

        public override string ToString() => _s + " " + _p + " " + _o;
    }
}

namespace com.hp.hpl.jena.reasoner.rulesys
{
    /// <summary>The variable bindings of the rule being run.</summary>
    public interface BindingEnvironment
    {
        /// <summary>The node a variable is bound to; any other node as it is.</summary>
        Node getGroundVersion(Node node);
    }

    /// <summary>What a built-in sees of the running rule: its bindings and the data it runs over.</summary>
    public interface RuleContext
    {
        BindingEnvironment getEnv();

        /// <summary>The Triples matching the pattern, Node.ANY (or null) standing for any node.</summary>
        java.util.Iterator find(Node subject, Node predicate, Node @object);
    }

    public class BuiltinException : Exception
    {
        public BuiltinException(string message) : base(message)
        {
        }
    }

    public static class Util
    {
        static readonly Node First = Node.createURI("http://www.w3.org/1999/02/22-rdf-syntax-ns#first");
        static readonly Node Rest = Node.createURI("http://www.w3.org/1999/02/22-rdf-syntax-ns#rest");
        static readonly Node Nil = Node.createURI("http://www.w3.org/1999/02/22-rdf-syntax-ns#nil");

        /// <summary>The elements of the RDF list (rdf:first/rdf:rest cells ending in rdf:nil) at root.</summary>
        public static java.util.List convertList(Node root, RuleContext context)
        {
            var list = new java.util.ArrayList();
            var seen = new HashSet<Node>();
            var cell = root;
            while (cell != null && !cell.Equals(Nil) && seen.Add(cell))
            {
                var element = getPropValue(cell, First, context);
                if (element == null)
                    break;
                list.add(element);
                cell = getPropValue(cell, Rest, context);
            }
            return list;
        }

        /// <summary>The object of the first triple (root, prop, ?) in the context, or null.</summary>
        public static Node getPropValue(Node root, Node prop, RuleContext context)
        {
            var it = context.find(root, prop, Node.ANY);
            return it.hasNext() ? ((Triple)it.next()).getObject() : null;
        }
    }
}

namespace com.hp.hpl.jena.reasoner.rulesys.builtins
{
    /// <summary>Base of a rule built-in: a named test (bodyCall) or action (headAction) on nodes.</summary>
    public abstract class BaseBuiltin
    {
        public abstract string getName();

        /// <summary>The number of arguments the built-in takes; 0 for any number.</summary>
        public virtual int getArgLength() => 0;

        public virtual bool bodyCall(Node[] args, int length, RuleContext context) => false;

        public virtual void headAction(Node[] args, int length, RuleContext context)
        {
        }

        /// <summary>Refuses a call whose number of arguments differs from getArgLength.</summary>
        public void checkArgs(int length, RuleContext context)
        {
            int expected = getArgLength();
            if (expected > 0 && expected != length)
                throw new BuiltinException("Built-in " + getName() + " needs " + expected + " arguments, got " + length);
        }

        /// <summary>Argument i with its variable replaced by the value bound in the context.</summary>
        public Node getArg(int i, Node[] args, RuleContext context) => context.getEnv().getGroundVersion(args[i]);
    }
}

namespace com.hp.hpl.jena.util
{
    public static class PrintUtil
    {
        static readonly string[,] Prefixes =
        {
            { "rdf:", "http://www.w3.org/1999/02/22-rdf-syntax-ns#" },
            { "rdfs:", "http://www.w3.org/2000/01/rdf-schema#" },
            { "owl:", "http://www.w3.org/2002/07/owl#" },
            { "xsd:", "http://www.w3.org/2001/XMLSchema#" },
        };

        /// <summary>A node as rules show it: qname or &lt;uri&gt;, quoted literal, _:blank, ?variable.</summary>
        public static string print(Node node)
        {
            if (node == null)
                return "null";
            if (node.isURI())
            {
                var uri = node.getURI();
                for (int i = 0; i < Prefixes.GetLength(0); i++)
                    if (uri.StartsWith(Prefixes[i, 1], StringComparison.Ordinal))
                        return Prefixes[i, 0] + uri.Substring(Prefixes[i, 1].Length);
                return "<" + uri + ">";
            }
            if (node.isLiteral())
                return "'" + node.getLiteralLexicalForm() + "'";
            if (node.isBlank())
                return "_:" + node.getBlankNodeLabel();
            if (node.isVariable())
                return "?" + node.getName();
            return node.ToString();
        }
    }
}
