/*
 * Singleton that instantiates popupPrefab as its own child and passes the heading, body and up to
 * three button callbacks to the prefab's PopupView.
 */
using System;
using UnityEngine;

public class GenericPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject popupPrefab;

    private static GenericPopup _instance;

    public static GenericPopup SharedInstance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// The first instance survives scene loads, and later copies destroy their GameObject.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Buttons two and three default to an empty title and a null callback, which makes PopupView
    /// hide them. The caller owns the returned view and closes it with Hide or Destroy.
    /// </summary>
    public PopupView Create(string heading, string body, string buttonTitle1, Action<GameObject> buttonClickEvent1, string buttonTitle2 = "", Action<GameObject> buttonClickEvent2 = null, string buttonTitle3 = "", Action<GameObject> buttonClickEvent3 = null)
    {
        GameObject obj = Instantiate(popupPrefab, transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;

        RectTransform t = obj.GetComponent<RectTransform>();
        t.anchoredPosition = Vector2.zero;
        // A zero sizeDelta makes the popup exactly the size of its anchor area in the parent.
        t.sizeDelta = Vector2.zero;

        PopupView popupView = obj.GetComponent<PopupView>();
        popupView.Init(heading, body, buttonTitle1, buttonClickEvent1, buttonTitle2, buttonClickEvent2, buttonTitle3, buttonClickEvent3);

        return popupView;
    }
}
