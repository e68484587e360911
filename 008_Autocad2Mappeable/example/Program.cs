// Example: the AutoCAD connector (008) in the host's part, the SRL mapping framework's: it
// configures the connection for the model path given as argument (by default the drawing of the
// data folder shipped beside the program, ModelSrlInterop/AutoCad/acad-1/plant.json) and prints
// the content the connector builds. The connector asks the model server only while a process
// named ModelSrlInterop runs.
using System;
using System.Collections.Generic;
using Autocad2Mappeable;
using Autocad2Mappeable.Configurations;
using Cake.Engine;
using SRL.Mappings.Core;
using SRL.Mappings.SESContent;

static class Program
{
    static int Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : "/drawings/plant.dwg";
        var connector = new Autocad2MappeableConnector { Engine = new CAKEEngine() };
        Console.WriteLine("{0} connector {1}, icon {2}", connector.GetName(), connector.GetVersion(), connector.GetIcon().Path);
        if (!connector.ConfigureConnection(Autocad2MappeableConfigurationArtifactFactory.CreateConfigurationArtifact(path), null, false, false, out Error error, out bool isCancel))
        {
            Console.WriteLine("Not configured for {0}: {1}", path, error?.Message);
            return 1;
        }
        Console.WriteLine("Project {0}", connector.ConfiguredProject.Name);
        foreach (Module module in connector.ConfiguredProject.Modules)
            Print(module, 1);
        return 0;
    }

    static void Print(MappeableElement element, int depth)
    {
        var properties = new List<string>();
        foreach (var property in element.DataModel_Get_SRLArtifact.Properties)
            properties.Add(property.Key + "=" + property.Value);
        Console.WriteLine("{0}{1} {2} ({3}) {4}", new string(' ', 2 * depth), element.GetType().Name, element.ME_Name, element.CodeInSource, string.Join(", ", properties));
        foreach (MappeableElement owned in element.OwnedMEs(false).Values)
            Print(owned, depth + 1);
    }
}
