using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a arm0ParagraphElement StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0ParagraphElement
    /// </summary>
    public class Arm0ParagraphElement : Awb0ConditionalElement
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory finds this constructor by
        /// those exact types.
        /// </summary>
        public Arm0ParagraphElement(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}

        /*
         * Gets the Arm0number property
         * returns The value of the Arm0Number property as a string.<returns>
         */
        public string Arm0Number
        { 
            // The key arm0Number is lowercase-first, unlike the member name, and must match
            // exactly.
            get { return GetProperty("arm0Number").StringValue; }
        }

        /*
         * Gets the Arm0ClearText property
         * returns The value of the Arm0ClearText property as a string.<returns>
         */
        public string Arm0ClearText
        { 
            // The key arm0ClearText follows the same rule and must match exactly, case included.
            get { return GetProperty("arm0ClearText").StringValue; }
        }
    }  
}
