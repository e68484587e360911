// Stand-in for the Lordario reasoner (Lordario.ARS, see Reasoner.cs): an element of a reasoner
// tuple, the kind of an entity and its name.
namespace Lordario.ARS
{
    public class ARS_Element
    {
        public EntityKind Kind;
        public string Name;
    }
}
