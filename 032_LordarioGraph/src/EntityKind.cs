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
        Annotation
    }
}
