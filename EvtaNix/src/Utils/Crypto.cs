using System;
using System.Security.Cryptography;
using System.Text;

namespace EvtaNix.Utils
{
	/// <summary>
	/// Encryption of stored preferences: AES-256-CBC with a key drawn from the password by
	/// PBKDF2 (SHA-256) over a random salt; the text is Base64 of salt, IV and cipher.
	/// </summary>
	public static class Crypto
	{
		const int SaltSize = 16;
		const int Iterations = 10000;

		public static string Encrypt(string plain, string password)
		{
			var salt = RandomNumberGenerator.GetBytes(SaltSize);
			using (var aes = CreateAes(password, salt))
			{
				aes.GenerateIV();
				var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
				var result = new byte[SaltSize + aes.IV.Length + cipher.Length];
				salt.CopyTo(result, 0);
				aes.IV.CopyTo(result, SaltSize);
				cipher.CopyTo(result, SaltSize + aes.IV.Length);
				return Convert.ToBase64String(result);
			}
		}

		/// <summary>
		/// An empty string when the text was not made by Encrypt with this password.
		/// </summary>
		public static string Decrypt(string cipher, string password)
		{
			try
			{
				var data = Convert.FromBase64String(cipher);
				var salt = new byte[SaltSize];
				Array.Copy(data, salt, SaltSize);
				using (var aes = CreateAes(password, salt))
				{
					var iv = new byte[aes.BlockSize / 8];
					Array.Copy(data, SaltSize, iv, 0, iv.Length);
					int offset = SaltSize + iv.Length;
					return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, offset, data.Length - offset), iv));
				}
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is CryptographicException)
			{
				return string.Empty;
			}
		}

		static Aes CreateAes(string password, byte[] salt)
		{
			var aes = Aes.Create();
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
			return aes;
		}
	}
}
