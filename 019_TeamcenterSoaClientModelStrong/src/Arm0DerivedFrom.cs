using Teamcenter.Soa.Client.Model;
namespace Teamcenter.Soa.Client.Model.Strong
{
    /// <summary>
    /// Represents a arm0DerivedFrom StrongClass.
    /// </summary>
    // <summary>
    /// Generated class of arm0DerivedFrom
    /// </summary>
    public class Arm0DerivedFrom : ImanRelation
    {
        /// <summary>
        /// Keep the (SoaType, string) signature, because the factory looks this constructor up by
        /// exactly those parameter types.
        /// </summary>
        public Arm0DerivedFrom(Teamcenter.Soa.Client.Model.SoaType type, string uid) : base(type, uid) {}

        /*
         * Gets the arm0FulltextFrozenIndex property
         * returns The value of the Arm0FulltextFrozenIndex property as a int.<returns>
         */
        public int Arm0FulltextFrozenIndex
        { 
            // The key is the lowercase-first property name and must match it exactly.
            get { return GetProperty("arm0FulltextFrozenIndex").IntValue; }
        }
    }  
}
