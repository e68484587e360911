using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HeaderFooter StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HeaderFooter
    /// </summary>
    public class Arm0HeaderFooter : ExportTemplate
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory finds this constructor by
        /// those types.
        /// </summary>
        public Arm0HeaderFooter(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}
    }  
}
