/*
 * Singleton that downloads the promotion JSON with Unity's WWW inside a coroutine, parses it into
 * models and raises one of two events. Listeners must subscribe before Init, because the result is
 * announced only once per download.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json;

namespace CrossPromoSDK
{
    class ServerData : MonoBehaviour
    {
        private static ServerData _instance;
        /// <summary>
        /// Serialized, so a value set in the scene replaces this default.
        /// </summary>
        [SerializeField]
        private string serverURL = "https://crosspromo-dashboard.example/crossPromos.json";
        public event Action<List<CrossPromoModel>> OnDataLoadedSuccess;
        public event Action OnDataLoadedFailed;

        /// <summary>
        /// A duplicate instance destroys its GameObject at once.
        /// </summary>
        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        public static ServerData SharedInstance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Each call starts another download, which raises events to whoever is subscribed when it
        /// finishes.
        /// </summary>
        public void Init()
        {
            StartCoroutine(FetchData());
        }

        IEnumerator FetchData()
        {
            WWW www = new WWW(serverURL);
            yield return www;

            // After the yield the request has finished; a non-empty error picks the failure event.
            if (www.isDone)
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    if (OnDataLoadedFailed != null)
                    {
                        OnDataLoadedFailed();
                    }
                }
                else
                {
                    // A parse exception ends the coroutine, so neither event is raised.
                    List<CrossPromoModel> crossPromos = ParseData(www.text);
                    if (OnDataLoadedSuccess != null)
                    {
                        OnDataLoadedSuccess(crossPromos);
                    }
                }
            }
        }

        /// <summary>
        /// The response must be a JSON array. Each element is turned back into text and decoded
        /// again as a dictionary. bool.Parse accepts "True" or "true" for _isEnabled; a missing key
        /// or other text throws.
        /// </summary>
        private List<CrossPromoModel> ParseData(string data)
        {
            List<CrossPromoModel> list = new List<CrossPromoModel>();

            List<object> serverList = JsonConvert.DeserializeObject<List<object>>(data);
            for (int i = 0; i < serverList.Count; i++)
            {
                Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(serverList[i].ToString());
                string gameId           = dict["androidID"].ToString();
                if (bool.Parse(dict["_isEnabled"].ToString()) && !string.IsNullOrEmpty(gameId)) //only if is enabled
                {
                    CrossPromoModel model   = CrossPromoModel.CreateObjectFromDictionary(dict);
                    list.Add(model);
                }
            }

            return list;
        }
    }
}
