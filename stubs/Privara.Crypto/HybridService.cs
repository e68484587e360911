// Stand-in for the maker's Privara.Crypto library (HybridService, its hybrid RSA/AES text cipher).
// It holds no key and decodes nothing: DecryptText always throws, so whatever depends on a
// decrypted value (the proxy service's user name and password check) fails closed.
using System.Security.Cryptography;

namespace Privara.Crypto
{
    public class HybridService
    {
        private static readonly HybridService INSTANCE = new HybridService();

        public static HybridService GetInstance()
        {
            return INSTANCE;
        }

        public string DecryptText(string text, string token1, string token2, string token3)
        {
            throw new CryptographicException("Privara.Crypto stand-in: no key material, nothing is decrypted.");
        }
    }
}
