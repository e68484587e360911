// Example: the transformations of Cake.Transformations (021) in the caller's part: an engine with a
// small vocabulary, the transformations from Factory.GetAllTransformations, the LTL formula (Strix
// mode) of the requirement sentences given as arguments, then the Strix check of the set, each
// formula as one requirement G(...). Strix is not contacted: its stand-in answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Cake.Indexer;
using Cake.Transformations;
using Cake.Transformations.Base;
using Cake.Transformations.Transformations.LTL.Implementation;

static class Program
{
    static void Main(string[] args)
    {
        // With no arguments three sample sentences are used. Otherwise each argument is taken as
        // one sentence.
        string[] sentences = args.Length > 0 ? args : new[] { "If the door is open then the alarm is on.", "If the door is not open or the window is open then the light is on.", "If the tank is empty then the pump is off and the heater is off." };
        var engine = new CAKEEngine();
        foreach (string noun in new[] { "door", "window", "alarm", "light", "tank", "pump", "heater", "open", "on", "off", "empty" })
            engine.CreateTerm(noun, null, null);
        engine.CreateTerm("is", null, engine.VerbToBEType);
        engine.CreateTerm("the", null, engine.StopWordType);
        // "if" and "when" both map to the condition cluster. Each word is first created as a plain
        // term, and its cluster is then added to the term's Clusters.
        var clusters = new Dictionary<string, SemanticItem> { { "if", engine.Semantics_LTL_State_Condition }, { "when", engine.Semantics_LTL_State_Condition }, { "then", engine.Semantics_LTL_State_Action },
            { "not", engine.Semantics_LTL_Unary_Operators_Negation }, { "or", engine.Semantics_LTL_Links_Or }, { "and", engine.Semantics_LTL_Links_And } };
        foreach (var word in clusters)
            engine.CreateTerm(word.Key, null, null).Clusters.Add(word.Value);

        List<TransformationConfigurationBase> configurations = Factory.GetAllTransformations(engine).ToList();
        // Single() throws if the factory returns no LTL configuration or more than one.
        var ltl = configurations.OfType<LTLTransformationConfiguration>().Single();
        ltl.SetMode(Modes.Strix);
        // The mode is set before the sentences are given as input.
        ltl.SetInputAsStrings(sentences);
        // Only the formulas the transformation made come back; its log says why a sentence gave none.
        List<string> formulas = (Factory.CreateTransformation(ltl, new Indexer(engine)).RunForStrings(out string log, out IEnumerable<string> all) ?? Enumerable.Empty<string>()).ToList();
        // Sorted sets hold each variable name once: a variable used by two formulas is listed
        // once, in sorted order.
        var inputs = new SortedSet<string>();
        var outputs = new SortedSet<string>();
        Console.WriteLine(string.Join("\n", sentences));
        foreach (string formula in formulas)
        {
            Console.WriteLine("  LTL: " + formula);
            ltl.GetInputAndOutputVariablesAsString(formula, out string formulaInputs, out string formulaOutputs);
            // Each formula's comma-separated list is split, trimmed and stripped of empty pieces.
            // An empty list therefore adds nothing, although Split on "" yields one empty element.
            inputs.UnionWith(formulaInputs.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0));
            outputs.UnionWith(formulaOutputs.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0));
        }
        if (log.Trim().Length > 0)
            Console.WriteLine(log.Trim());

        var strix = configurations.OfType<StrixTransformationConfiguration>().Single();
        strix.SetIPMachine("127.0.0.1");
        strix.SetPublicKeyRSA("strix.pub");
        // Each non-empty formula is wrapped in G(...) and the results are joined with " && ". For
        // example, formulas f1 and f2 give "G(f1) && G(f2)", and no formulas give an empty input.
        strix.SetInputAsString(string.Join(" && ", formulas.Where(f => f.Length > 0).Select(f => "G(" + f + ")")));
        strix.InputLTLFormulaInputVariables = string.Join(", ", inputs);
        strix.InputLTLFormulaOutputVariables = string.Join(", ", outputs);
        Console.WriteLine("Strix: {0}\n  inputs {1}; outputs {2}", strix.InputLTLFormulaAsString, strix.InputLTLFormulaInputVariables, strix.InputLTLFormulaOutputVariables);
        // The Strix transformation is created without an indexer. Passing log as out replaces the
        // LTL run's log, which was already printed above.
        string result = Factory.CreateTransformation(strix, null).RunForString(out log, out all);
        // A null result is printed as an empty line, followed by the log when it is not blank.
        Console.WriteLine("  " + (result ?? string.Empty).Trim() + (log.Trim().Length > 0 ? "\n" + log.Trim() : string.Empty));
    }
}
