using UnityEngine;

namespace Secure {
	public static class SecurePlayerPrefs {
		// Bool data type.
		public static void SetBool(string key, bool value, bool shouldEncrypt = true) { SetInt(key, value ? 1 : 0, shouldEncrypt); }

		/// <summary>
		/// A missing key yields int.MinValue from GetInt, so this returns false.
		/// </summary>
		public static bool GetBool(string key, bool isEncrypted = true) {
			return GetInt(key, isEncrypted) == 1;
		}

		public static bool GetBool(string key, bool defaultValue, bool isEncrypted = true)
		{
			return GetInt(key, defaultValue ? 1 : 0, isEncrypted) == 1;
		}

		/// <summary>
		/// Sets the int.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="shouldEncrypt">If set to <c>true</c> should encrypt.</param>
		public static void SetInt(string key, int value, bool shouldEncrypt = true) {
			// Encrypted ints are stored as strings under the same key. Readers must pass the same
			// encryption flag that was used when writing.
			if (shouldEncrypt)
				PlayerPrefs.SetString(key, SecurityManager.Encrypt(value));
			else
				PlayerPrefs.SetInt(key, value);
		}

		/// <summary>
		/// Gets the int.
		/// </summary>
		/// <returns>The int.</returns>
		/// <param name="key">Key.</param>
		/// <param name="isEncrypted">If set to <c>true</c> is encrypted.</param>
		public static int GetInt(string key, bool isEncrypted = true) {
			// int.MinValue marks a missing key, so callers cannot tell it apart from a stored
			// int.MinValue.
			if (PlayerPrefs.HasKey(key)) {
				int outputValue;
				if (isEncrypted)
					SecurityManager.Decrypt(PlayerPrefs.GetString(key), out outputValue);
				else
					outputValue = PlayerPrefs.GetInt(key);
				return outputValue;
			}
			return int.MinValue;
		}

		/// <summary>
		/// The default is used only when the key is absent. Once the key exists, whatever Decrypt
		/// writes to its out argument replaces the default.
		/// </summary>
		public static int GetInt(string key, int defaultValue, bool isEncrypted = true) {
			int outputValue = defaultValue;
			if (PlayerPrefs.HasKey(key)) {
				if (isEncrypted)
					SecurityManager.Decrypt(PlayerPrefs.GetString(key), out outputValue);
				else
					outputValue = PlayerPrefs.GetInt(key, defaultValue);
			}
			return outputValue;
		}

		/// <summary>
		/// Sets the float.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="shouldEncrypt">If set to <c>true</c> should encrypt.</param>
		public static void SetFloat(string key, float value, bool shouldEncrypt = true) {
			if (shouldEncrypt)
				PlayerPrefs.SetString(key, SecurityManager.Encrypt(value));
			else
				PlayerPrefs.SetFloat(key, value);
		}

		/// <summary>
		/// Gets the float.
		/// </summary>
		/// <returns>The float.</returns>
		/// <param name="key">Key.</param>
		/// <param name="isEncrypted">If set to <c>true</c> is encrypted.</param>
		public static float GetFloat(string key, bool isEncrypted = true) {
			if (PlayerPrefs.HasKey(key)) {
				float o;
				if (isEncrypted)
					SecurityManager.Decrypt(PlayerPrefs.GetString(key), out o);
				else
					o = PlayerPrefs.GetFloat(key);
				return o;
			}
			// A missing key returns float.MinValue, the most negative finite float, not zero.
			return float.MinValue;
		}

		public static float GetFloat(string key, float defaultValue, bool isEncrypted = true) {
			float o = defaultValue;
			if (PlayerPrefs.HasKey(key))
			{
				if (isEncrypted)
					SecurityManager.Decrypt(PlayerPrefs.GetString(key), out o);
				else
					o = PlayerPrefs.GetFloat(key, defaultValue);
			}
			return o;
		}

		/// <summary>
		/// Sets the string.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <param name="shouldEncrypt">If set to <c>true</c> should encrypt.</param>
		public static void SetString(string key, string value, bool shouldEncrypt = true) {
			if (shouldEncrypt)
				PlayerPrefs.SetString(key, SecurityManager.Encrypt(value));
			else
				PlayerPrefs.SetString(key, value);
		}

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="key">Key.</param>
		/// <param name="isEncrypted">If set to <c>true</c> is encrypted.</param>
		public static string GetString(string key, bool isEncrypted = true) {
			if (PlayerPrefs.HasKey(key)) {
				string o;
				if (isEncrypted)
					SecurityManager.Decrypt(PlayerPrefs.GetString(key), out o);
				else
					o = PlayerPrefs.GetString(key);
				return o;
			}
			// A missing key and a stored empty string both come back as string.Empty.
			return string.Empty;
		}

		public static string GetString(string key, string defaultValue, bool isEncrypted = true) {
			string o = defaultValue;
			if (PlayerPrefs.HasKey(key)) {
				if (isEncrypted)
					SecurityManager.Decrypt(PlayerPrefs.GetString(key), out o);
				else
					o = PlayerPrefs.GetString(key, defaultValue);
			}
			return o;
		}


		/// <summary>
		///  Delete all data
		/// </summary>
		public static void DeleteAll() {
			// This clears every PlayerPrefs entry, including plain ones like "noads" and the ad
			// IDs, not just encrypted values.
			PlayerPrefs.DeleteAll();
		}


		/// <summary>
		/// Delete all data labelled with key.
		/// </summary>
		public static void DeleteKey(string key) {
			PlayerPrefs.DeleteKey(key);
		}

		/// <summary>
		/// Detects if any data exists at key. 
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

		/// <summary>
		/// Save the specified data. (Forces data to write from memory to disk). 
		/// </summary>
		public static void Save() { PlayerPrefs.Save(); }
	}

}
