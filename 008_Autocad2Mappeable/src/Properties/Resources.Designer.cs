namespace Autocad2Mappeable.Properties {
    
    
    /// <summary>
    ///   The connector's messages, read from Resources.resx.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Autocad2Mappeable.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Error_CouldNotGetProjectInstance {
            get {
                return ResourceManager.GetString("Error_CouldNotGetProjectInstance", resourceCulture);
            }
        }

        internal static string Error_Deserializestring {
            get {
                return ResourceManager.GetString("Error_Deserializestring", resourceCulture);
            }
        }

        internal static string Error_DirectoryPathEmpty {
            get {
                return ResourceManager.GetString("Error_DirectoryPathEmpty", resourceCulture);
            }
        }

        internal static string Error_GetContent {
            get {
                return ResourceManager.GetString("Error_GetContent", resourceCulture);
            }
        }

        internal static string Error_ModelNotFound {
            get {
                return ResourceManager.GetString("Error_ModelNotFound", resourceCulture);
            }
        }

        internal static string Error_NoAvailableInstance {
            get {
                return ResourceManager.GetString("Error_NoAvailableInstance", resourceCulture);
            }
        }

        internal static string Error_NoProjectsInteropServer {
            get {
                return ResourceManager.GetString("Error_NoProjectsInteropServer", resourceCulture);
            }
        }

        internal static string Error_NoResponseFromApi {
            get {
                return ResourceManager.GetString("Error_NoResponseFromApi", resourceCulture);
            }
        }

        internal static string Error_UserControlConstructor {
            get {
                return ResourceManager.GetString("Error_UserControlConstructor", resourceCulture);
            }
        }

        internal static string Error_UserControlInstance {
            get {
                return ResourceManager.GetString("Error_UserControlInstance", resourceCulture);
            }
        }
    }
}
