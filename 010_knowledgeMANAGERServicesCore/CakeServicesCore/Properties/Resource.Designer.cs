namespace Cake.Services.Core.Properties {
    using System;

    /// <summary>
    ///   Strongly-typed resource class for the strings in Resource.resx.
    /// </summary>
    public class Resource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Cake.Services.Core.Properties.Resource", typeof(Resource).Assembly);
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

        public static string ClusterNotAdded {
            get {
                return ResourceManager.GetString("ClusterNotAdded", resourceCulture);
            }
        }

        public static string ClusterNotDeleted {
            get {
                return ResourceManager.GetString("ClusterNotDeleted", resourceCulture);
            }
        }

        public static string ClusterNotFound {
            get {
                return ResourceManager.GetString("ClusterNotFound", resourceCulture);
            }
        }

        public static string ClusterNotUpdated {
            get {
                return ResourceManager.GetString("ClusterNotUpdated", resourceCulture);
            }
        }

        public static string ErrorBadParameters {
            get {
                return ResourceManager.GetString("ErrorBadParameters", resourceCulture);
            }
        }

        public static string ErrorEmptyName {
            get {
                return ResourceManager.GetString("ErrorEmptyName", resourceCulture);
            }
        }

        public static string ErrorNoPivotTerm {
            get {
                return ResourceManager.GetString("ErrorNoPivotTerm", resourceCulture);
            }
        }

        public static string ErrorOcurred {
            get {
                return ResourceManager.GetString("ErrorOcurred", resourceCulture);
            }
        }

        public static string ErrorSessionNotFound {
            get {
                return ResourceManager.GetString("ErrorSessionNotFound", resourceCulture);
            }
        }

        public static string ErrorTermExists {
            get {
                return ResourceManager.GetString("ErrorTermExists", resourceCulture);
            }
        }

        public static string TermNotAdded {
            get {
                return ResourceManager.GetString("TermNotAdded", resourceCulture);
            }
        }

        public static string TermNotFound {
            get {
                return ResourceManager.GetString("TermNotFound", resourceCulture);
            }
        }

        public static string TermNotUpdated {
            get {
                return ResourceManager.GetString("TermNotUpdated", resourceCulture);
            }
        }
    }
}
