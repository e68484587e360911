/*
 * Holds two constant setting keys, one naming a file path and one a metamodel JSON, in a class
 * whose constructor does nothing.
 */
using ExcelTabular2Mappeable.Properties;
using System.IO;


namespace ExcelTabular2Mappeable.Configuration
{
    public class ExcelTabular2MappeableConfigurationArtifactFactory
    {

        private const string KeyForPathInExcel2Mappeable = "Excel 2 Mappeable File Path";
        private const string KeyForMetamodelInExcel2Mappeable = "Excel 2 Mappeable Metamodel Json";



        public ExcelTabular2MappeableConfigurationArtifactFactory()
        {

        }
    }
}
