// The taxonomy node of the editor's browser: a CNL.NET.TaxonomyNode
// whose text is the controlled-English form of its DL name, for the browser that made it.
using CNL.NET;
using Lordario.ARS;
using Lordario.CNL.DL;
using Lordario.CNL.EN;
using Lordario.Collections;

namespace FluentEditor2015
{
    public class TaxonomyNodeEN : TaxonomyNode
    {
        readonly IInvokableProvider owner;

        public TaxonomyNodeEN(IInvokableProvider owner)
        {
            this.owner = owner;
        }

        public IInvokableProvider Owner { get { return owner; } }

        public override string ENText
        {
            get
            {
                if (Name == null) return null;
                return ENNameingConvention.FromDL(new DlName { id = Name }, Kind == EntityKind.Concept ? endict.WordKind.NOUN : endict.WordKind.PastParticiple, Kind == EntityKind.Instance).id;
            }
        }
    }
}
