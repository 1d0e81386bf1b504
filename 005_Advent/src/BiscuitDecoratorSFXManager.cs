/*
 * Plays the biscuit decorator's sound effects, either from direct public calls by other components
 * or in response to global events named by the static strings below. Listeners are registered
 * while the component is enabled and removed when it is disabled. Every path ends in PlaySFX,
 * which skips unassigned clips and hands the rest to the shared SFX player.
 */
using UnityEngine;
using Advent.Core;
public class BiscuitDecoratorSFXManager : MonoBehaviour
{
    /// <summary>
    /// Event names that other components dispatch to request a sound; BISCUIT_CONFIRM_SFX is
    /// dispatched by the UI manager's return-to-level-select confirmation.
    /// </summary>
    public static string PLACEABLE_DROPPED_SFX = "BiscuitDecoratorPlaceableSFX";
    public static string REMOVED_ITEM_SFX = "BiscuitDecoratorRemoveItemSFX";
    public static string TOGGLE_SWAPPED_SFX = "BiscuitDecoratorToggleSFX";
    public static string BISCUIT_CONFIRM_SFX = "BiscuitDecoratorConfirmSFX";

    [Header("General SFX")]
    [SerializeField] AudioClip newGameSFX;
    [SerializeField] AudioClip loseGameSFX;
    [SerializeField] AudioClip winGameSFX;
    [SerializeField] AudioClip removedItemSFX;
    [SerializeField] AudioClip placeableSFX;
    [SerializeField] AudioClip confirmSFX;

    [Header("Toggle SFX")]
    [SerializeField] AudioClip frostingSFX;
    [SerializeField] AudioClip icingSFX;
    [SerializeField] AudioClip outlineSFX;

    [Header("Level Select SFX")]
    [SerializeField] AudioClip pageSwapSFX;
    [SerializeField] AudioClip levelSelectSFX;


    void OnEnable()
    {
        EventManager.instance.AddEventListener(PLACEABLE_DROPPED_SFX, PlayPlaceableSFX);
        EventManager.instance.AddEventListener(REMOVED_ITEM_SFX, PlayRemoveItemSFX);
        EventManager.instance.AddEventListener(TOGGLE_SWAPPED_SFX, PlayToggleSFX);
        EventManager.instance.AddEventListener(BISCUIT_CONFIRM_SFX, PlayRestartSFX);
    }
    private void OnDisable()
    {
        // Removes the same method groups registered in OnEnable, so re-enabling does not stack
        // duplicate handlers and a disabled object receives no calls.
        EventManager.instance.RemoveEventListener(PLACEABLE_DROPPED_SFX, PlayPlaceableSFX);
        EventManager.instance.RemoveEventListener(REMOVED_ITEM_SFX, PlayRemoveItemSFX);
        EventManager.instance.RemoveEventListener(TOGGLE_SWAPPED_SFX, PlayToggleSFX);
        EventManager.instance.RemoveEventListener(BISCUIT_CONFIRM_SFX, PlayRestartSFX);
    }

    public void PlayNewGameSFX()
    {
        PlaySFX(newGameSFX);
    }

    public void PlayLoseGameSFX()
    {
        PlaySFX(loseGameSFX);
    }

    public void PlayWinGameSFX()
    {
        PlaySFX(winGameSFX);
    }

    public void PlayPlaceableSFX(object e)
    {
        PlaySFX(placeableSFX);
    }

    public void PlayToggleSFX(object e)
    {
        // The event payload must be the toggle's name as a string; e.g. "Icing" plays icingSFX,
        // while any name not listed plays nothing.
        string toggle = (string)e;
        switch (toggle)
        {
            case "Frosting":
                PlaySFX(frostingSFX);
                break;
            case "Icing":
                PlaySFX(icingSFX);
                break;
            case "IcingOutline":
                PlaySFX(outlineSFX);
                break;
        }
    }

    public void PlayRemoveItemSFX(object e)
    {
        PlaySFX(removedItemSFX);
    }

    public void PlayPageSwapSFX()
    {
        PlaySFX(pageSwapSFX);
    }

    public void PlayLevelSelectSFX()
    {
        PlaySFX(levelSelectSFX);
    }

    public void PlayRestartSFX(object e)
    {
        PlaySFX(confirmSFX);
    }

    public void PlaySFX(AudioClip clip)
    {
        // Unassigned inspector slots are silently skipped; the clip's name is passed along as its
        // identifier.
        if (clip != null)
        {
            SFXPlayer.instance.PlaySFXInterruptable(clip, clip.name);
        }
    }
}
