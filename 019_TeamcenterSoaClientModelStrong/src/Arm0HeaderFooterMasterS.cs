using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HeaderFooterMasterS StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HeaderFooterMasterS
    /// </summary>
    public class Arm0HeaderFooterMasterS : ExportTemplateMasterS
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory looks it up by those parameter
        /// types.
        /// </summary>
        public Arm0HeaderFooterMasterS(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) { }
    }
}
