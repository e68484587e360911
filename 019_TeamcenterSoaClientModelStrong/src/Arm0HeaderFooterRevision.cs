using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0HeaderFooterRevision StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0HeaderFooterRevision
    /// </summary>
    public class Arm0HeaderFooterRevision : ExportTemplateRevision
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory looks this constructor up by
        /// it.
        /// </summary>
        public Arm0HeaderFooterRevision(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}

        /*
         * Gets the arm0IsGlobal property
         * returns The value of the Arm0IsGlobal property as a bool.<returns>
         */
        public bool Arm0IsGlobal
        { 
            // The key arm0IsGlobal is lowercase-first, unlike the member name, and must match
            // exactly.
            get { return GetProperty("arm0IsGlobal").BoolValue; }
        }
    }  
}
