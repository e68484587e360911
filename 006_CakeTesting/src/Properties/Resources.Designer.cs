namespace Cake.Testing.Properties {
    using System;

    /// <summary>
    ///   Strongly-typed resource class for the strings in Resources.resx.
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Cake.Testing.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   host:port of the licence server the tests ask.
        /// </summary>
        internal static string LICENSE_SOURCE {
            get {
                return ResourceManager.GetString("LICENSE_SOURCE");
            }
        }
    }
}
