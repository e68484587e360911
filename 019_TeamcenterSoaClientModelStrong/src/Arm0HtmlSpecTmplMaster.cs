using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HtmlSpecTmplMaster StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HtmlSpecTmplMaster
    /// </summary>
    public class Arm0HtmlSpecTmplMaster : ExportTemplateMaster
    {
        /// <summary>
        /// The factory finds this constructor by reflection on (SoaType, string), so keep that
        /// signature.
        /// </summary>
        public Arm0HtmlSpecTmplMaster(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}
    }  
}
