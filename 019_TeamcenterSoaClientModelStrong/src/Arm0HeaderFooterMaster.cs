using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HeaderFooterMaster StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HeaderFooterMaster
    /// </summary>
    public class Arm0HeaderFooterMaster : ExportTemplateMaster
    {
        /// <summary>
        /// The factory finds this constructor by reflection on (SoaType, string), so keep that
        /// signature.
        /// </summary>
        public Arm0HeaderFooterMaster(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}
    }  
}
