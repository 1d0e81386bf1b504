/*
 * Wraps Unity IAP for a single non-consumable product. The constructor registers the product and
 * starts initialization. OnInitialized then stores the controller and extensions, builds a receipt
 * validator for Google Play and Apple stores, sets the initialized flag and dispatches
 * IAPInitializedEvent. StartPurchase hands off to the store, and the store reports back through
 * ProcessPurchase or OnPurchaseFailed. These check receipts and raise the static purchase events
 * that UI classes subscribe to, while RestoreTransactions goes through the Apple extension and
 * reports through the restore events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;


    public class IAPStore : IDetailedStoreListener
    {
        /// <summary>
        /// Null until OnInitialized runs, so ProductWasPurchased and StartPurchase need
        /// initialization to have finished first.
        /// </summary>
        public IStoreController controller;
        IExtensionProvider extensions;
        /// <summary>
        /// Stays null when the current store is neither Google Play nor an Apple store;
        /// IsPurchaseValid uses it only under that same store check.
        /// </summary>
        CrossPlatformValidator validator;

        bool initialized;

        public bool IsInitialized
        {
            get { return initialized; }
        }

        public bool ProductWasPurchased(string productId)
        {
            // AppReceiptHasProduct always returns false, so the result comes from the product's
            // hasReceipt alone.
            return controller.products.WithID(productId).hasReceipt || AppReceiptHasProduct(productId);
        }

        public IAPStore()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProduct(adventProductId, ProductType.NonConsumable);

            // Initialization completes asynchronously, calling back OnInitialized or
            // OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;

            InitializeValidator();
            // The flag is set and the event dispatched only after the validator step, so listeners
            // receive a store that is ready.
            this.initialized = true;
            
            Advent.Core.EventManager.instance.DispatchEvent(IAPInitializedEvent, null);
        }

        private void InitializeValidator()
        {
            if (IsCurrentStoreSupportedByValidator())
            {
                var tangle = AppleTangle.Data();

                // The validator checks receipts against the Google Play and Apple tangle data and
                // against this app's bundle identifier.
                validator = new CrossPlatformValidator(GooglePlayTangle.Data(), tangle, Application.identifier);
            }
            else
            {
                WarnInvalidStore(StandardPurchasingModule.Instance().appStore);
            }
        }

        public void WarnInvalidStore(AppStore currentAppStore)
        {
            var warning = $"[IAP Listener] The cross-platform validator is not implemented for the currently selected store: {currentAppStore}. \n" +
                "Build the project for Android, iOS, macOS, or tvOS and use the Google Play Store or Apple App Store. See README for more information.";
        }
        
        /// <summary>
        /// The single product ID registered with the store and compared against in ProcessPurchase.
        /// </summary>
        public static string adventProductId = "com.jalvovio.advent.peanuts.2025.general.products.3561073";

        public void StartPurchase(string product)
        {
            controller.InitiatePurchase(product);
        }  

        public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error, string message)
        {
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        /// <summary>
        /// Raised on a valid purchase of the registered product, and also for pending or duplicate
        /// purchase failures.
        /// </summary>
        public static event Action<Product> purchaseSucceededEvent;

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            string productID = product.definition.id;

            // An invalid receipt still returns Complete, so the store treats the transaction as
            // finished while no success event is raised.
            if (!IsPurchaseValid(product))
            {
                Debug.LogWarning($"ProcessPurchase: FAIL. Invalid receipt for product: '{productID}'");
                return PurchaseProcessingResult.Complete;
            }

            // Ordinal comparison: only an exact match of the registered ID raises
            // purchaseSucceededEvent, but ValidateReceipt below runs for any purchase that passed
            // the receipt check.
            if (string.Equals(productID, adventProductId, StringComparison.Ordinal))
            {
                Debug.Log($"ProcessPurchase: PASS. Product: '{productID}'");

                purchaseSucceededEvent?.Invoke(product);
            }

            // Validate receipt
            ValidateReceipt(product);
            
            Debug.Log($"[IAP Listener] PurchaseProcessingResult.Complete for {productID}");
            return PurchaseProcessingResult.Complete;
        }

        public static event Action<Product> receiptValidationPurchaseEvent;


        /// <summary>
        /// Validates again with a newly built validator, and raises receiptValidationPurchaseEvent
        /// only when the receipt is non-empty and either passes or comes from a store the validator
        /// does not support.
        /// </summary>
        private void ValidateReceipt(Product product)
        {
            string receipt = product.receipt;

            if (string.IsNullOrEmpty(receipt))
            {
                Debug.LogWarning("No receipt found for validation.");
                return;
            }

            // On other stores validation is skipped and the event is raised without it.
            if (IsCurrentStoreSupportedByValidator())
            {
                CrossPlatformValidator validator = new CrossPlatformValidator(
                    GooglePlayTangle.Data(), 
                    AppleTangle.Data(), 
                    Application.identifier
                );

                try
                {
                    IPurchaseReceipt[] validatedReceipts = validator.Validate(receipt);

                    Debug.Log("Receipt validation successful.");
                    // Validate can return several receipts, and the product and transaction IDs of
                    // each one are logged.
                    foreach (IPurchaseReceipt receiptItem in validatedReceipts)
                    {
                        Debug.Log($"Product ID: {receiptItem.productID}, Transaction ID: {receiptItem.transactionID}");
                    }
                }
                catch (IAPSecurityException ex)
                {
                    Debug.LogError($"Receipt validation failed: {ex.Message}");
                    return;
                }
            }

            receiptValidationPurchaseEvent?.Invoke(product);
        }

        /// <summary>
        /// Returns false only when validation throws IAPSecurityException; stores without validator
        /// support always pass.
        /// </summary>
        private bool IsPurchaseValid(Product product)
        {
            if (IsCurrentStoreSupportedByValidator())
            {
                try
                {
                    var result = validator.Validate(product.receipt);
                    LogReceipts(result);
                }
                catch (IAPSecurityException reason)
                {
                    Debug.Log(string.Format("Invalid receipt: {0}", reason));
                    return false;
                }
            }

            return true;
        }
        private static bool IsCurrentStoreSupportedByValidator()
        {
            return IsGooglePlayStoreSelected() || IsAppleAppStoreSelected();
        }

        private static bool IsGooglePlayStoreSelected()
        {
            var currentAppStore = StandardPurchasingModule.Instance().appStore;
            return currentAppStore == AppStore.GooglePlay;
        }

        private static bool IsAppleAppStoreSelected()
        {
            var currentAppStore = StandardPurchasingModule.Instance().appStore;
            // The Mac App Store counts as Apple, so macOS builds also use the validator.
            return currentAppStore == AppStore.AppleAppStore || currentAppStore == AppStore.MacAppStore;
        }

        private static void LogReceipts(IEnumerable<IPurchaseReceipt> receipts)
        {
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt receipt in receipts)
            {
                LogReceipt(receipt);
            }
        }

        /// <summary>
        /// For each Apple receipt, starts a new purchase of its product ID; receipts from other
        /// stores are skipped.
        /// </summary>
        private void RestoreFromReceipts(IEnumerable<IPurchaseReceipt> receipts)
        {
            Debug.Log("[IAP] Restoring from receipts.");
            foreach (IPurchaseReceipt receipt in receipts)
            {
                if (receipt is AppleInAppPurchaseReceipt)
                {
                    StartPurchase(receipt.productID);
                }
            }
        }

        /// <summary>
        /// Logs the common receipt fields, then the extra fields of whichever store-specific
        /// receipt type it turns out to be.
        /// </summary>
        private static void LogReceipt(IPurchaseReceipt receipt)
        {
            Debug.Log($"Product ID: {receipt.productID}\n" +
                        $"Purchase Date: {receipt.purchaseDate}\n" +
                        $"Transaction ID: {receipt.transactionID}");

            var googleReceipt = receipt as GooglePlayReceipt;
            if (null != googleReceipt)
            {
                Debug.Log($"Purchase State: {googleReceipt.purchaseState}\n" +
                    $"Purchase Token: {googleReceipt.purchaseToken}");
            }

            var appleReceipt = receipt as AppleInAppPurchaseReceipt;
            if (null != appleReceipt)
            {
                Debug.Log($"Original Transaction ID: {appleReceipt.originalTransactionIdentifier}\n" +
                    $"Subscription Expiration Date: {appleReceipt.subscriptionExpirationDate}\n" +
                    $"Cancellation Date: {appleReceipt.cancellationDate}\n" +

                    $"Quantity: {appleReceipt.quantity}");
            }
        }

        public static event Action<string> purchaseFailedEvent;

        public void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription)
        {
            LogPurchaseFailedAnalytics(product, failureDescription);

            Debug.Log($"[IAP Listener] Purchase failed - Product: '{product.definition.id}'," +
                $" Purchase failure reason: {failureDescription.reason}," +
                $" Purchase failure details: {failureDescription.message}");

            // A pending or duplicate transaction is reported as a success, so listeners close the
            // upsell just as they do for a real purchase.
            if (failureDescription.reason == PurchaseFailureReason.ExistingPurchasePending || 
                failureDescription.reason == PurchaseFailureReason.DuplicateTransaction)
            {
                purchaseSucceededEvent?.Invoke(product);
                return;
            }
            
            // Any other reason raises purchaseFailedEvent with the product ID.
            purchaseFailedEvent.Invoke(product.definition.id);
        }
    
        /// <summary>
        /// Caps the reason and the details at 100 characters each before dispatching the
        /// PurchaseFailed event: a 130-character message is cut to its first 100, while a
        /// 40-character one passes unchanged.
        /// </summary>
        private void LogPurchaseFailedAnalytics(Product product, PurchaseFailureDescription failureDescription)
        {
            // Trim down the strings if needed
            int maxLength = 100;

            // Convert enum to string
            string failureReasonString = failureDescription.reason.ToString();
            string failureDetailsString = failureDescription.message;

            // Truncate the strings if they exceed the max length
            if (failureReasonString.Length > maxLength)
            {
                failureReasonString = failureReasonString.Substring(0, maxLength);
            }

            if (failureDetailsString.Length > maxLength)
            {
                failureDetailsString = failureDetailsString.Substring(0, maxLength);
            }

            // Create the dictionary with the truncated values
            Dictionary<string, object> purchaseData = new Dictionary<string, object>
            {
                { "productId", product.definition.id },
                { "failureReason", failureReasonString },
                { "failureDetails", failureDetailsString },
            };

            // Log the purchase event
            Advent.Core.EventManager.instance.DispatchEvent("PurchaseFailed", purchaseData);
        }

        public static event Action restoreTransactionsStartedEvent;
        public static event Action<bool> restoreTransactionsFinishedEvent;

        /// <summary>
        /// Raises the started event first, then asks the Apple extension to restore;
        /// OnTransactionsRestored later raises the finished event with the success flag.
        /// </summary>
        public void RestoreTransactions()
        {
            restoreTransactionsStartedEvent?.Invoke();
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions(OnTransactionsRestored);
        }

        private void RefreshAppReceipt()
        {
        }

        void OnTransactionsRestored(bool success, string msg)
        {
            restoreTransactionsFinishedEvent?.Invoke(success);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
        }

        public bool AppReceiptHasProduct(string productId)
        {
            return false;
        }

        /// <summary>
        /// Event name dispatched through EventManager with a null payload once initialization
        /// completes.
        /// </summary>
        public static string IAPInitializedEvent = "IAP.Initialized";
    }
