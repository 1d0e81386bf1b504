/*
 * Sets the main-screen puzzle entry point to a locked or unlocked look by toggling the onboarding
 * play button, the overlay button's interactability and the overlay tint. MainScreenPuzzleLock
 * picks the mode from the current calendar day and the access check, unless lockOverride is set in
 * the Inspector.
 */
using UnityEngine;
using Advent.Core;
using UnityEngine.UI;

public class FreemiumCheck : MonoBehaviour
{
    /// <summary>
    /// Negative means no override; 1 forces LockMode; any other non-negative value returns early
    /// and leaves the current state unchanged.
    /// </summary>
    public int lockOverride = -1;
    public GameObject onboardingPlayGameButton;
    public Image ellipsisOverlayImage;
    public Button ellipsisOverlayButton;
    public Color ellipsisLockedOverlayColor;

    public void MainScreenPuzzleLock()
    {
        int currentDay = DateModel.instance.CurrentCalendarDay;
        bool lockedDueToIAP = AccessControl.FullCalendarExperienceUnlocked();

        if (lockOverride >= 0)
        {
            if (lockOverride == 1)
            {
                LockMode();
            }

            return;
        }

        // Locks when the access check returns false or the calendar day is below 1; unlocks only
        // when both conditions pass.
        if (!lockedDueToIAP || currentDay < 1)
        {
            LockMode();
        }
        else
        {
            UnlockMode();
        }
    }

    public void LockMode()
    {
        onboardingPlayGameButton.SetActive(false);
        ellipsisOverlayButton.interactable = false;
        ellipsisOverlayImage.color = ellipsisLockedOverlayColor;
    }

    public void UnlockMode()
    {
        onboardingPlayGameButton.SetActive(true);
        ellipsisOverlayButton.interactable = true;
        ellipsisOverlayImage.color = Color.clear;
    }
}
