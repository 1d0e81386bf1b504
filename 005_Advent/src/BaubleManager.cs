/*
 * Coordinates the bauble list with a shown/hidden preference saved in PlayerPrefs as 1 or 0. Awake
 * scales every bauble for desktop or mobile, hides them at once if the preference is off, and sets
 * the matching button icon. ToggleBaublesShownPreference flips the preference, swaps the icon and
 * fades each bauble in or out. ZoomBaubleToggle hides or restores baubles around zooming without
 * changing the saved value.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class BaubleManager : MonoBehaviour
{
    public List<Bauble> baubles;
    private const string PLAYERPREF_BAUBLES_SHOWN = "baubles_shown";
    /// <summary>
    /// Applied to x and y in Awake; z is kept at 1.
    /// </summary>
    public float mobileScale = .64f, desktopScale = .5f;
    public Image DesktopBaubleButtonIcon, MobileBaubleButtonIcon;
    public Sprite BaublesCurrentlyOnSprite, BaublesCurrentlyOffSprite;
    public bool IsZoomed;

    private void Awake()
    {
        bool shown = GetBaublesShownPreference();
        if (!DeviceUtils.isMobileDevice())
        {
            foreach (Bauble b in baubles)
            {
                b.transform.localScale = new Vector3(desktopScale, desktopScale, 1);
                if (!shown)
                {
                    // Fades to transparent over a hundredth of a second and then deactivates, so
                    // hidden baubles start invisible without a visible fade.
                    b.baubleInactiveInitial();
                }
            }
            if (DesktopBaubleButtonIcon == null)
                return;
            if (shown)
                DesktopBaubleButtonIcon.sprite = BaublesCurrentlyOnSprite;
            else
                DesktopBaubleButtonIcon.sprite = BaublesCurrentlyOffSprite;
        }
        else
        {
            foreach (Bauble b in baubles)
            {
                b.transform.localScale = new Vector3(mobileScale, mobileScale, 1);
                if (!shown)
                {
                    b.baubleInactiveInitial();
                }
            }
            if (MobileBaubleButtonIcon == null)
                return;
            if (shown)
                MobileBaubleButtonIcon.sprite = BaublesCurrentlyOnSprite;
            else
                MobileBaubleButtonIcon.sprite = BaublesCurrentlyOffSprite;
        }
    }

    private bool GetBaublesShownPreference()
    {
        // Defaults to 1, so a first launch with no saved key counts as shown; any stored value
        // other than 1 reads as hidden.
        int currentSound = 1;
        if (PlayerPrefs.HasKey(PLAYERPREF_BAUBLES_SHOWN))
        {
            currentSound = PlayerPrefs.GetInt(PLAYERPREF_BAUBLES_SHOWN);
        }
        return currentSound == 1;
    }
    public void ToggleBaublesShownPreference()
    {
        // Requires at least one bauble. The toggle is ignored while the first bauble is fading or
        // while the view is zoomed.
        if (baubles[0].IsAnimating)
            return;
        if (IsZoomed)
            return;
        bool state = !GetBaublesShownPreference();
        // Handheld devices update the mobile icon and all other devices update the desktop icon.
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            if (state)
                MobileBaubleButtonIcon.sprite = BaublesCurrentlyOnSprite;
            else
                MobileBaubleButtonIcon.sprite = BaublesCurrentlyOffSprite;
        }
        else
        {
            if (state)
                DesktopBaubleButtonIcon.sprite = BaublesCurrentlyOnSprite;
            else
                DesktopBaubleButtonIcon.sprite = BaublesCurrentlyOffSprite;
        }
        foreach (Bauble b in baubles)
        {
            if (state)
            {
                b.showBauble();
                // The same value is written once per bauble, so the preference is saved only when
                // the list is non-empty.
                PlayerPrefs.SetInt(PLAYERPREF_BAUBLES_SHOWN, 1);
            }
            else
            {
                b.hideBauble();
                PlayerPrefs.SetInt(PLAYERPREF_BAUBLES_SHOWN, 0);
            }
        }
    }
    public void ZoomBaubleToggle()
    {
        // This is the inverse of the saved preference, so it is true when the baubles are
        // currently set to hidden.
        bool state = !GetBaublesShownPreference();
        foreach (Bauble b in baubles)
        {
            // When zoomed, every bauble is deactivated at once. When not zoomed, baubles are
            // reactivated without a fade, but only if the saved preference is shown.
            if (IsZoomed)
                b.baubleInactive();
            else if (!state)
                b.baubleActive();
        }
    }
}
