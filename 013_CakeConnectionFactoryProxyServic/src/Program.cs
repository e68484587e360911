/*
 * Hosts a TCP service endpoint for the CakeProxy service type, either under the Windows service
 * controller or as a console program. Main chooses the mode. In service mode the controller calls
 * OnStart, which calls Run, and the host stays open until OnStop closes it. In console mode Main
 * calls Run directly, which blocks until Enter is pressed and then closes the host in its finally
 * block. Run builds the binding and the client authentication from the deployment settings.
 * Depending on those settings, clients are checked either by certificate or by user name and
 * password decrypted with the KeyDataValues26 tokens.
 */
using System;
using Cake.ConnectionFactory.Proxy.Library;
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using Cake.ConnectionFactory.Proxy.Library.Service;
using Core.Extensions;
using Core.Security.X509;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Net.Security;
using System.IdentityModel.Selectors;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using Privara.Crypto;

namespace Cake.ConnectionFactory.Proxy.Service
{
    /// <summary>
    /// Supplies the key parts passed to the decryption calls in the user name and password
    /// validator; only token1 to token3 are read in this code.
    /// </summary>
    internal static class KeyDataValues26
    {
        public static string token1
        {
            get
            {
                return "<KEY_PART_1_PLACEHOLDER>";
            }
        }

        public static string token2
        {
            get
            {
                return "<KEY_PART_2_PLACEHOLDER>";
            }
        }

        public static string token3
        {
            get
            {
                return "<KEY_PART_3_PLACEHOLDER>";
            }
        }

        public static string token4
        {
            get
            {
                return "<KEY_PART_4_PLACEHOLDER>";
            }
        }
    }


    public class Program : ServiceBase
    {
        /// <summary>
        /// Encrypted form of the expected user name, decrypted on each validation with the same
        /// tokens as the submitted value.
        /// </summary>
        private static readonly string UserEnc = "Lb6PhREJDoq/ZZBM#1HKDEEB+S8YjA15wta2r+4g8ZSKMCTihvk5EEzjTJMMGJmnzQ13yVAVMYPbN+2D1ArVWPNqZ3Nj+i3tJWpiH9KtNbQn+2H6orBKycSqRRgXDp8WRHCv+lNOVpgzwdp5BgBatpjmLjavs1Avs80moxjni7ekj4D+x9x7CxFmLZC7AR7Gm1dc9ToVJMX9DEPsz3Qo8QAdAdxzuRFn8krSRuyxvV0BB3ydqwPs9McdJHZMsD2TM/cR+ha0qaKeQtmB0/i8+BAap8/t4KllqrYS/IxN+4ADmiJwHGYSZTiQvH6fyc7MBhVA5FRU8mmPUr6wIKHGFe3vUiROqhrKuG0X0ucSMXCHg0p6VpxeTRlXJrFUdDHPsu5UCaLPuNAaRVNHJ7OvUmQ5rc/sa881bB98m1z0W+BQrD7ChNB9OyBC4yOpPTYgk15+CHWnjLAjhebRAeRI05lXI8QvC3+cJ+KoEsGkYmVC0ay9tWk8iZrRO8dBwX/teJ/f68Rqj6H7NC1Wr#R+wf58Caa5++DjzxaRki0ITxdDqyXlz/SKID3iwfAndu1yqJ";

        /// <summary>
        /// Encrypted form of the expected password, decrypted the same way as UserEnc.
        /// </summary>
        private static readonly string UserPa_ssEnc = "2MOJ61erDk7IxfBfxcJA0+X+9kEGpimhfgU5vmiZ5#BWJjXmlqdNR78jiuUZ/YqOcVf+2suXTGQcQ7YPq/Ozh3PWxtFLqoIBcgUvB+aF55Rb6gb0ExsyZ3ky6pEgJeZrp3vK+QVIn7zITexbB5aFf/yCAxn0E7YF55+priiSEZNoDEURkQC/8G64stMv0hfEQQtcqYvfL6D5FTfA9z9atOJ1Rmbg0kIUPJ0fbz0m7YqtvhILVTUn2qZExMT4fGNvy/3635C7q+kIpwD2B3heN0cRkVNp9JtWowQP3cnNw0VJapmS1fm3xBTDApcldAS+uCm7t4AYuuW3/9vvUFPg549wxfPCOm+SVcK5ITJqhSNk0uTu4yANPZuCi0LKjjL0qyNDHptLkh7cto7Pm/14vCDHWaIUMS+GX/LYXU2Ch6A14NOK/b0bfYEccEhoCCOo1mXQZhrcrf/z9bAbqTV2unZLWS+36WUzgeszwOFalJfQZyV884dgLKg5PKNgy/RPxj+s5NVGS/eXMPI5NON0Mc+lcrGg2IS3bdjFLBFzPj#W8=";

