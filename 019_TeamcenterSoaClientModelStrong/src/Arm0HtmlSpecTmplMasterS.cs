using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HtmlSpecTmplMasterS StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HtmlSpecTmplMasterS
    /// </summary>
    public class Arm0HtmlSpecTmplMasterS : ExportTemplateMasterS
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory looks it up by those parameter
        /// types.
        /// </summary>
        public Arm0HtmlSpecTmplMasterS(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) { }
    }
}
