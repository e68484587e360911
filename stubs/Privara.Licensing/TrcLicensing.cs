// Stand-in for the older licensing client (namespace Trc.Licensing) that the test base of 006
// names: the same API as Privara.Licensing under its former name, handing on to the same
// refusing licence stand-in.
namespace Trc.Licensing
{
    public class FeatureManager
    {
        public static void SetLicenseSource(string hostAndPort)
        {
            Privara.Licensing.FeatureManager.SetLicenseSource(hostAndPort);
        }
    }
}
