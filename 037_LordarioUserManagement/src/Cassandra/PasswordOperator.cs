/*
 * Generates random salts and hashes a password mixed with pieces of its salt using SHA-256,
 * returning both results as Base64 strings. One random-number generator is created per instance
 * and released by Dispose, so GenerateSalt must not be called after disposal.
 */
using System;
using System.Security.Cryptography;

namespace Lordario.UserManagement.Cassandra
{
    using Lordario.UserManagement.Passwords;
    using System.Text;
    public class PasswordOperator : IPasswordOperator
    {
        private readonly RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider();

        private const int SALT_LENGTH = 47;

        #region Public Methods

        public void Dispose()
        {
            rngCsp.Dispose();
        }

        public string EncodePassword(string password, string salt)
        {
            var length = password.Length / 2.0;
            var floor = (int)Math.Floor(length);
            var ceil = (int)Math.Ceiling(length);
            var step = (int)Math.Floor(2 * 4.7 / 0.80);
            // With step = 11 the hashed text is salt[0..10], the first half of the password,
            // salt[11..32], the rest of the password, then salt[22..43], so the salt must be at
            // least 44 characters long, and a 47-byte salt encodes to 64. A 7-character password
            // gets floor 3 and ceil 4 and is split into 3 and 4 characters.
            var newPassword = $"{salt.Substring(0, step)}{password.Substring(0, floor)}{salt.Substring(step, 2 * step)}{password.Substring(floor, ceil)}{salt.Substring(2 * step, 2 * step)}";
            SHA256CryptoServiceProvider shaM = new SHA256CryptoServiceProvider();
            byte[] data = Encoding.UTF8.GetBytes(newPassword);
            return Convert.ToBase64String(shaM.ComputeHash(data));
        }

        public string GenerateSalt()
        {
            var buff = new byte[SALT_LENGTH];
            rngCsp.GetBytes(buff);
            return Convert.ToBase64String(buff);
        }

        #endregion Public Methods
    }
}
