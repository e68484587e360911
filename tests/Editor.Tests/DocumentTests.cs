/*
 * Tests the editor's document jobs without the windows: the trial limit and licence key check, the
 * taxonomy tree built from parsed sentences, the server view's module, the export to RDF/XML, the
 * socket messages of the ontology editor plugin, and the saved options. Each test builds what it
 * needs from a shared English toolset and plain text. The socket tests open a loopback listener on
 * a port the system picks and connect both ends inside the test. The options test points the user
 * data and config folders at its own folder and restores the variables and deletes the folder in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using FluentEditor2015;
using FluentEditor2015.UserSupport;
using Lordario.CNL;
using Lordario.OWL;
using Lordario.OwlIntegration;
using Xunit;

namespace Editor.Tests
{
    /// <summary>What the window's document jobs call below WPF.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// Every parse and sentence split here goes through the English grammar.
        /// </summary>
        readonly CNLTools tools = new CNLTools("EN");

        [Fact]
        public void UnregisteredEditorKeepsOnlyTheTrialSentences()
        {
            // Five more sentences than the trial allows, each with its own number so they differ.
            var text = string.Concat(Enumerable.Range(1, LicenseManager.MAX_LINE_NUMBER + 5).Select(i => "Every cat" + i + " is a mammal.\r\n"));
            var sentences = tools.splitSentences(text).ToList();

            // The test relies on the machine having no registered licence.
            Assert.False(LicenseManager.Manager.IsRegistered);
            Assert.False(LicenseManager.IsWithinTrialLimit(sentences));
            // The unregistered text keeps the first MAX_LINE_NUMBER sentences, starting at "Every
            // cat1".
            var opened = tools.splitSentences(LicenseManager.GetUnregisteredText(sentences)).ToList();
            Assert.Equal(LicenseManager.MAX_LINE_NUMBER, opened.Count);
            Assert.Equal("Every cat1 is a mammal.", opened.First().text);
            Assert.True(LicenseManager.IsWithinTrialLimit(opened));
        }

        [Fact]
        public void ProductKeyIsRefused()
        {
            LicenseKeyMakerLibrary.UserData data;
            // A made-up key is refused and gives back no user data.
            Assert.False(LicenseManager.UpdateLicence("AAAA-BBBB-CCCC-DDDD", out data));
            Assert.Null(data);
            Assert.False(LicenseManager.Manager.IsRegistered);
        }

        [Fact]
        public void TaxonomyShowsConceptsAndInstancesUnderThing()
        {
            // The taxonomy is built with no window or server parts attached.
            var tax = new StructuralTaxonomy(null, null, "", null, null, null);
            tax.Add(tools.GetEN2DLAst("Every cat is a mammal.\r\nEvery dog is a mammal.\r\nTom is a cat.", true));
            // Attaching builds the tree from the added sentences under a single root.
            tax.Attach(false);

            var thing = tax.Children.Single();
            // The root has one child: both cats and dogs are mammals.
            var mammal = thing.Children.Single();
            Assert.Equal("mammal", mammal.Name);
            Assert.Equal(new[] { "cat", "dog" }, mammal.Children.Select(c => c.Name).OrderBy(n => n));
            // Tom is an instance, listed under his concept cat.
            Assert.Equal("Tom", mammal.Children.Single(c => c.Name == "cat").Children.Single().Name);
            // Each name has one node in the flat list, so the two counts add to 2.
            Assert.Equal(2, tax.flatListOfNodes["mammal"].Count + tax.flatListOfNodes["Tom"].Count);
        }

        /// <summary>The server view adds a name to the module once per kind it stands for.</summary>
        [Fact]
        public void NameAddedToTheModuleUnderASecondKindIsTaken()
        {
            var browser = new TaxonomyBrowser(tools, null, null);
            browser.SetInModule("has-part", Lordario.ARS.EntityKind.Role);
            // Adding a name already present under another kind must not throw.
            Assert.Null(Record.Exception(() => browser.SetInModule("has-part", Lordario.ARS.EntityKind.DataRole)));
        }

        [Fact]
        public void DocumentIsExportedAsRdfXml()
        {
            var dl = tools.GetEN2DLAst("Every cat is a mammal.\r\nEvery cat likes a mouse.\r\nTom is a cat.\r\nTom likes Jerry.\r\nTom is the same as Thomas.", true);
            // The namespace passed here is the base every exported name is formed from.
            var rdf = XDocument.Parse(OWLConverter.GetOWLXML(dl, null, false, "", new Dictionary<string, string>(), "http://zoo.example/animals#", new Dictionary<string, Tuple<string, string>>()));

            const string zoo = "http://zoo.example/animals#";
            XNamespace r = "http://www.w3.org/1999/02/22-rdf-syntax-ns#", rdfs = "http://www.w3.org/2000/01/rdf-schema#", owl = "http://www.w3.org/2002/07/owl#", zooNs = zoo;
            Func<XElement, string> about = e => (string)e.Attribute(r + "about"), resource = e => (string)e.Attribute(r + "resource");
            // Cat's subClassOf elements: the first names mammal, the second holds the restriction
            // for "likes a mouse".
            var cat = rdf.Root.Elements(owl + "Class").Where(e => about(e) == zoo + "cat").Select(e => e.Element(rdfs + "subClassOf")).ToList();
            // All child elements of Tom's individual: type, property values and sameAs.
            var tom = rdf.Root.Elements(owl + "NamedIndividual").Where(e => about(e) == zoo + "Tom").SelectMany(e => e.Elements()).ToList();

            Assert.Equal(r + "RDF", rdf.Root.Name);
            Assert.Equal(zoo + "mammal", resource(cat[0]));
            var likesMouse = cat[1].Element(owl + "Restriction");
            Assert.Equal(zoo + "likes", resource(likesMouse.Element(owl + "onProperty")));
            Assert.Equal(zoo + "mouse", resource(likesMouse.Element(owl + "someValuesFrom")));
            Assert.Equal(zoo + "cat", resource(tom.Single(e => e.Name == r + "type")));
            Assert.Equal(zoo + "Jerry", resource(tom.Single(e => e.Name == zooNs + "likes")));
            Assert.Equal(zoo + "Thomas", resource(tom.Single(e => e.Name == owl + "sameAs")));
        }

        [Fact]
        public void ProtegeBridgeMessageIsReadBack()
        {
            // Port 0 lets the system choose a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var pluginSide = new TcpClient())
                {
                    pluginSide.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (var editorSide = listener.AcceptTcpClient())
                    {
                        var plugin = new Class_Protege_FE(pluginSide);
                        var editor = new Class_Protege_FE(editorSide);
                        // The command carries the name, content, opening option and window id,
                        // which the other side reads back under named keys.
                        plugin.sendData(pluginSide.GetStream(), plugin.composeCommand("ProtegeCommand", "SendFile", "Every cat is a mammal.", "NewWindow", "w1"));

                        // The editor side reads from its own end of the same connection.
                        var message = editor.decomposeCommand(editor.receiveData(editorSide.GetStream()));

                        Assert.Equal("SendFile", message["Name"]);
                        Assert.Equal("w1", message["WindowID"]);
                        Assert.Equal("NewWindow", message["FileOpeningOption"]);
                        Assert.Equal("Every cat is a mammal.", message["Content"]);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ProtegeConnectionIsDisposedOnceClosed()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var client = new TcpClient();
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (var server = listener.AcceptTcpClient())
                {
                    // Closing the client should end the connection for the other side.
                    ClientDisposer.disposeClient(client);

                    // A read returning 0 bytes means the other side closed the connection.
                    Assert.Equal(0, server.GetStream().Read(new byte[1], 0, 1));
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>The settings file goes to a folder of the test's own: Mono's user folders follow XDG_DATA_HOME and XDG_CONFIG_HOME.</summary>
        [Fact]
        public void OptionsAreSavedAndReadBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "opt" + Guid.NewGuid().ToString("N"));
            // The old values are kept so finally can put them back.
            string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME"), config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            try
            {
                var settings = new FluentEditor2015.Properties.Settings();
                settings.ProtegePortNum = 8085;
                settings.ProtegeNamingConv = "CamelCase";
                settings.Save();
                // Reload reads the values back from the saved file.
                settings.Reload();

                // Exactly one settings file is written, and only inside the test's folder.
                Assert.Single(Directory.GetFiles(folder, "user.config", SearchOption.AllDirectories));
                Assert.Equal(8085, settings.ProtegePortNum);
                // The saved text "CamelCase" maps to the FreeEnglish convention kind.
                Assert.Equal(Lordario.ARS.NameingConventionKind.FreeEnglish, ProtegeOptionManager.NamingConvention(settings.ProtegeNamingConv));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
