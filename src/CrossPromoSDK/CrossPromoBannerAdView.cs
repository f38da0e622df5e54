/*
 * Shows one cross-promo banner. InitAd keeps the model and has the image loader fetch its banner
 * image, and once that image has loaded the Shown event fires with the model's ID. A click opens
 * the store page for the model's AndroidID, then fires Clicked. InitAd must run first, since both
 * paths read Model.
 */
using System;
using UnityEngine;

namespace CrossPromoSDK
{
    public class CrossPromoBannerAdView : MonoBehaviour
    {
        public event Action<long> OnCrossPromoBannerShown;

        public event Action<long> OnCrossPromoBannerClicked;

        [SerializeField]
        private LazyImageLoader imageLoader;

        public CrossPromoModel Model { get; private set; }

        public void InitAd(CrossPromoModel model)
        {
            Model = model;
            imageLoader.OnImageLoaded = OnImageLoaded;
            imageLoader.LoadImage(model.BannerImage);
        }

        // Called by the banner's button
        public void OnBannerClicked()
        {
            Application.OpenURL("market://details?id=" + Model.AndroidID);
            if (OnCrossPromoBannerClicked != null)
            {
                OnCrossPromoBannerClicked(Model.ID);
            }
        }

        private void OnImageLoaded()
        {
            if (OnCrossPromoBannerShown != null)
            {
                OnCrossPromoBannerShown(Model.ID);
            }
        }
    }
}
