using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a arm0RequirementSpecElement StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0RequirementSpecElement
    /// </summary>
    public class Arm0RequirementSpecElement : Awb0ConditionalElement
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory finds this constructor by
        /// those exact types.
        /// </summary>
        public Arm0RequirementSpecElement(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}

        /*
         * Gets the arm0Number property
         * returns The value of the Arm0Number property as a string.<returns>
         */
        public string Arm0Number
        { 
            // The key arm0Number is lowercase-first, unlike the member name, and must match
            // exactly.
            get { return GetProperty("arm0Number").StringValue; }
        }
    }  
}
