// Stand-in for iOS Native's StoreKit, preloader and settings: no device, prints what a player would see.
using System;
using System.Collections.Generic;
using static System.Console;
using SA.Common.Models;

namespace SA.IOSNative.StoreKit
{
    public enum PurchaseState { Purchased, Restored, Deferred, Failed }

    public class PurchaseResult
    {
        public string ProductIdentifier;
        public PurchaseState State;
        public Error Error;
    }

    public class PaymentManager
    {
        public static event Action<Result> OnStoreKitInitComplete;
        public static event Action<PurchaseResult> OnTransactionComplete;
        public static PaymentManager Instance { get; private set; } = new PaymentManager();
        readonly List<string> paid = new List<string>();

        static PaymentManager()
        {
            UnityEngine.Host.Resetting += () =>
            {
                OnStoreKitInitComplete = null;
                OnTransactionComplete = null;
                Instance = new PaymentManager();
            };
        }

        PaymentManager() { }

        // Only tests call this: the player has paid for id, so the store reports it owned.
        public void MarkPaid(string id)
        {
            if (!paid.Contains(id)) paid.Add(id);
        }

        public void BuyProduct(string id)
        {
            // The purchase succeeds only for ids passed to MarkPaid and is reported at once, where
            // the real StoreKit shows the payment sheet and reports later.
            bool ok = paid.Contains(id);
            WriteLine("[Store] App Store: buy " + id + " -> " + (ok ? "paid" : "payment not made"));
            OnTransactionComplete?.Invoke(new PurchaseResult
            {
                ProductIdentifier = id,
                State = ok ? PurchaseState.Purchased : PurchaseState.Failed,
                Error = ok ? null : new Error { Code = 2, Message = "Unpaid: payment was not made for " + id }
            });
        }

        public void RestorePurchases()
        {
            WriteLine("[Store] App Store: restore purchases -> " + paid.Count + " found");
            foreach (var id in paid.ToArray())
                OnTransactionComplete?.Invoke(new PurchaseResult { ProductIdentifier = id, State = PurchaseState.Restored });
        }
    }
}

public enum IOSDialogResult { RATED, REMIND, DECLINED }

public static class IOSNativeUtility
{
    public static void ShowPreloader() => WriteLine("[Preloader] shown");
    public static void HidePreloader() => WriteLine("[Preloader] hidden");
}

public class IOSNativeSettings
{
    public static IOSNativeSettings Instance { get; } = new IOSNativeSettings();
    public string AppleId;
}
