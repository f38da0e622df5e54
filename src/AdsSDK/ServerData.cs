using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Secure;

namespace AdsSDK {
	/*
	 * Fetches the ad settings (ids, preference lists, placements) from the ads dashboard,
	 * stores them encrypted for AdsManager, starts the ads and loads the menu scene.
	 */
	class ServerData : MonoBehaviour {
		[SerializeField]
		private string serverURL = "https://ads-dashboard.example/adSettings.json";

		void Start() {
			StartCoroutine(FetchData());
		}

		IEnumerator FetchData() {
			WWW www = new WWW(serverURL);
			yield return www;

			//on failure, or an answer that is not the settings, the last stored settings serve
			if (string.IsNullOrEmpty(www.error)) {
				try {
					JToken data = JObject.Parse(www.text)[Constants.DATA_KEY];
					// Only the Android sections are stored. Each setting's name becomes its key in
					// SecurePlayerPrefs.
					foreach (string section in new string[] { Constants.AD_KEYS_ANDROID, Constants.AD_PREF_ANDROID, Constants.AD_PLACEMENTS_ANDROID }) {
						// A missing section gives null here and the cast throws. Settings already
						// set before the throw are kept, but Save is skipped.
						foreach (JProperty setting in ((JObject)data[section]).Properties()) {
							SecurePlayerPrefs.SetString(setting.Name, setting.Value.ToString());
						}
					}
					SecurePlayerPrefs.Save();
				} catch (System.Exception) {
				}
			}

			// This runs after the update and on every failure too, so Init always reads whatever
			// settings are stored at this point.
			AdsManager.SharedInstance.Init();
			SceneManager.LoadScene("UI_Scene");
		}
	}
}
