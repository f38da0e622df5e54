/*
 * Output is the random 16-byte IV followed by the CBC ciphertext, as one Base64 string, and
 * Decrypt reads the IV back from those first 16 bytes. Numbers go through invariant-culture text,
 * floats in the round-trip "R" format.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Secure {
	/// <summary>
	/// Encrypts the values SecurePlayerPrefs stores: AES with the game's own key, a fresh IV per value, Base64 text.
	/// </summary>
	public static class SecurityManager {
		/// <summary>
		/// SHA-256 yields 32 bytes, so AES runs with a 256-bit key, the same for every value.
		/// </summary>
		private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("SecurePlayerPrefs#Key"));

		public static string Encrypt(int value) { return Encrypt(value.ToString(CultureInfo.InvariantCulture)); }

		public static string Encrypt(float value) { return Encrypt(value.ToString("R", CultureInfo.InvariantCulture)); }

		public static string Encrypt(string value) {
			using (Aes aes = Aes.Create()) {
				aes.Key = key;
				aes.GenerateIV();
				// The default PKCS7 padding rounds up to whole 16-byte blocks. Five UTF-8 bytes
				// give 16 cipher bytes, 32 with the IV, and 44 Base64 characters.
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
				byte[] output = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(output, 0);
				cipher.CopyTo(output, aes.IV.Length);
				return Convert.ToBase64String(output);
			}
		}

		public static void Decrypt(string text, out int value) {
			string plain;
			Decrypt(text, out plain);
			value = int.Parse(plain, CultureInfo.InvariantCulture);
		}

		public static void Decrypt(string text, out float value) {
			string plain;
			Decrypt(text, out plain);
			value = float.Parse(plain, CultureInfo.InvariantCulture);
		}

		public static void Decrypt(string text, out string value) {
			byte[] input = Convert.FromBase64String(text);
			using (Aes aes = Aes.Create()) {
				aes.Key = key;
				byte[] iv = new byte[16];
				// Text that is not Base64 throws FormatException, and fewer than 16 bytes make
				// Array.Copy throw.
				Array.Copy(input, iv, 16);
				value = Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(input, 16, input.Length - 16), iv));
			}
		}
	}
}
