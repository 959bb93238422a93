using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Foundation;

namespace MacMBoxExport
{
	public static class Security
	{
		public static string Encrypt(this string clearValue, string encryptionKey)
		{
			using (var aesAlg = Aes.Create())
			{
				aesAlg.Key = CreateKey(encryptionKey);
				// The result is base64 ciphertext, then ';', then base64 IV. Base64 never contains
				// ';', so Decrypt can split on it. Aes.Create supplies a random IV, so equal
				// inputs encrypt differently.
				return
					Convert.ToBase64String(AesEncryptStringToBytes(clearValue, aesAlg.Key, aesAlg.IV)) + ";" + Convert.ToBase64String(aesAlg.IV);
			}
		}

		/// <summary>
		/// An empty string is rejected like null, so "" cannot be encrypted.
		/// </summary>
		public static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
		{
			// Check arguments.
			if (plainText == null || plainText.Length <= 0)
				throw new ArgumentNullException("plainText");
			if (key == null || key.Length == 0)
				throw new ArgumentNullException("key");
			if (iv == null || iv.Length == 0)
				throw new ArgumentNullException("iv");

			byte[] encrypted;

			// Create an Aes object
			// with the specified key and IV.
			using (var aesAlg = Aes.Create())
			{
				aesAlg.Key = key;
				aesAlg.IV = iv;

				// Create the streams used for encryption.
				using (var msEncrypt = new MemoryStream())
				{
					using (var encryptor = aesAlg.CreateEncryptor())
					{
						using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
						{
							using (var swEncrypt = new StreamWriter(csEncrypt))
							{
								//Write all data to the stream.
								swEncrypt.Write(plainText);
							}
						}
					}
					// This must run after the CryptoStream is disposed, because disposing writes
					// the final padded block.
					encrypted = msEncrypt.ToArray();
				}

			}

			// Return the encrypted bytes from the memory stream.
			return encrypted;

		}

		/// <summary>
		/// The salt and iteration count are fixed, so the key depends only on the password. This
		/// lets Decrypt derive the same key again. The default of 32 bytes gives a 256-bit AES key.
		/// </summary>
		public static byte[] CreateKey(string password, int keyBytes = 32)
		{
			var salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
			const int Iterations = 300;
			var keyGenerator = new Rfc2898DeriveBytes(password, salt, Iterations);
			return keyGenerator.GetBytes(keyBytes);
		}
		public static string Decrypt(this string encryptedValue, string encryptionKey)
		{
			// If there is no ';', IndexOf returns -1 and the Substring on the next line throws.
			var ivText = encryptedValue.Substring(encryptedValue.IndexOf(';') + 1, encryptedValue.Length - encryptedValue.IndexOf(';') - 1);
			encryptedValue = encryptedValue.Substring(0, encryptedValue.IndexOf(';'));
			var encryptedText = Convert.FromBase64String(encryptedValue);
			var key = CreateKey(encryptionKey);
			var iv = Convert.FromBase64String(ivText);

			return AesDecryptStringFromBytes(encryptedText, key, iv);
		}

		public static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
		{
			// Check arguments.
			if (cipherText == null || cipherText.Length == 0)
				throw new ArgumentNullException("cipherText");
			if (key == null || key.Length == 0)
				throw new ArgumentNullException("key");
			if (iv == null || iv.Length == 0)
				throw new ArgumentNullException("iv");

			// Declare the string used to hold
			// the decrypted text.
			string plaintext = null;

			// Create an Aes object
			// with the specified key and IV.
			using (var aesAlg = Aes.Create())
			{
				aesAlg.Key = key;
				aesAlg.IV = iv;

				// Create the streams used for decryption.
				using (var msDecrypt = new MemoryStream(cipherText))
				{
					using (var decryptor = aesAlg.CreateDecryptor())
					{
						using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
						{
							using (var srDecrypt = new StreamReader(csDecrypt))
							{
								// Read the decrypted bytes from the decrypting stream
								// and place them in a string.
								plaintext = srDecrypt.ReadToEnd();
							}

						}

					}
				}

			}
			return plaintext;

		}

	}
}
