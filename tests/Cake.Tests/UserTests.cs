/*
 * Adds a user, edits it, assigns it languages and deletes it through the user routes, checking
 * each effect on the engine too. Whether an edit works depends on whether it sends a new password.
 * Without one the stored password must be decrypted, which fails here; with one the edit succeeds.
 */
using System.Linq;
using Cake.Engine;
using Xunit;

namespace Cake.Tests
{
    [Collection("service")]
    public class UserTests
    {
        private readonly ServiceFixture service;

        public UserTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void AddEditAndDeleteUsers()
        {
            var session = service.OpenSession("users");
            string sid = session.SessionId;
            var spanish = session.Engine.AddLanguage("Spanish", "ES");

            // The password arrives encrypted for the service's key; it is stored as it comes.
            var users = service.PostJson("/setNewUser", new { body = new { sessionId = sid, usuario = "Ana", login = "ana", role = "edit", password = "b64-ciphertext" } });
            // setNewUser answers the whole user list, with each entry holding the user under
            // "user".
            var ana = users.Single(u => (string)u["user"]["name"] == "Ana")["user"];
            int anaId = (int)ana["internalCode"];
            // Reusing the login "ana" answers 500 even with a different name.
            Assert.Equal(500, (int)service.Post("/setNewUser", new { body = new { sessionId = sid, usuario = "Ann", login = "ana", role = "edit", password = "x" } }).status);

            // With no new password the stored one must be decrypted: the placeholder private key
            // cannot, so the route answers its error.
            var (status, text) = service.Post("/setUserAttributes", new { body = new { sessionId = sid, userId = anaId, username = "Ana Maria", login = "ana", role = "edit" } });
            Assert.Equal(500, (int)status);
            Assert.StartsWith("An error occurred", text);
            // The failed edit left the stored name unchanged.
            Assert.Equal("Ana", session.Engine.UserFromCode(anaId).Name);

            // Sending both password and password2 skips decrypting the stored one, so the name and
            // role change to translator.
            var edited = service.PostJson("/setUserAttributes", new { body = new { sessionId = sid, userId = anaId, username = "Ana Maria", login = "ana", role = "translator", password = "n", password2 = "n" } });
            Assert.Equal("Ana Maria", (string)edited.Single()["user"]["name"]);
            Assert.Equal(Permission.translator, session.Engine.UserFromCode(anaId).Permission);

            // Languages are sent as their codes, and the answer lists the user's languages.
            var languages = service.PostJson("/setUserLanguages", new { body = new { sessionId = sid, userId = anaId, languages = new[] { spanish.JC } } });
            Assert.Equal("Spanish", (string)languages.Single()["wordLanguage"]);
            // getUsers holds a single user here, whose languages now hold only Spanish.
            Assert.Equal("Spanish", (string)service.GetJson("/getUsers?sessionId=" + sid).Single()["languages"].Single()["wordLanguage"]);

            // deleteUser answers an empty list; the user stays in the engine with its state set to
            // Removed instead of disappearing.
            Assert.Empty(service.PostJson("/deleteUser", new { body = new { sessionId = sid, userId = anaId } }));
            Assert.Equal(Cake.Engine.Enums.CAKEElementState.Removed, session.Engine.UserFromCode(anaId).State);
        }
    }
}
