// Example: the Indexer's sample extension methods (020) in the host's part, the Indexer's: an
// engine with a small vocabulary (nouns, verbs, stop words and the LTL words by their clusters),
// the sentence given as argument indexed into an artifact, then each extension method run on
// what the indexing gave, printing the artifact's relationships and the methods' logs.
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Cake.Indexer;
using Cake.Indexer.PatternsTree;
using Cake.Indexer.SampleExtensionLibrary;

static class Program
{
    static void Main(string[] args)
    {
        string sentence = args.Length > 0 ? args[0] : "When the obstacle sensor detects an obstacle, the train shall decelerate immediately.";
        var engine = new CAKEEngine();
        foreach (string noun in new[] { "obstacle sensor", "obstacle", "train", "decelerate", "door", "alarm", "open", "on" })
            engine.CreateTerm(noun, null, null);
        foreach (string verb in new[] { "detects", "shall" })
            engine.CreateTerm(verb, null, engine.VerbType);
        engine.CreateTerm("is", null, engine.VerbToBEType);
        foreach (string word in new[] { "the", "an", "a" })
            engine.CreateTerm(word, null, engine.StopWordType);
        var clusters = new Dictionary<string, SemanticItem> { { "when", engine.Semantics_LTL_State_Condition }, { "if", engine.Semantics_LTL_State_Condition }, { "then", engine.Semantics_LTL_State_Action },
            { "not", engine.Semantics_LTL_Unary_Operators_Negation }, { "immediately", engine.Semantics_LTL_Unary_Operators_Next }, { "and", engine.Semantics_LTL_Links_And }, { "or", engine.Semantics_LTL_Links_Or } };
        foreach (var word in clusters)
            engine.CreateTerm(word.Key, null, null).Clusters.Add(word.Value);

        var artifact = new Artifact(engine, "requirement", engine.ObjectArtifactType, "R1", null, engine.PivotLanguage);
        List<AuthoringInfo> infos = new Indexer(engine).IndexText(sentence, artifact);
        Console.WriteLine("Indexed: " + string.Join(" | ", infos[0].InputPhrase.Select(t => t.InputTerm == null ? t.Text : "[" + t.Text + "]")));
        PrintRelationships(artifact);

        string log = string.Empty;
        SampleExtensionClass.SampleExtensionMethod(infos[0], artifact, ref log);
        Console.WriteLine("SampleExtensionMethod: " + log);
        SampleExtensionClass.SampleExtensionMethod2(infos.ToArray(), artifact, ref log);
        Console.WriteLine("SampleExtensionMethod2: " + log);
        SemanticDisambiguation.Disambiguate(infos[0].InputPhrase, engine, ref log);
        Console.WriteLine("Disambiguate: " + string.Join(", ", infos[0].InputPhrase.Where(t => t.SelectedCandidate.InputTerm?.SelectedCluster != null).Select(t => t.Text + " -> " + t.SelectedCandidate.InputTerm.SelectedCluster.Name)));
        log = string.Empty;
        CCCFormalization.Formalize(infos[0], artifact, ref log);
        Console.WriteLine("CCCFormalization: " + (log.Trim().Length > 0 ? log.Trim() : "formalized"));
        PrintRelationships(artifact);
    }

    static void PrintRelationships(Artifact artifact)
    {
        Console.WriteLine("Relationships of the artifact:");
        foreach (RSHP rshp in artifact.RSHPs)
            Console.WriteLine("  {0}: {1}", rshp.Kind.Name, string.Join(", ", rshp.KEs.Select(k => k.Term?.Name + " (" + k.Concept_order + ")")));
    }
}
