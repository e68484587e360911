/*
 * Checks, on one session, setting the active user, reloading the ontology, the Windows
 * authentication answer and the endpoint list.
 */
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class SessionTests
    {
        private readonly ServiceFixture service;

        public SessionTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void ActiveUserReloadAndEndpoints()
        {
            var session = service.OpenSession("sessions");
            session.Engine.CreateUser("Ana", "ana", "x", Cake.Engine.Permission.edit);

            // The username query is matched against the login "ana", and the active user becomes
            // the user named "Ana".
            Assert.True((bool)service.GetJson("/setActiveUser?sessionId=" + session.SessionId + "&username=ana"));
            Assert.Equal("Ana", session.Engine.ActiveUser.Name);
            // An unknown login answers 500.
            Assert.Equal(500, (int)service.Get("/setActiveUser?sessionId=" + session.SessionId + "&username=nobody").status);

            Assert.True((bool)service.PostJson("/reloadOntology", new { body = new { sessionId = session.SessionId } }));
            // An unknown session id answers 400, unlike the 500 for an unknown user above.
            Assert.Equal(400, (int)service.Post("/reloadOntology", new { body = new { sessionId = "unknown" } }).status);

            // The shipped settings' dbType names a connection type; no Windows user signed in.
            Assert.False((bool)service.GetJson("/windowsAuthentication"));

            // The list is checked as raw JSON text, where routes appear as quoted strings without
            // a leading slash.
            var endpoints = service.GetJson("/endpoints").ToString();
            Assert.Contains("\"term/getTerms\"", endpoints);
            Assert.Contains("\"connect\"", endpoints);
        }
    }
}
