/*
 * Tests two Jena rule built-ins used with HermiT. ListKeyPairwaiseMatch compares two resources on
 * each key property named in an RDF list, and MyBuiltIn prints its grounded arguments. The nested
 * Context plays the rule engine's part: it is both the rule context and its binding environment.
 * It grounds variables from a dictionary and answers find from an in-memory triple list. Key lists
 * are written as rdf:first/rdf:rest chains ending in rdf:nil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.hp.hpl.jena.graph;
using com.hp.hpl.jena.reasoner.rulesys;
using Lordario.Executing.HermiT;
using Xunit;

namespace Lordario.Tests
{
    public class HermiTBuiltInTests
    {
        /// <summary>A rule context over a list of triples, binding ?x to a node.</summary>
        class Context : RuleContext, BindingEnvironment
        {
            public List<Triple> Triples = new List<Triple>();
            public Dictionary<string, Node> Bindings = new Dictionary<string, Node>();

            /// <summary>
            /// The context returns itself as its environment, so the built-ins ground through
            /// Bindings.
            /// </summary>
            public BindingEnvironment getEnv() { return this; }

            public Node getGroundVersion(Node node)
            {
                // Variables without a binding, and concrete nodes, come back unchanged.
                return node.isVariable() && Bindings.ContainsKey(node.getName()) ? Bindings[node.getName()] : node;
            }

            public java.util.Iterator find(Node s, Node p, Node o)
            {
                var l = new java.util.ArrayList();
                // A triple is kept when all three pattern positions match it.
                foreach (var t in Triples.Where(t => s.matches(t.getSubject()) && p.matches(t.getPredicate()) && o.matches(t.getObject())))
                    l.add(t);
                return l.iterator();
            }
        }

        /// <summary>
        /// U builds URIs in one test namespace. First, Rest and Nil are the standard RDF list
        /// terms.
        /// </summary>
        static Node U(string n) { return Node.createURI("http://x.org/#" + n); }
        static readonly Node First = Node.createURI("http://www.w3.org/1999/02/22-rdf-syntax-ns#first");
        static readonly Node Rest = Node.createURI("http://www.w3.org/1999/02/22-rdf-syntax-ns#rest");
        static readonly Node Nil = Node.createURI("http://www.w3.org/1999/02/22-rdf-syntax-ns#nil");

        [Fact]
        public void KeyMatchComparesEveryKeyOfTheList()
        {
            var ctx = new Context();
            ctx.Triples.AddRange(new[] {
                new Triple(U("l1"), First, U("name")), new Triple(U("l1"), Rest, U("l2")),
                new Triple(U("l2"), First, U("age")), new Triple(U("l2"), Rest, Nil),
                new Triple(U("tom"), U("name"), Node.createLiteral("Tom")), new Triple(U("tom"), U("age"), Node.createLiteral("3")),
                new Triple(U("tom2"), U("name"), Node.createLiteral("Tom")), new Triple(U("tom2"), U("age"), Node.createLiteral("3")),
                new Triple(U("tim"), U("name"), Node.createLiteral("Tom")), new Triple(U("tim"), U("age"), Node.createLiteral("4")) });
            // The first argument is passed as ?x, so the built-in must ground it to tom through
            // the context.
            ctx.Bindings["x"] = U("tom");
            var match = new ListKeyPairwaiseMatch();

            // tom and tom2 agree on both keys, name and age, so they match.
            Assert.True(match.bodyCall(new[] { Node.createVariable("x"), U("tom2"), U("l1") }, 3, ctx));
            // tim has the same name but age 4, and one differing key is enough to fail.
            Assert.False(match.bodyCall(new[] { Node.createVariable("x"), U("tim"), U("l1") }, 3, ctx));
            // Two arguments instead of three throw a BuiltinException.
            Assert.Throws<BuiltinException>(() => match.bodyCall(new[] { U("tom"), U("tim") }, 2, ctx));
        }

        [Fact]
        public void KeyMatchFailsWhenTheFirstResourceLacksAKey()
        {
            var ctx = new Context();
            ctx.Triples.AddRange(new[] {
                new Triple(U("l1"), First, U("name")), new Triple(U("l1"), Rest, Nil),
                new Triple(U("tom2"), U("name"), Node.createLiteral("Tom")) });

            // tom has no name triple, so the match is false even though tom2 has one.
            Assert.False(new ListKeyPairwaiseMatch().bodyCall(new[] { U("tom"), U("tom2"), U("l1") }, 3, ctx));
        }

        [Fact]
        public void MyBuiltInPrintsTheBoundArguments()
        {
            var ctx = new Context();
            ctx.Bindings["x"] = U("tom");
            var output = new StringWriter();
            var old = Console.Out;
            // Console output is captured and restored in finally, so the real console comes back
            // even on failure.
            Console.SetOut(output);
            try
            {
                Assert.True(new MyBuiltIn().bodyCall(new[] { Node.createVariable("x"), Node.createLiteral("3") }, 2, ctx));
            }
            finally
            {
                Console.SetOut(old);
            }
            // Each argument is printed grounded and followed by a space: the URI in angle
            // brackets, the literal in quotes. Only the line end is trimmed.
            Assert.Equal("<http://x.org/#tom> '3' ", output.ToString().TrimEnd('\r', '\n'));
        }
    }
}
