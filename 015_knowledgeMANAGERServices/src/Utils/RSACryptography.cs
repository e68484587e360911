/*
 * Encrypts and decrypts text with RSA, using an XML key pair embedded in the class. The public key
 * is used for encryption and the full key for decryption. Encrypt and Decrypt handle one block
 * with PKCS#1 v1.5 padding over UTF-8 text. EncryptText and DecryptText split UTF-32 bytes into
 * OAEP-padded blocks and join their Base64 forms. Every method either wraps a failure in
 * RSACryptographyException or returns null, depending on throwsExceptions.
 */
using Core.Security;
using System;
using System.Security.Cryptography;
using System.Text;

namespace knowledgeMANAGER.Services.Utils
{
    /// <summary>
    /// Rsa cryptography class.
    /// Used to create and / or handle RSA private and public keys.
    /// </summary>
    internal sealed class RSACryptography
    {
        /// <summary>
        /// Returns the public key as XML. The encrypt methods load it.
        /// </summary>
        private static string puk()
        {
            return
                "<RSAKeyValue>" +
                "<Modulus>" +
                "sePuiFziX2+t0NJYdZIp7KOdWawosp4SUAw6WCgb1NLXERKAXXShJ7Myd4qRr4dSI0tvEkR307gBjVxPpS2isB8zjXcMmMUMnWcMVSgkj3cIfppcsKXli39hCscntQfTKSu1em4uMhTxPyPcObclzQVQgXPm5UV0auZ4wxIsiGs=" +
                "</Modulus>" +
                "<Exponent>AQAB</Exponent>" +
                "</RSAKeyValue>";

        }
        /// <summary>
        /// Returns the full key as XML. The decrypt methods load it.
        /// </summary>
        private static string prk()
        {
            return
                "<RSAKeyValue>" +
                "<Modulus>" +
                "sePuiFziX2+t0NJYdZIp7KOdWawosp4SUAw6WCgb1NLXERKAXXShJ7Myd4qRr4dSI0tvEkR307gBjVxPpS2isB8zjXcMmMUMnWcMVSgkj3cIfppcsKXli39hCscntQfTKSu1em4uMhTxPyPcObclzQVQgXPm5UV0auZ4wxIsiGs=" +
                "</Modulus>" +
                "<Exponent>AQAB" +
                "</Exponent>" +
                "<P>" +
                "PRIVATE_KEY_P_PLACEHOLDER" +
                "</P>" +
                "<Q>" +
                "PRIVATE_KEY_Q_PLACEHOLDER" +
                "</Q>" +
                "<DP>" +
                "PRIVATE_KEY_DP_PLACEHOLDER" +
                "</DP>" +
                "<DQ>" +
                "PRIVATE_KEY_DQ_PLACEHOLDER" +
                "</DQ>" +
                "<InverseQ>" +
                "PRIVATE_KEY_INVERSEQ_PLACEHOLDER" +
                "</InverseQ>" +
                "<D>" +
                "PRIVATE_KEY_D_PLACEHOLDER" +
                "</D>" +
                "</RSAKeyValue>";
        }

        /// <summary>
        /// Encrypts the specified text.
        /// </summary>
        /// <param name="plainText">The p text.</param>
        /// <returns>Encrypted text</returns>
        internal static string Encrypt(string plainText)
        {
            // Failures return null here and do not throw.
            return Encrypt(plainText, false);
        }

        /// <summary>
        /// Encrypts the specified text.
        /// </summary>
        /// <param name="PlainText">The p text.</param>
        /// <param name="throwsExceptions">if set to <c>true</c> [throws exceptions].</param>
        /// <returns>Encrypted text</returns>
        internal static string Encrypt(string PlainText, bool throwsExceptions)
        {
            RSACryptoServiceProvider rsaProvider = null;
            try
            {
                rsaProvider = new RSACryptoServiceProvider();
                rsaProvider.FromXmlString(puk());

                // Passing false selects PKCS#1 v1.5 padding, so the UTF-8 input must fit in one
                // block: the modulus length in bytes minus 11. Longer input fails, and the result
                // is null or a wrapped exception.
                byte[] pbeData = rsaProvider.Encrypt(Encoding.UTF8.GetBytes(PlainText), false);
                string encryptedData = System.Convert.ToBase64String(pbeData);


                return encryptedData;
            }
            catch (Exception e)
            {
                if (throwsExceptions)
                    throw new RSACryptographyException(e);
                else
                    return null;
            }
        }

        /// <summary>
        /// This value is shared by every call. EncryptText and DecryptText overwrite it with the
        /// loaded key's size in bits before using it.
        /// </summary>
        private static int keySize = 384;
        private static bool IsKeySizeValid(int keySize)
        {
            // The range is 384 to 16384 bits in steps of 8. For example, 1024 passes and 1020
            // fails.
            return keySize >= 384 && keySize <= 16384 && keySize % 8 == 0;
        }

