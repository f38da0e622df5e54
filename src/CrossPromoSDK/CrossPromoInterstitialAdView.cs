/*
 * Runs one cross-promo interstitial from loading to closing. InitAd picks the landscape or
 * portrait image by the orientation the CrossPromoManager instance reports. When that image loads,
 * the object is hidden and Cached fires. ShowAd shows the ad and fires Shown. A click on the ad
 * opens the store page, and either button destroys the object and fires Closed, telling whether
 * the ad was clicked.
 */
using System;
using UnityEngine;

namespace CrossPromoSDK
{
    public class CrossPromoInterstitialAdView : MonoBehaviour
    {
        public event Action OnCrossPromoInterCached;

        public event Action OnCrossPromoInterShown;

        public event Action<bool> OnCrossPromoInterClosed;

        [SerializeField]
        private LazyImageLoader imageLoader;

        public CrossPromoModel Model { get; private set; }

        public void InitAd(CrossPromoModel model)
        {
            Model = model;
            imageLoader.OnImageLoaded = OnImageLoaded;
            imageLoader.LoadImage(CrossPromoManager.SharedInstance.IsDeviceOrientationLandscape() ? model.LandscapeInterImage : model.PortratiInterImage);
        }

        public void ShowAd()
        {
            gameObject.SetActive(true);
            if (OnCrossPromoInterShown != null)
            {
                OnCrossPromoInterShown();
            }
        }

        // Called by the ad image's button
        public void OnAdClicked()
        {
            Application.OpenURL("market://details?id=" + Model.AndroidID);
            Close(true);
        }

        // Called by the close button
        public void OnCloseClicked()
        {
            Close(false);
        }

        private void Close(bool isClickedOnAd)
        {
            // Unity defers Destroy to the end of the frame, so the Closed handlers still run while
            // the object exists.
            Destroy(gameObject);
            if (OnCrossPromoInterClosed != null)
            {
                OnCrossPromoInterClosed(isClickedOnAd);
            }
        }

        private void OnImageLoaded()
        {
            // Cached: stays hidden until shown
            gameObject.SetActive(false);
            if (OnCrossPromoInterCached != null)
            {
                OnCrossPromoInterCached();
            }
        }
    }
}
