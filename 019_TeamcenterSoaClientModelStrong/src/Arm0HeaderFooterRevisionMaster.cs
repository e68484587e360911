using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HeaderFooterRevisionMaster StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HeaderFooterRevisionMaster
    /// </summary>
    public class Arm0HeaderFooterRevisionMaster : ExportTemplateRevisionMaster
    {
        /// <summary>
        /// The factory finds this constructor by its (SoaType, string) parameter types, so the
        /// signature must not change.
        /// </summary>
        public Arm0HeaderFooterRevisionMaster(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}
    }  
}
