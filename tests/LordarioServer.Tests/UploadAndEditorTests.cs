/*
 * Checks the client-side uploader and autocomplete against a fresh database per test, named "up"
 * plus eight hex characters. OntologyUploader stores sentences from a list, from a temporary
 * .encnl file, or from a bulk file loaded on a long-running task thread, and the stored statements
 * are compared sorted. The last test saves sentences and points the CNLClientUtils singleton at
 * this client before asking for completions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lordario;
using Lordario.Client;
using Lordario.OntologyUploader;
using Xunit;

namespace LordarioServer.Tests
{
    [Collection("server")]
    public class UploadAndEditorTests
    {
        readonly ServerFixture server;
        readonly ILordarioClient client;
        readonly string db = "up" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public UploadAndEditorTests(ServerFixture server)
        {
            this.server = server;
            client = server.Client();
            client.CreateDatabase(db, "http://zoo.example/animals#");
        }

        [Fact]
        public void UploadedCnlIsStored()
        {
            var result = OntologyUploader.UploadCNL(client, db, new List<string> { "Every cat is a mammal.", "Tom is a cat." }, null);

            Assert.True(result.success);
            // The version the upload reports equals the database's current knowledge version.
            Assert.Equal(client.GetKnowledgeVersion(db), result.knowledgeVersion);
            Assert.Equal(new[] { "Every cat is a mammal.", "Tom is a cat." }, client.GetStatements(db).Select(s => s.Statement).OrderBy(s => s));
        }

        [Fact]
        public void UploadedFileIsStored()
        {
            var file = Path.Combine(Path.GetTempPath(), db + ".encnl");
            // The file opens with a Namespace line, and only the two sentences after it are stored
            // as statements.
            File.WriteAllText(file, "Namespace: 'http://zoo.example/animals#'.\r\nEvery dog is a mammal.\r\nRex is a dog.\r\n");
            var log = new List<string>();
            try
            {
                // The logger keeps only LogEventArg messages, which the success message is
                // searched for afterwards.
                Assert.True(OntologyUploader.UploadFromFile(client, db, file, 10, (s, e) => { if (e is LoggerArguments.LogEventArg) log.Add(((LoggerArguments.LogEventArg)e).Message); }).success);
            }
            finally
            {
                // The temporary file is deleted even when the upload throws.
                File.Delete(file);
            }
            Assert.Equal(new[] { "Every dog is a mammal.", "Rex is a dog." }, client.GetStatements(db).Select(s => s.Statement).OrderBy(s => s));
            // The two sentences went up as one package.
            Assert.Contains(log, m => m.StartsWith("Successfully uploaded 1 packages with total 2 statements"));
        }

        [Fact]
        public void FileIsBulkUploadedFromAnotherThread()
        {
            Assert.True(OntologyUploader.UploadCNL(client, db, new List<string> { "Every dog is a mammal." }, null).success);
            var file = Path.Combine(Path.GetTempPath(), db + ".encnl");
            File.WriteAllText(file, "Rex is a dog.\r\n");
            UploadResult result;
            try
            {
                // a thread of its own, where the thread-static fields set up above are unset
                result = Task.Factory.StartNew(() => OntologyUploader.BulkUpload(client, db, file, 10, (s, e) => { }), TaskCreationOptions.LongRunning).Result;
            }
            finally
            {
                File.Delete(file);
            }
            Assert.True(result.success);
            // The bulk upload adds to the statement saved before it and does not replace it.
            Assert.Equal(new[] { "Every dog is a mammal.", "Rex is a dog." }, client.GetStatements(db).Select(s => s.Statement).OrderBy(s => s));
        }

        [Fact]
        public void HalfTypedSentenceIsCompletedFromTheDatabase()
        {
            ServerFixture.Wait(client, client.SaveChangesEN(db, new[] { "Every cat is a mammal.", "Every camel is a mammal.", "Tom is a cat." }, null, false));
            // CNLClientUtils is one shared instance, so it has to be given this client before
            // completions are asked for.
            CNLClientUtils.Instance.setLordarioClient(client);

            // "Every ca" is completed with the two concepts from the saved sentences that start
            // with "ca".
            Assert.Equal(new[] { "camel", "cat" }, CNLClientUtils.Instance.GetAutoComplete(db, "Every ca", 10).OrderBy(x => x));
            // After a subject and verb, only the articles are offered, in this order.
            Assert.Equal(new[] { "a", "an", "the" }, CNLClientUtils.Instance.GetAutoComplete(db, "Tom is ", 10));
        }
    }
}
