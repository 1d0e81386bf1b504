/*
 * Checks which scenes are open on handheld and desktop, how purchase and unlock flags open the
 * full calendar, and that logging out wipes the account and unlock keys from PlayerPrefs. The
 * AppTest base is prepared through Hooks() in the constructor, so each test starts from that
 * setup.
 */
using Advent.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class AccessTests : AppTest
    {
        public AccessTests() => Hooks();

        [Fact]
        public void UnlockFlagsOpenLockedScenesOnHandheldsWhileDesktopIsAlwaysOpen()
        {
            // Before the device type is switched to Handheld, the locked scene opens; Homebase
            // stays open on handhelds even while locked.
            Assert.True(AccessControl.SceneTraversalFreemiumCheck("VideoScene"));
            SystemInfo.deviceType = DeviceType.Handheld;
            Assert.False(AccessControl.SceneTraversalFreemiumCheck("VideoScene"));
            Assert.True(AccessControl.SceneTraversalFreemiumCheck("Homebase"));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());

            AccessControl.SetLocalDeviceSuccessfullyPurchased();
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
            Assert.True(AccessControl.SceneTraversalFreemiumCheck("VideoScene"));
            // Clearing the purchase key to 0 shows that the separate unlock flag set next is
            // enough on its own to unlock the calendar.
            PlayerPrefs.SetInt(AccessControl.DEVICE_SUCCESSFULLY_PURCHASED_KEY, 0);
            AccessControl.SetFullCalendarExperienceUnlock();
            Assert.True(AccessControl.FullCalendarExperienceUnlocked());
        }

        [Fact]
        public void LogoutClearsTheAccountAndUnlockKeysAndRaisesLogoutSuccessful()
        {
            PlayerPrefs.SetString("JANUSUserID", "42");
            PlayerPrefs.SetString("OauthToken", "token");
            PlayerPrefs.SetInt("AnonUser", 1);
            AccessControl.SetFullCalendarExperienceUnlock();
            // Subscribing only to onLogoutSuccessful means the single recorded event asserted at
            // the end must be that logout event.
            Listen("onLogoutSuccessful");

            AccessControl.Logout();

            Assert.Equal("", PlayerPrefs.GetString("JANUSUserID"));
            Assert.Equal("", PlayerPrefs.GetString("OauthToken"));
            Assert.Equal(0, PlayerPrefs.GetInt("AnonUser"));
            Assert.False(AccessControl.FullCalendarExperienceUnlocked());
            Assert.True(AccessControl.JustLoggedOut);
            Assert.Single(Events);
        }
    }
}
