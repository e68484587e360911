// Example: the Indexer's sample extension methods (020) in the host's part, the Indexer's: an
// engine with a small vocabulary (nouns, verbs, stop words and the LTL words by their clusters),
// the sentence given as argument indexed into an artifact, then each extension method run on
// what the indexing gave, printing the artifact's relationships and the methods' logs. For
// CCCFormalization it first does the rest of the host's part for the sentence (see below).
using System;
using System.Collections.Generic;
using System.Linq;
using Cake.Engine;
using Cake.Engine.Enums;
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
        AuthoringInfo info = infos.FirstOrDefault();
        Console.WriteLine("Indexed: " + string.Join(" | ", (info?.InputPhrase ?? new List<InputInfo>()).Select(t => t.InputTerm == null ? t.Text : "[" + t.Text + "]")));
        PrintRelationships(artifact);

        string log = string.Empty;
        SampleExtensionClass.SampleExtensionMethod(info, artifact, ref log);
        Console.WriteLine("SampleExtensionMethod: " + log.Trim());
        SampleExtensionClass.SampleExtensionMethod2(infos.ToArray(), artifact, ref log);
        Console.WriteLine("SampleExtensionMethod2: " + log.Trim());
        log = string.Empty;
        List<InputInfo> phrase = SemanticDisambiguation.Disambiguate(info?.InputPhrase, engine, ref log);
        Console.WriteLine("Disambiguate: " + (phrase == null ? log.Trim() : string.Join(", ", phrase.Where(t => t.SelectedCandidate.InputTerm?.SelectedCluster != null).Select(t => t.Text + " -> " + t.SelectedCandidate.InputTerm.SelectedCluster.Name))));
        // The host's part for CCCFormalization: the knowledge base's semantics and units, the train's
        // composition down to the obstacle sensor, and the topology and kinematics relations of the
        // indexed words.
        SemanticItem topology = Semantic(engine, 5554, "topology"), kinematics = Semantic(engine, 1000231, "kinematics");
        Semantic(engine, 505, "deceleration");
        Semantic(engine, 1000264, "since");
        Semantic(engine, 501, "dimension value");
        foreach (string unit in new[] { "a", "m/s2", "t", "s" })
            engine.CreateTerm(unit, null, engine.MeasurementUnitType);
        engine.CreateTerm("0", null, engine.NumberType);
        Func<string, Term> indexed = text => info?.InputPhrase.FirstOrDefault(t => t.InputTerm != null && string.Compare(t.Text, text, true) == 0)?.InputTerm.Term;
        Term brakingUnit = engine.CreateTerm("braking unit", null, null);
        engine.CreateAggregationRSHP(indexed("train"), brakingUnit, null);
        engine.CreateAggregationRSHP(brakingUnit, indexed("obstacle sensor"), null);
        new KE(new RSHP(artifact, topology), indexed("obstacle sensor"), 1, 1);
        var kinematicsRSHP = new RSHP(artifact, kinematics);
        new KE(kinematicsRSHP, indexed("train"), 1, 1);
        new KE(kinematicsRSHP, indexed("decelerate"), 2, 2);
        new KE(kinematicsRSHP, indexed("immediately"), 3, 3);
        log = string.Empty;
        CCCFormalization.Formalize(info, artifact, ref log);
        Console.WriteLine("CCCFormalization: " + (log.Trim().Length > 0 ? log.Trim() : "formalized"));
        PrintRelationships(artifact);
    }

    /// <summary>A semantic of the knowledge base under its code.</summary>
    static SemanticItem Semantic(CAKEEngine engine, int jc, string name)
    {
        SemanticItem semantic = engine.CreateSemantic(name, SemanticType.Relationship);
        engine.Semantics.Remove(semantic.JC);
        engine.Semantics[semantic.JC = jc] = semantic;
        return semantic;
    }

    static void PrintRelationships(Artifact artifact)
    {
        Console.WriteLine("Relationships of the artifact:");
        foreach (RSHP rshp in artifact.RSHPs)
            Console.WriteLine("  {0}: {1}", rshp.Kind.Name, string.Join(", ", rshp.KEs.Select(k => k.Term?.Name + " (" + k.Concept_order + ")")));
    }
}
