using System.Runtime.Serialization;

namespace Cake.IConnectionFactory
{
    /// <summary>
    /// A row of values as the connection factory hands it over.
    /// </summary>
    [DataContract]
    public abstract class ObjectArray
    {
        public abstract object[] Item_Array { get; }
    }
}
