using System.Diagnostics;
using System.IO;
using System.Linq;
using Autocad2Mappeable;
using Autocad2Mappeable.Configurations;
using Cake.Engine;
using SRL.Mappings.Core;
using SRL.Mappings.Engineering.PhysicalLevel;
using SRL.Mappings.SESContent;
using SRL.Mappings.SESContent.Interface;
using Xunit;

namespace CakeLibs.Tests
{
    public class AutocadConnectorTests
    {
        /// <summary>
        /// The interop server serves one AutoCAD instance with a drawing of two components; a
        /// process named ModelSrlInterop stands for the running server, as the connector checks.
        /// </summary>
        [Fact]
        public void ConfiguresAConnectionAndListsTheModelComponents()
        {
            // A random folder name per test keeps parallel or repeated runs from reading each
            // other's drawings.
            string folder = Path.Combine(Path.GetTempPath(), "ModelSrlInterop-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "AutoCad", "acad-1"));
            // The drawing's Path is what the connector matches against the path it is asked for;
            // Components become the model's elements, keyed by Code.
            File.WriteAllText(Path.Combine(folder, "AutoCad", "acad-1", "plant.json"),
                "{ \"Path\": \"/drawings/plant.dwg\", \"Components\": [ { \"Code\": \"P-101\", \"Name\": \"Pump\", \"Properties\": { \"Layer\": \"Pumps\" } }, { \"Code\": \"V-201\", \"Name\": \"Valve\", \"Properties\": { \"Layer\": \"Valves\" } } ] }");
            Process server = StartInteropServer(folder);
            try
            {
                // A fresh engine per connector keeps the elements built by one configuration out
                // of the next.
                var connector = new Autocad2MappeableConnector { Engine = new CAKEEngine() };
                bool configured = connector.ConfigureConnection(Autocad2MappeableConfigurationArtifactFactory.CreateConfigurationArtifact("/drawings/plant.dwg"), null, false, false, out Error error, out bool isCancel);

                // The error message is passed as the failure text, so a refused configuration
                // shows why.
                Assert.True(configured, error?.Message);
                Module module = connector.ConfiguredProject.Modules.Single();
                // The module takes the file name of the drawing path, so "/drawings/plant.dwg"
                // gives "plant.dwg".
                Assert.Equal("plant.dwg", module.Name);
                // The module owns exactly one element, the drawing itself, which must cast to
                // PhysicalModel.
                PhysicalModel drawing = (PhysicalModel)module.OwnedMEs(false).Values.Single();
                // Names come back in the order the components appear in the JSON.
                Assert.Equal(new[] { "Pump", "Valve" }, drawing.OwnedMEs(false).Values.Select(c => c.ME_Name));
                // Components are looked up by their Code, and each entry in Properties becomes a
                // readable string property.
                Assert.Equal("Valves", drawing.OwnedMEs(false)["V-201"].GetStringValueFromProperty("Layer"));

                // A path that no instance holds builds no module.
                connector = new Autocad2MappeableConnector { Engine = new CAKEEngine() };
                // No JSON file carries "/drawings/none.dwg", so configuration must return false
                // and set an error.
                Assert.False(connector.ConfigureConnection(Autocad2MappeableConfigurationArtifactFactory.CreateConfigurationArtifact("/drawings/none.dwg"), null, false, false, out error, out isCancel));
                Assert.NotNull(error);
            }
            finally
            {
                // Killing first stops the process before its executable is deleted with the
                // folder.
                server.Kill();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The first instance's drawing holds a property value that is no text, so its content cannot
        /// be read; a second instance with another drawing follows, and the first error stays.
        /// </summary>
        [Fact]
        public void AFailedContentFetchIsReportedWhenAnotherInstanceFollows()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ModelSrlInterop-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "AutoCad", "acad-1"));
            Directory.CreateDirectory(Path.Combine(folder, "AutoCad", "acad-2"));
            // "Size" holds an object rather than a string, which makes the content fetch of the
            // first instance fail.
            File.WriteAllText(Path.Combine(folder, "AutoCad", "acad-1", "plant.json"), "{ \"Path\": \"/drawings/plant.dwg\", \"Components\": [ { \"Code\": \"P-101\", \"Name\": \"Pump\", \"Properties\": { \"Size\": { \"Width\": 2 } } } ] }");
            // The second instance holds another drawing and no components, so the search goes on
            // past the failed instance.
            File.WriteAllText(Path.Combine(folder, "AutoCad", "acad-2", "yard.json"), "{ \"Path\": \"/drawings/yard.dwg\", \"Components\": [] }");
            Process server = StartInteropServer(folder);
            try
            {
                var connector = new Autocad2MappeableConnector { Engine = new CAKEEngine() };
                Assert.False(connector.ConfigureConnection(Autocad2MappeableConfigurationArtifactFactory.CreateConfigurationArtifact("/drawings/plant.dwg"), null, false, false, out Error error, out bool isCancel));
                // If the later "no instance holds this path" message replaced the fetch error,
                // this assertion would fail.
                Assert.NotEqual("No instance of the Model Interop Server holds a model of this path.", error?.Message);
            }
            finally
            {
                server.Kill();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Starts a process named ModelSrlInterop, as the connector checks, and points the wrapper at the folder.</summary>
        static Process StartInteropServer(string folder)
        {
            // Copying the sleep binary under the server's name gives a process the connector's
            // name check finds; this needs /bin/sleep and chmod on the test machine.
            File.Copy("/bin/sleep", Path.Combine(folder, "ModelSrlInterop"));
            Process.Start("chmod", "+x " + Path.Combine(folder, "ModelSrlInterop")).WaitForExit();
            // The argument 60 keeps the process alive for 60 seconds, longer than a test needs;
            // finally kills it earlier.
            Process server = Process.Start(Path.Combine(folder, "ModelSrlInterop"), "60");
            // Set after the process starts, since the connector reads the folder only when
            // configuring.
            ModelServerWrapper.DataFolder = folder;
            return server;
        }
    }
}
