// Stand-in for Unibill (Outlinegames in-app purchasing): no store here, so every purchase answers unpaid unless a test arranges one to complete.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
    public PurchasableItem(string id) { Id = id; name = id; }
    public string Id { get; private set; }
    public string name { get; private set; }
}

namespace Unibill
{
    public class PurchaseFailedEvent
    {
        public PurchaseFailedEvent(PurchasableItem item, string message) { PurchasedItem = item; Message = message; }
        public PurchasableItem PurchasedItem { get; private set; }
        public string Message { get; private set; }
    }
}

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;
    public static event Action<PurchasableItem> onPurchaseRefunded;
    public static event Action<bool> onTransactionsRestored;

    static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
    static readonly Dictionary<string, int> counts = new Dictionary<string, int>();
    static bool completeNext;

    public static void Initialise()
    {
        Debug.Log("Unibill: initialised");
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    public static PurchasableItem GetPurchasableItemById(string unibillPurchasableId)
    {
        if (unibillPurchasableId == null) return null;
        if (!items.TryGetValue(unibillPurchasableId, out PurchasableItem item))
            items[unibillPurchasableId] = item = new PurchasableItem(unibillPurchasableId);
        return item;
    }

    public static int GetPurchaseCount(PurchasableItem item) { return item == null ? 0 : GetPurchaseCount(item.Id); }

    public static int GetPurchaseCount(string id) { return counts.TryGetValue(id, out int n) ? n : 0; }

    /// <summary>Answers unpaid (onPurchaseFailed), unless CompleteNextPurchaseForTest was called: then it is recorded and completes.</summary>
    public static void initiatePurchase(string purchasableId)
    {
        PurchasableItem item = GetPurchasableItemById(purchasableId);
        Debug.Log("Unibill: initiatePurchase " + purchasableId);
        if (!completeNext)
        {
            onPurchaseFailed?.Invoke(new Unibill.PurchaseFailedEvent(item, "Payment not made (no store in this build)"));
            return;
        }
        completeNext = false;
        counts[item.Id] = GetPurchaseCount(item.Id) + 1;
        onPurchaseComplete?.Invoke(item);
    }

    /// <summary>Ends at once in onTransactionsRestored(true); the recorded purchases stay readable through GetPurchaseCount.</summary>
    public static void restoreTransactions()
    {
        Debug.Log("Unibill: restoreTransactions");
        onTransactionsRestored?.Invoke(true);
    }

    /// <summary>Test hook only: the next initiatePurchase is paid, recorded and completes.</summary>
    public static void CompleteNextPurchaseForTest() { completeNext = true; }

    /// <summary>Test hook only: forgets recorded purchases, a pending completion and every subscriber.</summary>
    public static void ResetForTest()
    {
        counts.Clear(); items.Clear(); completeNext = false;
        onBillerReady = null; onPurchaseComplete = null; onPurchaseCancelled = null;
        onPurchaseFailed = null; onPurchaseRefunded = null; onTransactionsRestored = null;
    }
}
