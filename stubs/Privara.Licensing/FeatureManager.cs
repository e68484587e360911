// Stand-in for the licensing client (assembly Privara.Licensing) and its licence server. It
// never grants a licence: every check answers the refusal, so the service keeps its check.
using System;
using System.Reflection;

namespace Privara.Licensing
{
    public class LicenseLevel
    {
        public LicenseLevel(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public class FeatureManager
    {
        private static string licenseSource;

        public static FeatureManager Global { get; } = new FeatureManager();

        public static void SetLicenseSource(string hostAndPort)
        {
            licenseSource = hostAndPort;
        }

        public static FeatureManager CreateNew()
        {
            return new FeatureManager();
        }

        public bool HeartbeatDisabled { get; private set; }

        public void SetHeartbeatDisabled()
        {
            HeartbeatDisabled = true;
        }

        public string GetVersionString(Assembly assembly)
        {
            Version version = assembly.GetName().Version;
            return version.Major + "." + version.Minor;
        }

        /// <summary>Asks the licence server for the level: the answer is always a refusal.</summary>
        public bool IsLicensed(string licenseKey, out string message)
        {
            message = string.Format(UI.LicenseMessages.Refused, licenseKey, licenseSource ?? UI.LicenseMessages.NoSource);
            return false;
        }
    }
}

namespace Privara.Licensing.PrivaraLicenses
{
    public class PrivaraLicenses
    {
        public static class Licenses
        {
            public static LicenseLevel KmThesaurusWebLicense { get; } = new LicenseLevel("KmThesaurusWeb");
        }
    }
}

namespace Privara.Licensing.UI
{
    public static class LicenseMessages
    {
        public const string Refused = "No licence for {0} was granted by the licence server {1}";

        public const string NoSource = "(none set)";
    }
}
