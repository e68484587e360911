using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;

namespace Core.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// True when no TCP listener holds the port; otherwise ip gets the address it is held on.
        /// </summary>
        public static bool IsPortFreeToListen(this int port, ref string ip)
        {
            foreach (IPEndPoint endPoint in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners())
            {
                if (endPoint.Port == port)
                {
                    ip = endPoint.Address.ToString();
                    return false;
                }
            }
            return true;
        }
    }
}

namespace Core.Security.X509
{
    public static class X509CertificateExtensions
    {
        /// <summary>
        /// True when the certificate is in its validity period and chains to a trusted root.
        /// </summary>
        public static bool ValidateCertificate(this X509Certificate2 certificate)
        {
            return certificate != null && certificate.Verify();
        }
    }
}
