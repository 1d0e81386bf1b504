/*
 * Radio-style highlight buttons. Every instance with the same groupID is kept in a static set
 * shared by all instances. Selecting one hides the highlight of every member of its group before
 * showing its own. Buttons register in Awake and leave their group in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighlightButton: MonoBehaviour
{
    /// <summary>
    /// Static, so groups outlive any one scene and rely on OnDestroy to drop destroyed buttons.
    /// </summary>
    public static Dictionary<string, HashSet<HighlightButton>> buttonGroups = new Dictionary<string, HashSet<HighlightButton>>();

    public string groupID;

    public Image highlight;
    public Button button;
    public bool startHighlighted;
    protected bool isHighlighted;

    protected virtual void Awake()
    {
        // The initial state is applied before registration, so isHighlighted matches the highlight
        // image from the start.
        if (startHighlighted)
        {
            Highlight();
        }
        else
        {
            UnHighlight();
        }

        RegisterToButtonGroup();
    }

    protected virtual void OnDestroy()
    {
        UnregisterFromButtonGroup();
    }
    
    protected void RegisterToButtonGroup()
    {
        // Ignore empty IDs
        if (string.IsNullOrWhiteSpace(groupID)) return;

        if (!buttonGroups.ContainsKey(groupID))
        {
            buttonGroups[groupID] = new HashSet<HighlightButton>();
        }
        // The HashSet ignores repeated registration of the same button.
        buttonGroups[groupID].Add(this);
    }

    protected void UnregisterFromButtonGroup()
    {
        if (string.IsNullOrWhiteSpace(groupID)) return;

        if (buttonGroups.ContainsKey(groupID))
        {
            buttonGroups[groupID].Remove(this);
        }
    }

    public void Highlight()
    {
        highlight.gameObject.SetActive(true);
        isHighlighted = true;
    }

    public void UnHighlight()
    {
        highlight.gameObject.SetActive(false);
        isHighlighted = false;
    }

    public void SelectHighlight()
    {
        UnHighlightAllInGroup();
        Highlight();
    }

    public void UnHighlightAllInGroup() 
    {
        // A button without a group only highlights itself on selection.
        if (string.IsNullOrWhiteSpace(groupID)) return;

        foreach (HighlightButton b in buttonGroups[groupID])
        {
            b.UnHighlight();
        }
    }

    public virtual void OnClick()
    {
        SelectHighlight();
    }
}