        internal static string EncryptText(string text, bool throwsExceptions)
        {
            try
            {
                // Use RSACryptoServiceProvider to actually encrypt the string
                RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();

                rsaProvider.FromXmlString(puk());

                keySize = rsaProvider.KeySize;
                // Bits are converted to bytes. A 1024-bit key gives 128.
                int KeySize = keySize / 8;
                // UTF-32 uses four bytes per character, so a 30-character text becomes 120 bytes.
                byte[] bytes = Encoding.UTF32.GetBytes(text);

                // OAEP with SHA-1 reserves 42 bytes of each block, which leaves 86 bytes per chunk
                // for a 128-byte key.
                int maxLength = KeySize - 42;
                int dataLength = bytes.Length;

                int iterations = dataLength / maxLength;

                StringBuilder stringBuilder = new StringBuilder();

                // The size check runs only after the chunk sizes are computed but before any
                // encryption.
                if (!IsKeySizeValid(keySize))
                {
                    throw new ArgumentException("The provided key size is invalid.", nameof(keySize));
                }

                // The loop runs iterations + 1 times. For 120 bytes that is chunks of 86 and 34.
                // An empty text, or a length that is an exact multiple such as 172, ends with a
                // zero-length chunk that still produces one encrypted block.
                for (int i = 0; i <= iterations; i++)
                {
                    byte[] tempBytes = new byte[
                            (dataLength - maxLength * i > maxLength) ? maxLength : dataLength - maxLength * i];
                    Buffer.BlockCopy(bytes, maxLength * i, tempBytes, 0, tempBytes.Length);
                    // true selects OAEP padding, which DecryptText must match.
                    var current_encrypt = rsaProvider.Encrypt(tempBytes, true);
                    // Every encrypted block is exactly the key size in bytes, so each Base64 piece
                    // has the same length. DecryptText relies on that length to split the string.
                    stringBuilder.Append(Convert.ToBase64String(current_encrypt));
                }

                return stringBuilder.ToString();
            }
            catch (Exception e)
            {
                if (throwsExceptions)
                    throw new RSACryptographyException(e);
                else
                    return null;
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted text.
        /// </summary>
        /// <param name="encryptedText">The encrypted text.</param>
        /// <returns>Decrypted text</returns>
        internal static string Decrypt(string encryptedText)
        {
            // Failures return null here and do not throw.
            return Decrypt(encryptedText, false);
        }

        /// <summary>
        /// Decrypts the specified encrypted text.
        /// </summary>
        /// <param name="encryptedText">The encrypted text.</param>
        /// <param name="throwsExceptions">if set to <c>true</c> [throws exceptions].</param>
        /// <returns>Decrypted text</returns>
        internal static string Decrypt(string encryptedText, bool throwsExceptions)
        {
            RSACryptoServiceProvider rsaProvider = null;
            try
            {
                rsaProvider = new RSACryptoServiceProvider();
                rsaProvider.FromXmlString(prk());

                // false selects PKCS#1 v1.5, matching Encrypt. The result is decoded as UTF-8,
                // also as in Encrypt.
                byte[] encryptedData = rsaProvider.Decrypt(Convert.FromBase64String(encryptedText), false);

                return Encoding.UTF8.GetString(encryptedData);
            }
            catch (Exception e)
            {
                if (throwsExceptions)
                    throw new RSACryptographyException(e);
                else
                    return null;
            }
        }

        internal static string DecryptText(string text, bool throwsExceptions)
        {
            try
            {
                // Use RSACryptoServiceProvider to actually decrypt the string
                RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
                rsaProvider.FromXmlString(prk());
                keySize = rsaProvider.KeySize;

                int KeySize = keySize / 8;
                // Computes the Base64 length of one block. For 128 bytes, 128 % 3 is 2, so the
                // length is 42 × 4 + 4 = 172 characters.
                int base64BlockSize = ((KeySize % 3) != 0)
                  ? (((KeySize / 3) * 4) + 4)
                  : ((KeySize / 3) * 4);
                // Integer division drops any trailing characters that fall short of a full block.
                int iterations = text.Length / base64BlockSize;

                System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
                for (int i = 0; i < iterations; i++)
                {
                    byte[] encryptedBytes = Convert.FromBase64String(
                         text.Substring(base64BlockSize * i, base64BlockSize));

                    // OAEP here matches EncryptText. The decrypted chunks are appended in order.
                    arrayList.AddRange(rsaProvider.Decrypt(encryptedBytes, true));
                }


                // The ArrayList of boxed bytes is converted back to a byte array and decoded as
                // UTF-32, the same encoding EncryptText used.
                return Encoding.UTF32.GetString(arrayList.ToArray(Type.GetType("System.Byte")) as byte[]);
            }
            catch (Exception e)
            {
                if (throwsExceptions)
                    throw new RSACryptographyException(e);
                else
                    return null;
            }
        }

    }
}
