using System;
using System.IO;
using Xunit;

namespace Basics.Tests
{
    public class CopyPluginToProtegeTests
    {
        [Fact]
        public void FolderWithoutRunBatIsRefused()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(""));
            CopyPluginToProtege.Program.Main(new[] { "NO", "true", dir });
            Assert.Contains("Cannot find the file 'run.bat'", output.ToString());
        }
    }
}
