namespace ExcelTabular2Mappeable.Properties {
    using System;

    /// <summary>
    ///   Strongly-typed resource class for the strings in Resources.resx.
    /// </summary>
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ExcelTabular2Mappeable.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string FILEINUSEEXCEPTION {
            get {
                return ResourceManager.GetString("FILEINUSEEXCEPTION", resourceCulture);
            }
        }

        public static string FIlePATHORSOURCEELEMENTSDOESNTEXIST {
            get {
                return ResourceManager.GetString("FIlePATHORSOURCEELEMENTSDOESNTEXIST", resourceCulture);
            }
        }

        public static string ROWSANDCOLUMNSEXCEPTIOn {
            get {
                return ResourceManager.GetString("ROWSANDCOLUMNSEXCEPTIOn", resourceCulture);
            }
        }
    }
}
