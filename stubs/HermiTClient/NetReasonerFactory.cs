// Stand-in for the OWL API reasoner factories and naming conventions the editor loads (Drasatro.OwlApi.Net,
// Lordario.ARS naming conventions; see OWLReasoningService.cs): a factory names a reasoner; every
// one reasons through the Lordario reasoner stand-in.
namespace Drasatro.OwlApi.Net
{
    public class NetReasonerFactory
    {
        readonly string name, version, description;

        public NetReasonerFactory(string name, string version, string description)
        {
            this.name = name;
            this.version = version;
            this.description = description;
        }

        public string getReasonerName() { return name; }
        public string getReasonerVersion() { return version; }
        public string getReasonerDescription() { return description; }
        public override string ToString() { return name; }
    }
}

namespace Lordario.ARS
{
    /// <summary>How DL names become OWL names and back.</summary>
    public interface IOwlNameingConvention
    {
        string ToOwlName(string dlName, EntityKind kind);
        string FromOwlName(string owlName, EntityKind kind);
    }

    /// <summary>Names kept as written (the editor's two-way convention).</summary>
    public class OwlNameingConventionCamelCase : IOwlNameingConvention
    {
        public virtual string ToOwlName(string dlName, EntityKind kind) { return dlName; }
        public virtual string FromOwlName(string owlName, EntityKind kind) { return owlName; }
    }

    /// <summary>The smart (one-way) import convention.</summary>
    public class OwlNameingConventionSmartImport : OwlNameingConventionCamelCase
    {
    }
}
