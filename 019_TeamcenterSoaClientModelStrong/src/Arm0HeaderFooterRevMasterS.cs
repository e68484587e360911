using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HeaderFooterRevMasterS StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HeaderFooterRevMasterS
    /// </summary>
    public class Arm0HeaderFooterRevMasterS : ExportTemplateRevMasterS
    {
        /// <summary>
        /// The factory finds this constructor by its (SoaType, string) parameter types, so the
        /// signature must not change.
        /// </summary>
        public Arm0HeaderFooterRevMasterS(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}
    }  
}
