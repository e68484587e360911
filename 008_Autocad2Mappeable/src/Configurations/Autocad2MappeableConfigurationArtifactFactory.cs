using SRL.Mappings.Core;
using SRL.Mappings.Core.Enums;
using SRL.ResourceShape;

namespace Autocad2Mappeable.Configurations
{
    /// <summary>
    /// The connection configuration of the connector: an artifact holding the path of the AutoCAD
    /// model, which is the model's name in the Model Interop Server.
    /// </summary>
    public static class Autocad2MappeableConfigurationArtifactFactory
    {
        public const string DirectoryPathPropertyName = "DirectoryPath";

        public static Artifact CreateConfigurationArtifact(string directoryPath)
        {
            Artifact configuration = new Artifact() { Name = "Autocad2MappeableConfiguration" };
            configuration.AddProperty(new Property(DirectoryPathPropertyName, directoryPath));
            return configuration;
        }

        public static bool ReadConfigurationParameters(Artifact configuration, out string directoryPath, out Error error)
        {
            error = null;
            directoryPath = configuration?.GetPropertyByKey(DirectoryPathPropertyName)?.Value;
            if (string.IsNullOrWhiteSpace(directoryPath))
            {
                error = new Error(Autocad2Mappeable.Properties.Resources.Error_DirectoryPathEmpty, DataModel.MappeableMetamodel);
            }
            return error == null;
        }
    }
}
