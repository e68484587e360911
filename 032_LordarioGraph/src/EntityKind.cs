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
        CLASS = Concept,
        // names the ontology editor (023/025) uses
        Individual = Instance,
        NamedIndividual = Instance,
        INDIVIDUAL = Instance,
        ConceptName = Concept,
        CONCEPT = Concept,
        ROLE = Role,
        Verb = Role,
        Default = Concept
    }
}
