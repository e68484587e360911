namespace knowledgeMANAGER.Services.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("knowledgeMANAGER.Services.Properties.Resource", typeof(Resource).Assembly);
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

        public static string ErrorBadParameters {
            get {
                return ResourceManager.GetString("ErrorBadParameters", resourceCulture);
            }
        }

        public static string ErrorOcurred {
            get {
                return ResourceManager.GetString("ErrorOcurred", resourceCulture);
            }
        }

        public static string ErrorUserSessionOpened {
            get {
                return ResourceManager.GetString("ErrorUserSessionOpened", resourceCulture);
            }
        }

        public static string ErrorValidateUser {
            get {
                return ResourceManager.GetString("ErrorValidateUser", resourceCulture);
            }
        }
    }
}
