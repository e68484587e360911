using System;

namespace Lordario.CNL.DL
{
    /// <summary>
    /// Resolves the prefixes of the names ("cat[zoo]") through pfx2ns, so that every prefix a
    /// statement uses is known; a name whose prefix stands for the default namespace loses it.
    /// </summary>
    public class FullUriVisitor : GenericVisitor
    {
        Func<string, string> pfx2ns;
        string defaultNs;

        public FullUriVisitor(Func<string, string> pfx2ns, string defaultNs)
        {
            this.pfx2ns = pfx2ns;
            this.defaultNs = defaultNs;
        }

        protected string Resolve(string name)
        {
            var pfx = new DlName { id = name }.Split().term;
            if (pfx == null) return name;
            var ns = pfx.StartsWith("<") ? pfx.Substring(1, pfx.Length - 2) : pfx2ns(pfx);
            return CNLTools.GetCanonicalNs(ns) == CNLTools.GetCanonicalNs(defaultNs ?? "") ? name.Substring(0, name.IndexOf('[')) : name;
        }

        public override object Visit(Atomic e) { e.id = Resolve(e.id); return e; }
        public override object Visit(NamedInstance e) { e.name = Resolve(e.name); return e; }
    }

    /// <summary>Drops the given prefix (and the default namespace written out) from the names.</summary>
    public class RemoveDefaultPfxVisitor : FullUriVisitor
    {
        public RemoveDefaultPfxVisitor(string pfx, string defaultNs)
            : base(p => p == pfx ? defaultNs : "<" + p + ">", defaultNs) { }
    }
}
