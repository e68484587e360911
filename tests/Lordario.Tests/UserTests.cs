/*
 * Drives user management against Cassandra table storage opened on a session from
 * Backend.NewSession. One test takes users through creation, sign-in, a password change, role and
 * per-keyspace access changes, listing and deletion. Each assert relies on the state the earlier
 * ones left, so the steps cannot be reordered freely.
 */
using System.Linq;
using Lordario.UserManagement;
using Lordario.UserManagement.Cassandra;
using Lordario.UserManagement.Cassandra.CassandraTableStorage;
using Xunit;

namespace Lordario.Tests
{
    public class UserTests
    {
        [Fact]
        public void UsersAreCreatedLoggedInGrantedAndDeleted()
        {
            var session = Backend.NewSession();
            // Users are stored through the same session whose keyspace is later used for the
            // access grants.
            var users = new UserManager(new PasswordOperator(), new CassandraUserTableStorageDataSource(session));

            Assert.True(users.CreateUser("Alice", "secret1", UserRole.LordarioAdministrator, "alice@example.org"));
            // This name differs from the first only in letter case and must be refused, and the
            // sign-ins below use the lowercase form, so names are matched without regard to case.
            Assert.False(users.CreateUser("alice", "secret2"));
            Assert.True(users.Connect("alice", "secret1"));
            Assert.False(users.Connect("alice", "wrong"));
            // An unknown user throws, while a wrong password only returns false.
            Assert.Throws<LordarioUserNotFoundException>(() => users.Connect("nobody", "secret1"));

            Assert.True(users.ChangePassword("alice", "secret1", "secret3"));
            Assert.False(users.Connect("alice", "secret1"));
            Assert.True(users.Connect("alice", "secret3"));

            Assert.True(users.CreateUser("bob", "secret4"));
            Assert.Equal(UserRole.User, users.GetUserRole("bob"));
            users.SetUserRole("bob", UserRole.Master);
            Assert.Equal(UserRole.Master, users.GetUserRole("bob"));
            // Only the user created as LordarioAdministrator is listed, and under the lowercase
            // name, so the Master role does not count as an admin.
            Assert.Equal(new[] { "alice" }, users.GetAdmins());

            users.SetUserAccess("bob", AccessLevel.ReadWrite, session.Keyspace);
            Assert.Equal(AccessLevel.ReadWrite, users.GetUserAccess("bob", session.Keyspace));
            // The grant on the session's keyspace is the only access entry for that keyspace.
            Assert.Equal("bob", users.GetUsersAccessForDbName(session.Keyspace).Single().Username);
            Assert.Equal(new[] { "alice", "bob" }, users.GetUsers().Select(u => u.Username).OrderBy(u => u));

            Assert.True(users.DeleteUser("bob"));
            Assert.False(users.IsUserExist("bob"));
            // Deleting the user also removes the access entry it held.
            Assert.Empty(users.GetUsersAccessForDbName(session.Keyspace));
        }
    }
}
