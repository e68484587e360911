using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HtmlSpecTmpl StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HtmlSpecTmpl
    /// </summary>
    public class Arm0HtmlSpecTmpl : ExportTemplate
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory finds this constructor by
        /// those types.
        /// </summary>
        public Arm0HtmlSpecTmpl(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}
    }  
}
