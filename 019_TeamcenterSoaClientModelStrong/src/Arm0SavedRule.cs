using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a Arm0SavedRule StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of Arm0SavedRule
    /// </summary>
    public class Arm0SavedRule : Dataset
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory finds this constructor by
        /// those exact types.
        /// </summary>
        public Arm0SavedRule(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}

        /*
         * Gets the arm0RuleScope property
         * returns The value of the Arm0RuleScope property as a string.<returns>
         */
        public string Arm0RuleScope
        { 
            // The key arm0RuleScope is lowercase-first, unlike the member name, and must match
            // exactly.
            get { return GetProperty("arm0RuleScope").StringValue; }
        }

        /*
         * Gets the arm0RuleType property
         * returns The value of the Arm0RuleType property as a string.<returns>
         */
        public string Arm0RuleType
        { 
            // The key arm0RuleType follows the same rule and must match exactly, case included.
            get { return GetProperty("arm0RuleType").StringValue; }
        }
    }  
}
