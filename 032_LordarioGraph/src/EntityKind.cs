namespace Lordario.ARS
{
    /// <summary>
    /// The kinds of named entity a knowledge base holds.
    /// </summary>
    public enum EntityKind
    {
        Concept,
        Role,
        DataRole,
        Datatype,
        Instance,
        SWRLVariable,
        Annotation,
        // names the client (028) and the uploader (035) use
        Statement,
        ObjectProperty,
        DataProperty,
        Ontology,
        DataType = Datatype,
        CLASS = Concept
    }
}
