/*
 * Encrypts a password with DES under a key and IV fixed in this class and returns Base64 text, or
 * reverses that. Blank or whitespace input gives an empty string in both directions.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using Forms = System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace FluentEditor2015
{
	public static class PasswordEncoder
	{
		/// <summary>
		/// Only the first eight characters, UTF-8 encoded, become the DES key. Changing them makes
		/// every stored value unreadable.
		/// </summary>
		private static string mByteArray = "<ENCRYPTION_KEY_PLACEHOLDER>";
		/// <summary>
		/// An eight-byte IV, the DES block size. Because it is fixed, the same password always
		/// encrypts to the same text.
		/// </summary>
		private static byte[] mInitializationVector = { 0x01, 0x34, 0x57, 0x78, 0xa0, 0xab, 0xf1, 0xaf };

		public static string EncryptPassword(string password)
		{
			if (String.IsNullOrWhiteSpace(password))
			{
				return "";
			}

			string result = EncryptWithByteArray(password, mByteArray);

			return result;
		}

		/// <summary>
		/// DESCryptoServiceProvider defaults to CBC mode with PKCS7 padding, and FlushFinalBlock
		/// writes the padded last block. Example: a five-character ASCII password becomes 8 bytes,
		/// which is 12 Base64 characters.
		/// </summary>
		private static string EncryptWithByteArray(string inPassword, string inByteArray)
		{
			try
			{
				byte[] key = new byte[20];
				key = Encoding.UTF8.GetBytes(inByteArray.Substring(0, 8));
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] inputByteArray = Encoding.UTF8.GetBytes(inPassword);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, mInitializationVector), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				return Convert.ToBase64String(ms.ToArray());
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}


		public static string Decrypt(string encryptedString)
		{
			if (String.IsNullOrWhiteSpace(encryptedString))
			{
				return "";
			}

			string result = DecryptWithByteArray(encryptedString, mByteArray);

			return result;
		}

		/// <summary>
		/// Decodes the Base64 text and decrypts it with the same key and IV. Malformed Base64 or
		/// bad padding throws to the caller.
		/// </summary>
		private static string DecryptWithByteArray(string strText, string strEncrypt)
		{
			try
			{
				byte[] key = new byte[20];
				key = Encoding.UTF8.GetBytes(strEncrypt.Substring(0, 8));
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] inputByteArray;
				inputByteArray = inputByteArray = Convert.FromBase64String(strText);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, mInitializationVector), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				return Encoding.UTF8.GetString(ms.ToArray());
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}

}
