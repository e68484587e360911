/*
 * Data contract that carries one database parameter's name, DbType and value over WCF, together
 * with an identifier string and an Added flag that defaults to false.
 */
using System.Data;
using System.Runtime.Serialization;

namespace Cake.ConnectionFactory.Proxy.Library.Service.DataModel
{
    [DataContract]
    public class DbParameterStructure
    {
        [DataMember] public string ParameterGuid;
        
        [DataMember] public string Name;
        
        [DataMember] public DbType DbType;
        
        [DataMember] public object Value;

        [DataMember] public bool Added = false;
    }
}
