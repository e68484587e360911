/*
 * Authorizes each WCF operation by optionally checking the caller's client certificate. When
 * UseX509CertificateAuthentication is set, CheckAccessCore takes the first X509CertificateClaimSet
 * from the operation's authorization context and hands its certificate to a shared static
 * validator. That validator's predicate first applies the TrustedSubjectNames check when
 * UseTrustedSubjectNames is on, then calls ValidateCertificate. A rejected certificate surfaces as
 * an exception rather than a false return.
 */
using Cake.ConnectionFactory.Proxy.Library.Configuration.Settings;
using Cake.ConnectionFactory.Proxy.Library.Log;
using System;
using System.IdentityModel.Claims;
using System.IdentityModel.Tokens;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Security;
using Core.Extensions;
using Core.Security.X509;
using static Cake.ConnectionFactory.Proxy.Library.Configuration.Settings.DeploymentSettings;

namespace Cake.ConnectionFactory.Proxy.Library.Service
{ 
    public class CustomServiceAuthorizationManager : ServiceAuthorizationManager
    {
        private static CustomCertificateValidator VALIDATOR = new CustomCertificateValidator(
               certificate =>
               {
                   bool result = true;
                   // The subject string is tested with TrustedSubjectNames.Contains; with
                   // UseTrustedSubjectNames off, every subject moves on to the chain check.
                   if (ProxySettings.Instance.DeploymentSettings.UseTrustedSubjectNames && !ProxySettings.Instance.DeploymentSettings.TrustedSubjectNames.Contains(certificate.Subject))
                       result = false;
                   // Because && short-circuits, ValidateCertificate runs only for subjects that
                   // passed the name check.
                   return result && certificate.ValidateCertificate();
               }
           );
        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            lock (CustomServiceAuthorizationManager.VALIDATOR)
            {
                if (ProxySettings.Instance.DeploymentSettings.UseX509CertificateAuthentication)
                {
                    CustomServiceAuthorizationManager.VALIDATOR.Validate(GetCallerCertificate(operationContext));
                }
            }
            // Access is granted whenever the validation above threw no exception, including when
            // certificate checking is switched off.
            return true;
        }

        private static X509Certificate2 GetCallerCertificate(OperationContext operationContext)
        {
            var claimSets = operationContext?.ServiceSecurityContext?.AuthorizationContext?.ClaimSets;
            if (claimSets == null)
                return null;
            foreach (ClaimSet claimSet in claimSets)
            {
                if (claimSet is X509CertificateClaimSet certificateClaimSet)
                    return certificateClaimSet.X509Certificate;
            }
            return null;
        }

    }
}
