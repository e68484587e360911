/*
 * Data contract implementing ObjectArray over a fixed object array. The constructor keeps a
 * shallow ToArray copy, so later changes to the caller's array don't show here; the private field
 * is serialized as Item_Array.
 */
using System.Linq;
using System.Runtime.Serialization;
using Cake.IConnectionFactory;

namespace Cake.ConnectionFactory.Proxy.Library.Service.DataModel
{
    [DataContract]
    public class DummyObjectArray : ObjectArray
    {
        [DataMember(Name = "Item_Array")]
        private object[] _items;

        public DummyObjectArray(object[] items)
        {
            this._items = items != null ? items.ToArray() : null;
        }

        public override object[] Item_Array
        {
            get { return _items; }
        }
    }
}
