using System;
using System.IO;
using Microsoft.Win32;

namespace Quarinor.Licensing
{
    /// <summary>
    /// The hidden strings of the licence manager (client domain, names of the security files).
    /// They are not decoded here: each member throws, so every check that depends on them fails
    /// closed (no client domain, no security file).
    /// </summary>
    internal sealed class Common
    {
        private const string NotDecoded = "The hidden strings of the licence manager are not decoded.";

        internal static string ClientDomain() { throw new NotSupportedException(NotDecoded); }
        internal static string ClientDomainAlternative() { throw new NotSupportedException(NotDecoded); }
        internal static string qr() { throw new NotSupportedException(NotDecoded); }
        internal static string fdB() { throw new NotSupportedException(NotDecoded); }
        internal static string be() { throw new NotSupportedException(NotDecoded); }
        internal static string tu() { throw new NotSupportedException(NotDecoded); }
        internal static string fd1() { throw new NotSupportedException(NotDecoded); }
        internal static string ml() { throw new NotSupportedException(NotDecoded); }
    }

    /// <summary>
    /// The cipher of the stored security date. Its key is not in the sources: it codes and
    /// decodes nothing (throws), so no stored date is read or written.
    /// </summary>
    internal sealed class Encrypting
    {
        internal static string CodeInfo(string text) { throw new NotSupportedException("No key for the security cipher."); }
        internal static string DecodeInfo(string text) { throw new NotSupportedException("No key for the security cipher."); }
    }

    /// <summary>The RSA decryption of licence codes. It holds no key and decrypts nothing (null).</summary>
    internal sealed class RSACryptography
    {
        internal static string Decrypt(string text) { return null; }
    }

    /// <summary>The security date kept in the registry (current user).</summary>
    internal sealed class SecRegister
    {
        private const string KeyPath = "Software\\Quarinor\\Licensing";

        internal static string GetSecurity()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath, false))
            {
                return Convert.ToString(key?.GetValue("S", string.Empty) ?? string.Empty);
            }
        }

        internal static void SetSecurity(string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue("S", value);
            }
        }
    }

    /// <summary>Reads and writes the security files.</summary>
    internal sealed class FileWriter
    {
        internal static string LoadFile(string path) { return File.Exists(path) ? File.ReadAllText(path) : string.Empty; }
        internal static void SaveFile(string path, string text) { File.WriteAllText(path, text); }
    }
}

namespace Quarinor.Licensing.My.Resources
{
    /// <summary>The messages of the trial check.</summary>
    internal sealed class Resources
    {
        internal static string ERROR_KEY_SYSTEM_ALTERED => "The system date has been altered. The licence is not valid.";
        internal static string ADMINISTRATOR_PRIVILEGES_NEEDED => "Administrator privileges are needed to check the licence.";
        internal static string ERROR_OUTOFDATE_LICENSE_OR_SYSTEM_ALTERED => "The licence is out of date or the system has been altered.";
    }
}
