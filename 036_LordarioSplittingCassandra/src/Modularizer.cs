namespace Lordario.Splitting
{
    /// <summary>
    /// Base of the stores that keep an ontology split into modules (CassandraModularizer).
    /// </summary>
    public abstract class Modularizer
    {
    }
}
