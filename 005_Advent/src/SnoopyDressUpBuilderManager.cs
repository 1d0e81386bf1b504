/*
 * Puts a chosen dress-up item on Snoopy and keeps one item per category, then adjusts the body
 * sprites: certain props swap the arm sprites and certain hats swap the head sprite. The item's
 * numeric suffix is checked against the two index tables to pick the alternate sprites.
 */
using Advent.Core;
using DG.Tweening;
using System;

using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Serialization;
using UnityEngine.UI;
using AdventCoreNamespace = Advent.Core;

public class SnoopyDressUpBuilderManager : BuilderManager
{
    public string TopToggleLayer = "Middleground";

    public override bool ToggleOrSelectOn(string category, string item, bool selectMode)
    {
        GameObject existingItem;
        string key;

        // An item already present in this category is either reselected or replaced.
        if (CurrentActiveTogglesContainsKey_CaseInsensitive(category, out existingItem, out key) == true)
        {
            // Picking the item already worn keeps it on instead of removing it. Returning early
            // also skips the arm and head updates, which already match that item.
            bool toggleOff = existingItem.name == item;

            if (toggleOff == false)
            {
                Destroy(existingItem);
                CurrentActiveToggles.Remove(key);
            }

            if (toggleOff == true)
            {
                // originally found a bug here where we would toggle off an item before Add Toggle was called.
                // so, meanwhile while you chose a new item, the item you clicked ON would be clicked OFF, and add its replacement, so you had an empty sprite
                /// this is NOT HOW ELSE BUILDERS BEHAVE
                return true;
            }
        }

        // Add user selected onto scene
        GameObject newItemToggled = TogglesHandler.AddToggle(category, item);
        // Only a created object is recorded as the category's active toggle.
        if (newItemToggled != null)
        {
            CurrentActiveToggles.Add(category, newItemToggled);
        }

        // The category name is matched in lowercase, but item names must contain the lowercase
        // prefix for the number to parse.
        if (category.ToLower() == "props")
        {
            int index = 0;
            // For example, prop19 parses to 19, which is in PropsWithOtherArm, so both arms switch
            // to their 02 sprites. prop3 changes only the left arm, and prop0 restores both 01
            // arms. An item whose remainder is not an integer leaves the arms unchanged.
            if (int.TryParse(item.Replace("prop", ""), out index) == true)
            {
                if (index != 0)
                {
                    ArmRenderer_Left.sprite = LeftArm02;
                    if (PropsWithOtherArm.Contains(index))
                    {
                        ArmRenderer_Right.sprite = RightArm02;
                    }
                    else
                    {
                        ArmRenderer_Right.sprite = RightArm01;
                    }
                }
                else
                {
                    ArmRenderer_Left.sprite = LeftArm01;
                    ArmRenderer_Right.sprite = RightArm01;
                }
            }
        }
        else if (category.ToLower() == "hats")
        {
            int index = 0;
            // For example, hat5 parses to 5, which is in HatsWithOtherHeads, so Head02 shows; any
            // other parsed number shows Head01.
            if (int.TryParse(item.Replace("hat", ""), out index) == true)
            {
                if (HatsWithOtherHeads.Contains(index))
                {
                    HeadRenderer.sprite = Head02;
                }
                else
                {
                    HeadRenderer.sprite = Head01;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Item numbers that need the alternate head sprite or the alternate right arm sprite.
    /// </summary>
    private int[] HatsWithOtherHeads = new int[] { 5, 16, 17, 20, 21, 36, 38 };
    private int[] PropsWithOtherArm = new int[] { 19, 26 };

    public SpriteRenderer HeadRenderer;
    public SpriteRenderer ArmRenderer_Left;
    public SpriteRenderer ArmRenderer_Right;

    public Sprite Head01;
    public Sprite Head02;
    public Sprite LeftArm01;
    public Sprite LeftArm02;
    public Sprite RightArm01;
    public Sprite RightArm02;
}
