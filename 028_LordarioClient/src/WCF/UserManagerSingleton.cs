/*
 * Provides one lazily created user manager per process, backed by a Cassandra session. Instance
 * uses double-checked locking: the outer null test skips the lock once the manager exists, and the
 * inner test stops two threads that both saw null from each building one.
 */
using Cassandra;
using Lordario.UserManagement.Cassandra;
using Lordario.UserManagement.Cassandra.CassandraTableStorage;
using Lordario.UserManagement.Passwords;
using Lordario.UserManagement;
using System.Web;

namespace Lordario.Client.WCF
{
    sealed class UserManagerSingleton
    {
        private static readonly object lockObject = new object();
        private static IUserManager instance = null;

        internal static IUserManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = getUserManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Contact points come from GetEndpointsFromConfiguration, so localhost is used when
        /// nothing is configured. If connecting throws, instance stays null and the next access
        /// tries again.
        /// </summary>
        private static Lordario.UserManagement.IUserManager getUserManager()
        {
            Session session = (Session)Cluster.Builder().AddContactPoints(new WCFHelper().GetEndpointsFromConfiguration()).Build().Connect();
            Lordario.UserManagement.IUserManager um = new Lordario.UserManagement.UserManager(new PasswordOperator(), new CassandraUserTableStorageDataSource(session));
            return um;
        }
    }
}
