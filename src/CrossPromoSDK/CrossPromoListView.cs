/*
 * Fills a fixed set of list slots with cross-promoted games and hides the slots left over. Once
 * every slot is finished, by a loaded image or by being hidden, it deactivates itself and raises
 * the cached event. Showing, item clicks and the play button are reported only through events.
 * InitAd must run before OnItemClicked, because clicks index into the models it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrossPromoSDK
{
    public class CrossPromoListView : MonoBehaviour
    {
        public event Action OnCrossPromoListCached;

        public event Action OnCrossPromoListShown;

        public event Action<long> OnCrossPromoListClicked;

        public event Action OnCrossPromoPlayGameClicked;

        [SerializeField]
        private LazyImageLoader[] items;

        private List<CrossPromoModel> models;

        /// <summary>
        /// Slots finished so far, counting both slots whose image has loaded and slots hidden for
        /// lack of a model.
        /// </summary>
        private int loadedCount = 0;

        public void InitAd(List<CrossPromoModel> models)
        {
            this.models = models;
            for (int i = 0; i < items.Length; i++)
            {
                if (i < models.Count)
                {
                    items[i].OnImageLoaded = OnItemImageLoaded;
                    items[i].LoadImage(models[i].ListItemImage);
                }
                else
                {
                    items[i].gameObject.SetActive(false);
                    // A spare slot counts as finished at once. With 3 models and 5 slots, two
                    // slots count here, and the cached event waits only for the three images.
                    OnItemImageLoaded();
                }
            }
        }

        public void ShowAd()
        {
            // Only raises the shown event. It does not activate the object that was deactivated
            // when the list was cached.
            if (OnCrossPromoListShown != null)
            {
                OnCrossPromoListShown();
            }
        }

        // Called by the item's button
        public void OnItemClicked(int index)
        {
            // index is a slot number. It must be below the number of models passed to InitAd,
            // since hidden slots have no model.
            Application.OpenURL("market://details?id=" + models[index].AndroidID);
            if (OnCrossPromoListClicked != null)
            {
                OnCrossPromoListClicked(models[index].ID);
            }
        }

        // Called by the play button
        public void OnPlayGameClicked()
        {
            if (OnCrossPromoPlayGameClicked != null)
            {
                OnCrossPromoPlayGameClicked();
            }
        }

        private void OnItemImageLoaded()
        {
            // Fires only when the count reaches exactly items.Length, so the cached event is
            // raised once per count.
            if (++loadedCount == items.Length)
            {
                // Cached: stays hidden until shown
                gameObject.SetActive(false);
                if (OnCrossPromoListCached != null)
                {
                    OnCrossPromoListCached();
                }
            }
        }
    }
}
