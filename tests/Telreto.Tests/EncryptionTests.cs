using System;
using System.Security.Cryptography;
using Telreto.FxR.Util;
using UnityEngine;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>Crypto and the prefs stored encrypted with the device id as the secret.</summary>
	public class EncryptionTests : IDisposable
	{
		/// <summary>
		/// "Telreto text" encrypted under the secret "device-a". Fixed, so that a change of format or key
		/// derivation, which would leave the prefs already stored unreadable, fails here.
		/// </summary>
		const string StoredUnderDeviceA = "Ruic/Zfb6elxdkkFrK7NG/2DYz8GXmM7NRFrIGpuVpQ=";

		public void Dispose()
		{
			PlayerPrefs.DeleteAll();
		}

		[Fact]
		public void Crypto_DecryptsOnlyWithTheSecretItEncryptedWith()
		{
			string encrypted = Crypto.EncryptStringAES("체력 +10%", "device-a");

			Assert.NotEqual("체력 +10%", encrypted);
			Assert.Equal("체력 +10%", Crypto.DecryptStringAES(encrypted, "device-a"));
			Assert.Equal("Telreto text", Crypto.DecryptStringAES(StoredUnderDeviceA, "device-a"));
			Assert.Throws<CryptographicException>(() => Crypto.DecryptStringAES(StoredUnderDeviceA, "device-b"));
		}

		[Fact]
		public void FxRPlayerPrefs_EncryptsWithTheDeviceIdAndDropsWhatItCannotDecrypt()
		{
			FxRPlayerPrefs.SetString(FxRPlayerPrefs.USER_DID_KEY, "device-b");

			FxRPlayerPrefs.SetString("nickname", "텔레토", true);
			Assert.NotEqual("텔레토", PlayerPrefs.GetString("nickname"));
			Assert.Equal("텔레토", FxRPlayerPrefs.GetString("nickname", true));
			Assert.True(FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted("nickname"));

			// Stored in plain: read as it is and kept, but reported as not encrypted.
			FxRPlayerPrefs.SetString("plain", "텔레토");
			Assert.Equal("텔레토", FxRPlayerPrefs.GetString("plain", true));
			Assert.False(FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted("plain"));
			Assert.True(FxRPlayerPrefs.HasKey("plain"));

			// Encrypted under another device's id: reading throws, the check deletes it.
			PlayerPrefs.SetString("copied", StoredUnderDeviceA);
			Assert.Throws<CryptographicException>(() => FxRPlayerPrefs.GetString("copied", true));
			Assert.False(FxRPlayerPrefs.CheckDecrytableAndDestroyIfCorrupted("copied"));
			Assert.False(FxRPlayerPrefs.HasKey("copied"));
		}
	}
}