        /// <summary>
        /// Fixed at construction and decides lifetime: true leaves the host open after Run returns,
        /// false closes it once Enter is read.
        /// </summary>
        private readonly bool _isService;

        /// <summary>
        /// Set by Run and reset to null wherever the host is closed or aborted.
        /// </summary>
        private ServiceHost _selfHost;

        private Program(bool isService)
        {
            _isService = isService;
        }

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
            // Run returns once the host is open, because the console wait is skipped in service
            // mode, so OnStart does not block the service controller.
            Run();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // In console mode the finally block in Run has already closed the host, so only
            // service mode needs closing here.
            if (_isService)
            {
                if (_selfHost != null)
                {
                    _selfHost.Close();
                    _selfHost = null;
                }
            }
        }

        private void Run()
        {
            // Runs outside the try, so a non-numeric port throws from Run without touching the
            // host.
            int port = int.Parse(ProxySettings.Instance.DeploymentSettings.Port);
            string ip = string.Empty;
            // The extension fills ip by reference, but the address below uses the machine name,
            // not ip.
            if (!port.IsPortFreeToListen(ref ip))
            {
                throw new ArgumentException(string.Format("Configured port {{{0}}} is already in use by another process.", port));
            }

            Uri baseAddress = new Uri(string.Format("net.tcp://{0}:{1}/CakeProxy", Environment.MachineName, port));
            try
            {
                _selfHost = new ServiceHost(typeof(CakeProxy), baseAddress);
                // Security elements go first and the TCP transport last, the order a WCF custom
                // binding stack needs.
                var bindingElementCollection = new BindingElementCollection();
                // Certificate authentication at the transport level is used only when both flags
                // are set; every other combination falls back to user name over transport.
                if (ProxySettings.Instance.DeploymentSettings.UseX509CertificateAuthentication &&
                    ProxySettings.Instance.DeploymentSettings.UseContinuousSecurity)
                {
                    bindingElementCollection.Add(SecurityBindingElement.CreateCertificateOverTransportBindingElement());
                }
                else
                {
                    bindingElementCollection.Add(SecurityBindingElement.CreateUserNameOverTransportBindingElement());
                }
                bindingElementCollection.Add(new WindowsStreamSecurityBindingElement() { ProtectionLevel = ProtectionLevel.EncryptAndSign });
                bindingElementCollection.Add(new BinaryMessageEncodingBindingElement() { CompressionFormat = CompressionFormat.GZip });
                bindingElementCollection.Add(new TcpTransportBindingElement() { MaxBufferSize = Int32.MaxValue, MaxReceivedMessageSize = Int32.MaxValue });
                // Every timeout is TimeSpan.MaxValue, so opening, closing, sending and receiving
                // never time out on their own.
                var binding = new CustomBinding(bindingElementCollection)
                {
                    CloseTimeout = TimeSpan.MaxValue,
                    OpenTimeout = TimeSpan.MaxValue,
                    ReceiveTimeout = TimeSpan.MaxValue,
                    SendTimeout = TimeSpan.MaxValue
                };
                // The empty relative address places the endpoint at the base address itself.
                _selfHost.AddServiceEndpoint(typeof(ICakeProxy), binding, string.Empty);

                ServiceCredentials credentials = new ServiceCredentials();
                // One validator serves both certificate paths: with trusted subject names on, the
                // subject must match a configured entry exactly, and in every case the certificate
                // must also pass ValidateCertificate.
                CustomCertificateValidator certificateValidator = new CustomCertificateValidator((certificate) =>
                {
                    bool result = true;

                    if (ProxySettings.Instance.DeploymentSettings.UseTrustedSubjectNames)
                    {
                        if (!ProxySettings.Instance.DeploymentSettings.TrustedSubjectNames.Contains(certificate.Subject))
                        {
                            result = false;
                        }
                    }
                    
                    return result && certificate.ValidateCertificate();
                });
                // With certificates on but continuous security off, the validator is only handed
                // to CakeProxy, while the binding and credentials below still use user names.
                if (ProxySettings.Instance.DeploymentSettings.UseX509CertificateAuthentication &&
                    !ProxySettings.Instance.DeploymentSettings.UseContinuousSecurity)
                {
                    CakeProxy.CustomCertificateValidator = certificateValidator;
                }
                if (ProxySettings.Instance.DeploymentSettings.UseX509CertificateAuthentication &&
                    ProxySettings.Instance.DeploymentSettings.UseContinuousSecurity)
                {
                    credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
                    credentials.ClientCertificate.Authentication.CustomCertificateValidator = certificateValidator;
                }
                else
                {
                    // Reached whenever certificate-over-transport is not configured, including the
                    // path where CakeProxy holds the certificate validator.
                    credentials.UserNameAuthentication.UserNamePasswordValidationMode = UserNamePasswordValidationMode.Custom;
                    credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new UserNamePasswordDelegateValidator(
                        (username, password) =>
                        {
                            bool result = false;

                            // A null or blank name or password is rejected before any decryption
                            // is tried.
                            if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(password))
                            {
                                // Clients send encrypted credentials: both the stored and the
                                // submitted values are decrypted with token1 to token3 and then
                                // compared as plain text.
                                string user = Privara.Crypto.HybridService.GetInstance().DecryptText(UserEnc, KeyDataValues26.token1, KeyDataValues26.token2, KeyDataValues26.token3);
                                string u = Privara.Crypto.HybridService.GetInstance().DecryptText(username, KeyDataValues26.token1, KeyDataValues26.token2, KeyDataValues26.token3);
                                string pa_ss = Privara.Crypto.HybridService.GetInstance().DecryptText(UserPa_ssEnc, KeyDataValues26.token1, KeyDataValues26.token2, KeyDataValues26.token3);
                                string p = Privara.Crypto.HybridService.GetInstance().DecryptText(password, KeyDataValues26.token1, KeyDataValues26.token2, KeyDataValues26.token3);
                                // string.Compare is case-sensitive, so the names and passwords
                                // must match exactly after decryption.
                                result = string.Compare(user, u) == 0 && string.Compare(pa_ss, p) == 0;
                            }

                            return result;
                        });
                }
                // Credentials must be added before Open, because the host reads its behaviors when
                // it opens.
                _selfHost.Description.Behaviors.Add(credentials);
                _selfHost.Open();
                if (!_isService)
                {
                    Console.WriteLine("The service is ready.");
                    Console.WriteLine("Press <Enter> to terminate the service.");
                    Console.WriteLine();
                    // Blocks the console-mode process here; pressing Enter falls through to the
                    // finally block, which closes the host.
                    Console.ReadLine();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("An exception occurred: {0}, {1}", exception.Message, exception.StackTrace);
                Console.WriteLine();
                Console.ReadLine();
                // Abort is used instead of Close because the host may be faulted or only half
                // opened.
                _selfHost.Abort();
                _selfHost = null;
                if (_isService)
                {
                    // Rethrowing makes the service start fail visibly in service mode, while
                    // console mode just returns after the message.
                    throw;
                }
            }
            finally
            {
                // Service mode must skip this, or the host would close as soon as OnStart returns.
                if (!_isService)
                {
                    if (_selfHost != null)
                    {
                        _selfHost.Close();
                        _selfHost = null;
                    }
                }
            }
        }

        private static void Main(string[] args)
        {
            // The check is case-insensitive, so for example "//SERVICE" also selects service mode;
            // any other argument, or none, runs as a console program.
            if (args != null && args.Length == 1 && args[0].ToLower() == "//service")
            {
                // Calls the static ServiceBase.Run, which hands control to the service controller
                // and later triggers OnStart.
                Run(new Program(true));
            }
            else
            {
                Program program = new Program(false);
                program.Run();
            }
        }
    }
}
