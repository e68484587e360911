/*
 * Acts as a rule builtin taking two nodes and a list of property keys, and succeeds only when, for
 * every key, the value looked up on the first node equals the value looked up on the second.
 */
using com.hp.hpl.jena.graph;
using com.hp.hpl.jena.reasoner.rulesys;
using com.hp.hpl.jena.reasoner.rulesys.builtins;

namespace Lordario.Executing.HermiT
{
    class ListKeyPairwaiseMatch : BaseBuiltin
    {
        public override string getName()
        {
            return "listKeyPairwaiseMatch";
        }

        public override int getArgLength()
        {
            return 3;
        }

        public override bool bodyCall(Node[] args, int length, RuleContext context)
        {
            checkArgs(length, context);

            var n1 = (Node)getArg(0, args, context);
            var n2 = (Node)getArg(1, args, context);
            var n3 = (Node)getArg(2, args, context);

            var keys = Util.convertList(n3, context);

            var it = keys.iterator();
            bool pairwaiseMatch = true;
            while (it.hasNext())
            {
                var propKey = it.next() as Node;
                var val1 = Util.getPropValue(n1, propKey, context);
                var val2 = Util.getPropValue(n2, propKey, context);

                // A missing value on the first node fails the match even if the second node also
                // lacks one, the loop stops at the first mismatch, and an empty key list yields
                // true.
                if (val1 == null || !val1.equals(val2))
                {
                    pairwaiseMatch = false;
                    break;
                }
            }

            return pairwaiseMatch;
        }
    }
}
