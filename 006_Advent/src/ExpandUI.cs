using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Ensure that the given UI elements are explicitly linked in the appropriate fields.
/// This version has been made so that the button is the main source of control and not the panel.
/// </summary>

public class ExpandUI : MonoBehaviour
{
    public List<GameObject> buttonContainers;
    public bool isOpenOnStart;

    //Needed for seeing which button is currently open
    [SerializeField] private Image menuDotsIconImage;
    [SerializeField] private Sprite menuDotsIconSprite;
    [SerializeField] private Sprite menuDotsIconSelectedSprite;

    public bool IsOpen { get; private set; }

    public event Action<ExpandUI, bool> onExpandUIStateChanged;

    private void Awake()
    {
        // IsOpen starts false. With isOpenOnStart false no event fires; with true the event fires
        // once with true.
        forceExpandUI(isOpenOnStart);
    }

    //The one and only button triggered component.
    public void onClick()
    {
        // Toggles between open and closed.
        forceExpandUI(!IsOpen);
    }

    /// <summary>
    /// Force the UI to either open or close
    /// </summary>
    /// <param name="open">Open/Close UI</param>
    public void forceExpandUI(bool open)
    {
        bool wasOpen = IsOpen;
        IsOpen = open;

        // Containers and the icon are reapplied even when the state is unchanged.
        foreach (GameObject g in buttonContainers)
        {
            g.SetActive(IsOpen);
        }

        //Needed for seeing which button is currently open
        menuDotsIconImage.sprite = (open) ? menuDotsIconSelectedSprite : menuDotsIconSprite;

        // The event fires only on a real change, so repeated calls with the same value stay
        // silent.
        if(wasOpen != open)
        {
            onExpandUIStateChanged?.Invoke(this, IsOpen);
        }

    }
}
