/*
 * Acts as a rule builtin that prints its arguments to the console, separated by spaces, whether it
 * is used in a rule body or a rule head; in a rule body it always succeeds.
 */
using System;
using com.hp.hpl.jena.graph;
using com.hp.hpl.jena.reasoner.rulesys.builtins;
using com.hp.hpl.jena.reasoner.rulesys;
using com.hp.hpl.jena.util;

namespace Lordario.Executing.HermiT
{
    class MyBuiltIn : BaseBuiltin
    {
        public override String getName()
        {
            return "myBuiltIn";
        }

        public override Boolean bodyCall(Node[] args, int length, RuleContext context)
        {
            print(args, length, context);
            return true;
        }

        public override void headAction(Node[] args, int length, RuleContext context)
        {
            print(args, length, context);
        }

        public void print(Node[] args, int length, RuleContext context)
        {
            for (int i = 0; i < length; i++)
            {
                // getArg resolves each argument through the rule context before it is formatted.
                Console.Write(PrintUtil.print(getArg(i, args, context)) + " ");
            }
            Console.WriteLine();
        }
    }
}
