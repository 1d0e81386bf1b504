/*
 * Drives the mobile in-app purchase flow for the Advent unlock and the modal that reports its
 * progress. Only one instance lives, and only on mobile devices. It creates an IAPStore,
 * subscribes to its static purchase, restore and receipt events, and turns each outcome into an
 * access unlock plus a modal view. Purchase and RestorePurchases set purchaseFlowStarted and the
 * end of a flow clears it; the please-wait and continue views show only while it is set. Receipts
 * go to ReceiptSync to be posted to the Janus service.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Advent.IAP
{
    public class IAP : MonoBehaviour
    {
        /// <summary>
        /// Set only by the first mobile instance, so it stays null on other devices; the buy button
        /// checks for that.
        /// </summary>
        private static IAP _instance;
        public GameObject mobileFlowParent;

        // Mobile View/UI Components

        [SerializeField] private GameObject pleaseWaitText;
        [SerializeField] private GameObject continueButton;
        [SerializeField] private GameObject closeAfterFailButton;
        [SerializeField] private TMPro.TMP_Text subheader;

        [SerializeField] private ReceiptSync sync;
        
        private IAPStore iapStore;
        /// <summary>
        /// True from the start of a purchase or restore until it ends; the please-wait and continue
        /// views return early while it is false.
        /// </summary>
        private bool purchaseFlowStarted;
        
        public static IAP Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Reads the store's receipts rather than a saved flag, so it needs Initialize to have
        /// created iapStore.
        /// </summary>
        public bool AdventIsPurchased
        {
            get
            {
                // We check receipts just in case the device missed the original purchase callback and Advent unlock wasn't added to PlayerPrefs.
                return iapStore.ProductWasPurchased(IAPStore.adventProductId);
            }
        }

        private void Awake()
        {
            // Non-mobile devices destroy the object without SingletonSetup, so no store is created
            // and Instance is not set.
            if (!Core.DeviceUtils.isMobileDevice())
            {
                Destroy(this.gameObject);
            }
            else
            {
                SingletonSetup();
            }
        }

        private void OnDestroy()
        {
        }

        private void Initialize()
        {
            Debug.Log("[IAP] IAP Started.");

            // Replaces the inspector-assigned ReceiptSync with the one on this GameObject, so a
            // ReceiptSync must sit on the same object.
            sync = GetComponent<ReceiptSync>();
            iapStore = new IAPStore();
            IAPStore.purchaseSucceededEvent += OnPurchaseSucceeded;
            IAPStore.purchaseFailedEvent += OnPurchaseFailed;
            IAPStore.restoreTransactionsStartedEvent += OnRestorePurchasesStarted;
            IAPStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
            IAPStore.receiptValidationPurchaseEvent += OnReceiptValidation;
        }

        public void OnReceiptValidation(Product product)
        {
            // Products without a receipt are ignored: no unlock, no sync and no view change.
            if(product.hasReceipt)
            {
                // Only run PostPurchase if the receipt is valid.
                SyncReceiptWithJanus(product);
                Debug.Log("Oauth: " + (string.IsNullOrEmpty(PlayerPrefs.GetString("OauthToken")) ? "missing" : "present") + " . UserID: " + PlayerPrefs.GetString("JANUSUserID"));
                Debug.Log("ClientID: " + LoginConfig.clientID);
                Debug.Log("Receipt: " + product.receipt);
            
                Core.AccessControl.SetFullCalendarExperienceUnlock();
                Core.AccessControl.SetLocalDeviceSuccessfullyPurchased();
                // Close flow and do work.
                ShowContinueToAdventView();
            }
        }
        
        private void SingletonSetup()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(this.gameObject);
            }
            else
            {
                _instance = this;
                DontDestroyOnLoad(this.gameObject);
                // Only the instance that becomes the singleton runs Initialize, so destroyed
                // duplicates never subscribe to the static store events.
                Initialize();
            }
        }

        public void RestorePurchases()
        {
            purchaseFlowStarted = true;
            iapStore.RestoreTransactions();
        }

        private void OnRestorePurchasesStarted()
        {
            ShowPleaseWaitView();
        }

        public void OnRestorePurchasesFinished(bool successful)
        {
            // The flag is cleared before a view is chosen; the restore views below do not check
            // it.
            purchaseFlowStarted = false;
            if (successful)
            {
                // A successful restore still shows "No purchases found" when the receipts hold no
                // Advent product, the same view as a failed restore.
                if (AdventIsPurchased)
                {
                    Core.AccessControl.SetFullCalendarExperienceUnlock();
                    ShowRestoreSuccessfulView();
                }
                else
                {
                    ShowRestoreFinishedButNoPurchasesView();
                }
            }
            else
            {
                ShowRestoreFinishedButNoPurchasesView();
            }
        }

        public void OnProductPurchased(Product product)
        {
            Debug.Log("OnProductPurchased()");

            SyncReceiptWithJanus(product);
        }

        private void SyncReceiptWithJanus(Product product, bool isRestorePurchase = false)
        {
            // The product number is the last dot-separated segment of the product id, e.g.
            // "a.b.advent" gives "advent"; the store-specific id fills the playfab item id
            // argument. Each call in this class leaves isRestorePurchase false, so the real local
            // price is posted.
            var split = IAPStore.adventProductId.Split(".");
            sync.PostPurchase(product, split[split.Length - 1], product.definition.storeSpecificId, isRestorePurchase);
        }

        private void OnPurchaseFailed(string productId)
        {
            purchaseFlowStarted = false;
            ShowPurchaseFailedView();
        }

		public void OnPurchaseSucceeded(Product purchasedProduct)
        {
            Core.AccessControl.SetFullCalendarExperienceUnlock();
            Core.AccessControl.SetLocalDeviceSuccessfullyPurchased();
            ShowContinueToAdventView();
        }

        public void OnContinueClicked()
        {
            Core.AccessControl.AdvanceAfterValidation();
        }

        public void CloseModal()
        {
            // This is called from the close button to close the mobile purchase flow modal.
            mobileFlowParent.SetActive(false);
        }

        public void ShowPleaseWaitView()
        {
            if (!purchaseFlowStarted)
            {
                return;
            }

            mobileFlowParent.SetActive(true);
            subheader.SetText("Advent Calendar");
            pleaseWaitText.SetActive(true);
            continueButton.SetActive(false);
            closeAfterFailButton.SetActive(false);
        }

        public void ShowContinueToAdventView()
        {
            Debug.Log("ShowContinueToAdventView() called");
            if (!purchaseFlowStarted)
            {
                return;
            }

            // Clearing the flag shows this view once per flow; a second success event, such as a
            // purchase callback followed by receipt validation, returns early.
            purchaseFlowStarted = false;
            mobileFlowParent.SetActive(true);
            subheader.SetText("Advent Calendar Purchased!");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(true);
            closeAfterFailButton.SetActive(false);
        }

        public void ShowPurchaseFailedView()
        {
            mobileFlowParent.SetActive(true);
            subheader.SetText("Purchase failed, please try again.");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(false);
            closeAfterFailButton.SetActive(true);
        }

        public void ShowRestoreFinishedButNoPurchasesView()
        {
            mobileFlowParent.SetActive(true);
            subheader.SetText("No purchases found.");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(false);
            closeAfterFailButton.SetActive(true);
        }

        public void ShowRestoreSuccessfulView()
        {
            mobileFlowParent.SetActive(true);
            subheader.SetText("Purchases restored successfully!");
            pleaseWaitText.SetActive(false);
            continueButton.SetActive(true);
            closeAfterFailButton.SetActive(false);
        }

        public void Purchase(string productId)
        {
            // An already unlocked device skips the store; the continue view then appears only if a
            // flow was already marked as started.
            if (Core.AccessControl.FullCalendarExperienceUnlocked())
            {
                ShowContinueToAdventView();
                return;
            }

            // The flag is set first because ShowPleaseWaitView returns without showing anything
            // while it is false.
            purchaseFlowStarted = true;
            ShowPleaseWaitView();

            iapStore.StartPurchase(productId);
        }

        public string GetPlayerCurrencyISO()
        {
            Debug.Log("GetPlayerCurrencyISO()");
            return iapStore.controller.products.WithID(IAPStore.adventProductId).metadata.isoCurrencyCode;
        }

        public string GetLocalPriceOfIAP(string productID)
        {
            if (iapStore == null)
                return string.Empty;
            
            // An empty string means the price is not known yet, either because the store has not
            // finished initializing or because the id is unknown.
            if (!iapStore.IsInitialized)
                return string.Empty;

            var iapProduct = iapStore.controller.products.WithID(productID);
            if (iapProduct == null)
            {
                Debug.LogWarning("Could not get local price. Product not found.");
                return string.Empty;
            }

            return iapProduct.metadata.localizedPriceString;
        }

    }
}
