/*
 * Tests the handheld in-app purchase flow end to end. Each test builds objects with Make, assigns
 * named fields with Set and advances the engine with frames or RunUntil. It then checks subheader
 * text, PlayerPrefs, AccessControl, recorded events and server requests. Store builds the purchase
 * flow and buy button that most tests share, Upsell adds the upsell modal with its activation
 * page, and SignedIn seeds a server account. A purchase fails unless StandIn.Store.Pay was called
 * for the product first, so each test picks failure or success by whether it pays before clicking
 * buy.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.IAP;
using Advent.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class PurchaseTests : AppTest
    {
        /// <summary>
        /// Store fills these, and tests that skip Store leave them null.
        /// </summary>
        IAP iap;
        TextMeshProUGUI subheader, buyLabel;
        Button buy;

        /// <summary>A handheld with the purchase flow (as the scene holds it) and a buy button.</summary>
        void Store()
        {
            Hooks();
            // The device type is set to Handheld before Build runs, because
            // ThePurchaseFlowIsOnlyForHandhelds shows that an IAP built without it is gone after
            // one frame.
            SystemInfo.deviceType = DeviceType.Handheld;
            Engine.Build(() =>
            {
                iap = Make<IAP>("IAP");
                iap.gameObject.AddComponent<ReceiptSync>();
                iap.mobileFlowParent = Make<RectTransform>("Purchase Flow").gameObject;
                // The flow parent starts inactive, and its children become the wait text, continue
                // and close-after-failure objects named in the loop.
                iap.mobileFlowParent.SetActive(false);
                foreach (string f in new[] { "pleaseWaitText", "continueButton", "closeAfterFailButton" }) Set(iap, f, Make<RectTransform>(f, iap.mobileFlowParent.transform).gameObject);
                Set(iap, "subheader", subheader = Make<TextMeshProUGUI>("Subheader", iap.mobileFlowParent.transform));
                buy = Make<Button>("Buy");
                // buyLabel is the label handed to BuyAdventUnlockButton, and the first test
                // expects it to read "Buy now for $4.99".
                Set(buy.gameObject.AddComponent<BuyAdventUnlockButton>(), "buttonLabel", buyLabel = Make<TextMeshProUGUI>("Label", buy));
            });
            // Two frames after building let the new components initialise before a test reads text
            // or clicks.
            Engine.RunFrames(2);
        }

        /// <summary>The upsell modal with its activation page.</summary>
        static UpsellManager Upsell(Component parent) => Engine.Build(() =>
        {
            var upsell = Make<UpsellManager>("Upsell Manager", parent);
            Set(upsell, "upsellScreen", Make<RectTransform>("Screen", upsell).gameObject);
            var activate = Make<HavingTroublePage>("Activate", upsell);
            Set(activate, "canvasGroup", activate.gameObject.AddComponent<CanvasGroup>());
            var error = Make<LoginUIErrorMessage>("Error", activate);
            Set(error, "text", Make<TextMeshProUGUI>("Text", error));
            Set(error, "errorLayoutElement", error.gameObject.AddComponent<LayoutElement>());
            Set(activate, "generalError", error);
            Set(activate, "submitButton", Make<Button>("Submit", activate));
            Set(upsell, "activateScreen", activate);
            return upsell;
        });

        LocalServer.Account SignedIn()
        {
            // Returns the account so tests can inspect the requests and purchases the server
            // recorded for it.
            var account = Server.AddAccount("sally@example.com", "Passw0rd!");
            // The token and user id go into PlayerPrefs under "OauthToken" and "JANUSUserID",
            // which is how the code under test finds a signed-in user.
            PlayerPrefs.SetString("OauthToken", Server.TokenFor(account));
            PlayerPrefs.SetString("JANUSUserID", account.Id);
            return account;
        }

        [Fact]
        public void BuyingIsUnpaidByDefaultSoItFailsAndReportsTheFailure()
        {
            Store();
            // Listen records "PurchaseFailed" events, and Events.Single below requires exactly one
            // of them to be raised.
            Listen("PurchaseFailed");
            Assert.Equal("Buy now for $4.99", buyLabel.text);
            Click(buy);
            // Right after the click the subheader still shows its plain heading, and the failure
            // text appears only after two more frames.
            Assert.Equal("Advent Calendar", subheader.text);
            Engine.RunFrames(2);
            Assert.Equal("Purchase failed, please try again.", subheader.text);
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            var data = (Dictionary<string, object>)Events.Single().data;
            // Pay was never called, so the event data gives "PaymentDeclined" as the failure
            // reason along with the product id.
            Assert.Equal((IAPStore.adventProductId, "PaymentDeclined"), ((string)data["productId"], (string)data["failureReason"]));
        }

        [Fact]
        public void APaidPurchaseUnlocksSyncsTheReceiptClosesTheUpsellAndContinues()
        {
            var account = SignedIn();
            Store();
            var upsellParent = Make<RectTransform>("Upsell");
            Upsell(upsellParent);
            Engine.RunFrames(1);

            // Paying before the click makes the same click that fails in the first test succeed
            // here.
            StandIn.Store.Pay(IAPStore.adventProductId);
            Click(buy);
            Engine.RunFrames(2);
            Assert.Equal("Advent Calendar Purchased!", subheader.text);
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
            Assert.Equal(1, PlayerPrefs.GetInt(AccessControl.DEVICE_SUCCESSFULLY_PURCHASED_KEY));
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // purchase destroyed the upsell parent.
            Assert.True(upsellParent == null);

            // The receipt sync is asynchronous, so RunUntil keeps advancing until the server has
            // seen a POST to this account's gift-activations path.
            Assert.True(Engine.RunUntil(() => Server.Requests.Any(r => r == "POST /simple/user/" + account.Id + "/gift-activations")));
            var purchase = account.Purchases.Single();
            // The stored purchase carries the product number, the currency and the product id as
            // the receipt value.
            Assert.Equal(("3561073", "USD", IAPStore.adventProductId), (purchase["product_number"], purchase["currency"], purchase["appstore_receipt"]));

            // Scene registers the main scene so that OnContinueClicked has a target and ArriveAt
            // can confirm the move.
            Scene(SceneNavigator.mainScene.sceneName);
            iap.OnContinueClicked();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }

        [Fact]
        public void RestoreFindsAPaidPurchaseOrReportsNone()
        {
            Store();
            // The same IAP instance restores twice, first with nothing paid and then after Pay, so
            // each restore reads the current paid state.
            iap.RestorePurchases();
            Assert.True(Engine.RunUntil(() => subheader.text == "No purchases found."));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());

            StandIn.Store.Pay(IAPStore.adventProductId);
            iap.RestorePurchases();
            Assert.True(Engine.RunUntil(() => subheader.text == "Purchases restored successfully!"));
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void ThePurchaseFlowIsOnlyForHandhelds()
        {
            // Hooks alone, with no Handheld device type, so the IAP removes itself within a frame
            // and Instance stays null.
            Hooks();
            var desktop = Make<IAP>("IAP");
            Engine.RunFrames(1);
            Assert.True(desktop == null);
            Assert.Null(IAP.Instance);
        }

        [Fact]
        public void UpsellItemsHideAfterAPurchaseAndTheMobileUpsellButtonOpensTheUpsell()
        {
            Store();
            var listener = Make<IAPSceneListener>("Listener");
            var item = Make<RectTransform>("Buy Banner").gameObject;
            listener.UpsellSceneItems = new List<GameObject> { item };
            var upsellButton = Make<MobileUpsellButton>("Upsell Button");
            // The upsell button instantiates this prefab, which is why the test looks for the
            // "(Clone)" name.
            upsellButton.UpsellPrefab = Engine.MakePrefab("Upsell Modal");
            Engine.RunFrames(1);
            upsellButton.onClick();
            Assert.NotNull(GameObject.Find("Upsell Modal(Clone)"));

            StandIn.Store.Pay(IAPStore.adventProductId);
            Click(buy);
            Engine.RunFrames(2);
            // After a paid purchase the listener deactivates every object in UpsellSceneItems.
            Assert.False(item.activeSelf);
        }

        [Fact]
        public void TheMobileUpsellButtonAndRestoreButtonHideOnDesktop()
        {
            // Without Hooks or the handheld setup, both buttons deactivate themselves after one
            // frame.
            var upsellButton = Make<MobileUpsellButton>("Upsell Button");
            var restore = Make<RestoreButton>("Restore");
            Engine.RunFrames(1);
            Assert.False(upsellButton.gameObject.activeSelf);
            Assert.False(restore.gameObject.activeSelf);
        }

        [Fact]
        public void TheUpsellRefusesAGiftCodeAndChecksTheAccountAgainInVain()
        {
            // The account is signed in but nothing is paid, so checking the account again cannot
            // unlock anything.
            SignedIn();
            var upsell = Upsell(Make<RectTransform>("Upsell"));
            var error = Get<LoginUIErrorMessage>(Get<LoginPage>(upsell, "activateScreen"), "generalError");
            upsell.CheckAgainMobileButton = Make<Button>("Check", upsell);
            upsell.CheckAgainMobileButtonText = Make<TextMeshProUGUI>("Text", upsell.CheckAgainMobileButton);
            upsell.MobileCheckAgainFailure = Make<LoginUIErrorMessage>("Failure", upsell);
            Set(upsell.MobileCheckAgainFailure, "text", Make<TextMeshProUGUI>("Text", upsell.MobileCheckAgainFailure));
            Set(upsell.MobileCheckAgainFailure, "errorLayoutElement", upsell.MobileCheckAgainFailure.gameObject.AddComponent<LayoutElement>());
            Engine.RunFrames(2);

            // The server refuses this code, and the general error turns active with the generic
            // invalid-information text.
            upsell.Activate("DG-NOT-A-CODE");
            Assert.True(Engine.RunUntil(() => error.gameObject.activeSelf));
            Assert.Equal("Some required information is either missing or invalid. Please try again.", Get<TextMeshProUGUI>(error, "text").text);

            upsell.CheckAgainMobile();
            // The button text switches to "Checking..." at once and returns to "Check my account"
            // when the check fails.
            Assert.Equal("Checking...", upsell.CheckAgainMobileButtonText.text);
            Assert.True(Engine.RunUntil(() => upsell.MobileCheckAgainFailure.gameObject.activeSelf));
            Assert.Equal("Check my account", upsell.CheckAgainMobileButtonText.text);
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void FreemiumCheckLocksThePuzzleUntilTheCalendarIsUnlocked()
        {
            Hooks();
            // The date overrides fix the clock, so the lock decision does not depend on when the
            // test runs.
            DateModel.instance.setOverrides(2026, 12, 4, 12, 0, 0);
            var check = Make<FreemiumCheck>("Freemium");
            check.onboardingPlayGameButton = Make<RectTransform>("Play").gameObject;
            check.ellipsisOverlayImage = Make<Image>("Overlay");
            check.ellipsisOverlayButton = Make<Button>("Ellipsis");
            check.ellipsisLockedOverlayColor = Color.black;
            // MainScreenPuzzleLock runs once while locked and once after the unlock, so the same
            // call hides or shows the play button based on AccessControl.
            check.MainScreenPuzzleLock();
            Assert.False(check.onboardingPlayGameButton.activeSelf);
            Assert.False(check.ellipsisOverlayButton.interactable);

            AccessControl.SetFullCalendarExperienceUnlock();
            check.MainScreenPuzzleLock();
            Assert.True(check.onboardingPlayGameButton.activeSelf);
            Assert.Equal(Color.clear, check.ellipsisOverlayImage.color);
        }
    }
}
