using System;
using System.Security.Cryptography;
using System.Text;

namespace Telreto.FxR.Util
{
	/// <summary>
	/// AES-256-CBC with a key derived from the shared secret (PBKDF2). The output is base64 of the
	/// random IV followed by the cipher text.
	/// </summary>
	public static class Crypto
	{
		/// <summary>
		/// Stands for the game's own salt, which this copy does not hold.
		/// </summary>
		private static readonly byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
		private const int Iterations = 1000;
		private const int BlockSize = 16;

		public static string EncryptStringAES(string plainText, string sharedSecret)
		{
			using (Aes aes = CreateAes(sharedSecret))
			{
				aes.GenerateIV();
				byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
				byte[] cipherBytes;
				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
				}

				byte[] result = new byte[BlockSize + cipherBytes.Length];
				Buffer.BlockCopy(aes.IV, 0, result, 0, BlockSize);
				Buffer.BlockCopy(cipherBytes, 0, result, BlockSize, cipherBytes.Length);
				return Convert.ToBase64String(result);
			}
		}

		/// <summary>
		/// Text that is not in the encrypted form (not base64 of an IV and whole blocks) comes back
		/// unchanged, so a value stored in plain is told apart by being equal to its input. An
		/// encrypted-looking text that does not decrypt with this secret throws
		/// CryptographicException, and the callers treat it as corrupted.
		/// </summary>
		public static string DecryptStringAES(string cipherText, string sharedSecret)
		{
			byte[] data;
			try
			{
				data = Convert.FromBase64String(cipherText);
			}
			catch (FormatException)
			{
				return cipherText;
			}

			if (data.Length < BlockSize * 2 || data.Length % BlockSize != 0)
			{
				return cipherText;
			}

			using (Aes aes = CreateAes(sharedSecret))
			{
				byte[] iv = new byte[BlockSize];
				Buffer.BlockCopy(data, 0, iv, 0, BlockSize);
				aes.IV = iv;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plainBytes = decryptor.TransformFinalBlock(data, BlockSize, data.Length - BlockSize);
					return Encoding.UTF8.GetString(plainBytes);
				}
			}
		}

		private static Aes CreateAes(string sharedSecret)
		{
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(sharedSecret, salt, Iterations, HashAlgorithmName.SHA256, 32);
			return aes;
		}
	}
}
