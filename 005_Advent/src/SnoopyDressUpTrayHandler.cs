/*
 * Dress-up tray handling. Each toggle button's click plays the next clip from a rotating audio
 * list and reports the toggle to the interaction manager. The handler clears every tray's
 * selection highlights before marking the touched button, and a button's first child is its
 * highlight.
 */
using Advent.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SnoopyDressUpTrayHandler : KiteBuilderTrayHandler
{
    public List<AudioClip> audioClips = new List<AudioClip>();
    int lastClipIndex = 0;

    public override GameObject AddToggleTrayButton(int i, string path, string spriteNameTemplate, string category, List<string> togglesToTurnOn, GameObject menuContentGameObject, bool resourcePathIsSpriteSheet = false)
    {
        string sprName = spriteNameTemplate + i;
        // A missing icon sprite means no button is made, so the caller gets null for that index.
        Sprite spr = LoadIconSprite(path, sprName, resourcePathIsSpriteSheet);

        if (spr == null)
        {
            return null;
        }

        GameObject placeableButtonToAdd = Instantiate(TrayButtonPrefab);
        placeableButtonToAdd.GetComponent<Image>().sprite = spr;
        placeableButtonToAdd.GetComponent<Button>().onClick.AddListener(() =>
        {
            PlayTrayAudio();
            // itemStr is read at click time; it is set below, before any click can happen.
            builderInteractionManager.ToggleTouched(category, placeableButtonToAdd.GetComponent<TrayButton>().itemStr, placeableButtonToAdd);
        });

        placeableButtonToAdd.GetComponent<TrayButton>().itemStr = sprName;
        placeableButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);

        // Items already active in the builder start with their highlight child shown.
        if (togglesToTurnOn.Contains(sprName))
        {
            HelperChildren.GetChildren(placeableButtonToAdd)[0].SetActive(true);
        }

        return placeableButtonToAdd;
    }

    public void PlayTrayAudio()
    {
        // Plays clips in list order, one per click, and skips null entries while still advancing.
        // With 3 clips, the index goes 0, 1, 2 and wraps back to 0 on the fourth click.
        if (lastClipIndex < audioClips.Count)
        {
            if (audioClips[lastClipIndex] != null)
            {
                SFXPlayer.instance.PlayOneShot(audioClips[lastClipIndex]);
            }
        }
        lastClipIndex++;

        if (lastClipIndex >= audioClips.Count)
        {
            lastClipIndex = 0;
        }
    }

    public override void UnselectAllToggleButtons()
    {
        string[] categories = categoryToggleButtons.Keys.ToArray();

        foreach (BuilderTrayHandler.BuilderMenuTray tray in menuTrays)
        {
            foreach (GameObject content in HelperChildren.GetChildren(tray.menuObject))
            {
                // Skips the tray's close and arrow children. Every other child is followed down
                // its first child twice to reach the item buttons, and each button's first child,
                // its highlight, is hidden.
                if (!content.name.Contains("Close") && !content.name.Contains("Arrow"))
                {
                    foreach (GameObject tintHSL in HelperChildren.GetChildren(HelperChildren.GetChildren(HelperChildren.GetChildren(content)[0])[0]))
                    {
                        HelperChildren.GetChildren(tintHSL)[0].SetActive(false);
                    }
                }
            }
        }
    }

    public override void UpdateToggleTrayButton(bool showButtonOn, string category, GameObject tb)
    {
        // Clearing every highlight first also covers buttons in other trays, not only this
        // category's previous button.
        UnselectAllToggleButtons();

        if (showButtonOn)
        {
            if (categoryToggleButtons.ContainsKey(category) && categoryToggleButtons[category] != null)
            {
                HelperChildren.GetChildren(categoryToggleButtons[category])[0].SetActive(false);
            }
            // Records the newly selected button as the category's current button, replacing any
            // earlier one.
            categoryToggleButtons[category] = tb;
        }

        // When showButtonOn is false, all highlights stay cleared and the category's recorded
        // button is left unchanged.
        if (showButtonOn)
        {
            HelperChildren.GetChildren(tb)[0].SetActive(showButtonOn);
        }
    }
}
