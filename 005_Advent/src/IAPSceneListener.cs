/*
 * Hides in-scene upsell objects once the full calendar is bought, listening to store events only
 * on handheld devices where it is not yet unlocked.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPSceneListener : MonoBehaviour
{
    public List<GameObject> UpsellSceneItems;

    void Start()
    {
        if (SystemInfo.deviceType == DeviceType.Handheld && !AccessControl.FullCalendarExperienceUnlocked())
        {
            IAPStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
            IAPStore.purchaseSucceededEvent += IAPSuccess;
        }
    }

    public void IAPSuccess(Product product)
    {
        // Any successful purchase hides the items; the purchased product is not checked.
        RemoveAllInSceneUpsellItems();
    }

    public void OnRestorePurchasesFinished(bool successful)
    {
        if (successful)
        {
            if (Advent.IAP.IAP.Instance.AdventIsPurchased)
            {
                RemoveAllInSceneUpsellItems();
            }
        }
    }

    private void RemoveAllInSceneUpsellItems()
    {
        foreach (var item in UpsellSceneItems)
        {
            item.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Unsubscribing runs even when Start never subscribed, which is harmless for C# events.
        IAPStore.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
        IAPStore.purchaseSucceededEvent -= IAPSuccess;
    }
}
