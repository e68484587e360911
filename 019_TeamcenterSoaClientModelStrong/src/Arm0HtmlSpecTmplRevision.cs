using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HtmlSpecTmplRevision StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HtmlSpecTmplRevision
    /// </summary>
    public class Arm0HtmlSpecTmplRevision : ExportTemplateRevision
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory looks this constructor up by
        /// it.
        /// </summary>
        public Arm0HtmlSpecTmplRevision(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}
    }  
}
