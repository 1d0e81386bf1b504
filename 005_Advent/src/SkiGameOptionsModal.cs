/*
 * Shows a settings modal that picks one of three layouts by device type and lets the player toggle
 * whether the mobile control hints stay always visible. The toggle value lives in a static field
 * that is reread from player prefs on Start and on each showModal, so the stored value replaces
 * any in-memory change. Clicking the toggle flips the field, updates the two button sets, tells a
 * ControlsHint in the scene if one exists, and writes the new value back to prefs.
 */
using UnityEngine;
using Advent.Core;
using Advent.Core.Minigame;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class SkiGameOptionsModal : BasicModal
{
    public const string ALWAYS_DISPLAY_MOBILE_HINT_KEY = "SkiGame_AlwaysDisplay_MobileControls";

    private static bool alwaysDisplayMobileHint;

    /// <summary>
    /// Read only on handheld devices: true shows the partial mobile layout, false the full mobile
    /// one.
    /// </summary>
    public bool mobilePartialMode;
    public GameObject desktopModal;
    public GameObject mobilePartialModal;
    public GameObject mobileModal;
    public GameObject[] mobileControlButtonsActive;
    public GameObject[] mobileControlButtonsInactive;

    private void Start()
    {
        alwaysDisplayMobileHint = StorageInterface.Storage.GetBool(
            key: ALWAYS_DISPLAY_MOBILE_HINT_KEY,
            location: StorageInterface.LocationEventData.PLAYER_PREFS,
            defaultValue: false);
        DisplayToggleButtonState();
    }

    public override void showModal()
    {
        base.showModal();

        alwaysDisplayMobileHint = StorageInterface.Storage.GetBool(
            key: ALWAYS_DISPLAY_MOBILE_HINT_KEY,
            location: StorageInterface.LocationEventData.PLAYER_PREFS,
            defaultValue: false);
        DisplayToggleButtonState();
        // All three variants are hidden first, so only the one chosen below stays active even if
        // an earlier show left another one on.
        HideAllModalVariants();
        // Device type, not screen size, chooses the layout; every non-handheld type, including
        // unknown ones, gets the desktop variant.
        if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
        {
            mobilePartialModal.SetActive(mobilePartialMode);
            mobileModal.SetActive(!mobilePartialMode);
        }
        else
        {
            desktopModal.SetActive(true);
        }
    }

    public override void hideModal()
    {
        base.hideModal();

        HideAllModalVariants();
    }

    private void HideAllModalVariants()
    {
        desktopModal.SetActive(false);
        mobilePartialModal.SetActive(false);
        mobileModal.SetActive(false);
    }

    public void ToggleControls_Click()
    {
        alwaysDisplayMobileHint = !alwaysDisplayMobileHint;

        DisplayToggleButtonState();

		// The bool cast uses Unity's object truthiness, so a missing or destroyed ControlsHint is
		// skipped and the value is still saved.
		ControlsHint hint = FindObjectOfType<ControlsHint>();
		if ((bool)hint)
		{
			hint.ToggleMobileHintAlwaysVisible(alwaysDisplayMobileHint);
		}

		StorageInterface.Storage.SetBool(
			key: ALWAYS_DISPLAY_MOBILE_HINT_KEY,
			value: alwaysDisplayMobileHint,
			locations: StorageInterface.LocationEventData.PLAYER_PREFS
		);
    }

    /// <summary>
    /// The two arrays are mirror sets: with the hint always shown, the "active" objects are on and
    /// the "inactive" ones off, and the reverse otherwise.
    /// </summary>
    private void DisplayToggleButtonState()
    {
        if(alwaysDisplayMobileHint)
        {
            SetToggleButtonsToActive();
        }
        else
        {
            SetToggleButtonsToInactive();
		}
    }

    private void SetToggleButtonsToActive()
    {
        foreach(GameObject obj in mobileControlButtonsActive)
        {
            obj.SetActive(true);
        }

        foreach (GameObject obj in mobileControlButtonsInactive)
        {
            obj.SetActive(false);
        }
    }

    private void SetToggleButtonsToInactive()
    {
        foreach (GameObject obj in mobileControlButtonsActive)
        {
            obj.SetActive(false);
        }

        foreach (GameObject obj in mobileControlButtonsInactive)
        {
            obj.SetActive(true);
        }
    }
}
