/*
 * License records keyed by license key, each holding the holder's details, a license type, a
 * concurrent task count, a trial flag and an expiration date.
 */
using Cassandra;
using Cassandra.Data.Linq;
using System;

namespace CassandraUtils.CommonTables
{
    [LordarioSys]
    [Cassandra.Data.Linq.Table]
    public class license_info
    {
        [PartitionKey]
        public string license_key { get; set; }
         public string name { get; set; }        
         public string company { get; set; }         
         public string email { get; set; }         
         public string type { get; set; }         
         public int concurrent_tasks { get; set; }         
         public bool trial { get; set; }
         public DateTime expiration_date { get; set; }
    }
}
