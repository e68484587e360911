/*
 * Wraps a caller-supplied predicate as a WCF X509 certificate validator. Validate throws
 * ArgumentNullException for a null certificate, runs the predicate under a lock, and throws
 * SecurityTokenException when the predicate returns false.
 */
using System.IdentityModel.Tokens;
using System.IdentityModel.Selectors;
using System;
using System.Security.Cryptography.X509Certificates;
using Core.Security.X509;

namespace Cake.ConnectionFactory.Proxy.Library.Service
{
    public class CustomCertificateValidator : X509CertificateValidator
    {
        private Func<X509Certificate2, bool> _validation;
        public CustomCertificateValidator(Func<X509Certificate2, bool> validation)
        {
            this._validation = validation;
        }

        public override void Validate(X509Certificate2 certificate)
        {
            bool result = false;
            _ = certificate ?? throw new ArgumentNullException();
            // Locking on the delegate instance serializes calls made through that delegate.
            lock (this._validation)
            {
                result = this._validation(certificate);
            }
            if (!result)
            {
                throw new SecurityTokenException("User Certificate provided is not valid");
            }
        }
    }
}
