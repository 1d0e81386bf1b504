/*
 * Labels and wires the button that buys the Advent unlock. The label is set at Start and again
 * when IAPStore raises its initialized event, because the local price is only known once the store
 * is ready. A click starts the purchase through the IAP singleton.
 */
using Advent.Core;
using Advent.IAP;
using UnityEngine.Events;

namespace Advent.UI
{
    public class BuyAdventUnlockButton : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] private TMPro.TMP_Text buttonLabel;

        void Awake()
        {
            EventManager.instance.AddEventListener(IAPStore.IAPInitializedEvent, OnIAPInitialized);
        }

        void OnDestroy()
        {
            // Removing the listener keeps the event manager from calling back into a destroyed
            // button.
            EventManager.instance.RemoveEventListener(IAPStore.IAPInitializedEvent, OnIAPInitialized);
        }

        void Start()
        {
            SetupButton();
        }
        

        void OnIAPInitialized(object e)
        {
            UpdateButtonLabelBasedOnPrice();
        }

        private void SetupButton()
        {
            UpdateButtonLabelBasedOnPrice();
            this.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
                BuyAdventUnlock();
            });
        }

        private void UpdateButtonLabelBasedOnPrice()
        {
            UnityEngine.Debug.Log("Setting IAP local price.");

            if (IAP.IAP.Instance == null)
                return;

            var localPrice = IAP.IAP.Instance.GetLocalPriceOfIAP(IAPStore.adventProductId);
            // An empty price, as before the store has initialized, leaves the label as authored.
            if (!string.IsNullOrEmpty(localPrice))
            {
                buttonLabel.SetText($"Buy now for {localPrice}");
            }
        }

        /// <summary>
        /// As a mobile fallback when payment flow in game doesn't work.
        /// </summary>
        public void BuyAdventUnlock()
        {
            IAP.IAP.Instance.Purchase(IAPStore.adventProductId);
        }
    }
}
