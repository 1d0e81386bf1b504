/*
 * A settings tab label with hover and selected styling. Every instance listens for
 * "SettingsTabChanged". The tab whose tabNumber matches the event index bolds and highlights
 * itself, and all others reset. The selected flag keeps the highlight on a selected tab after the
 * pointer leaves.
 */
using Advent.Core;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class SettingsNavigationButtons : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Color highlightColor;
    [SerializeField] private int tabNumber;
    private bool selected = false;

    private void Awake()
    {
        EventManager.instance.AddEventListener("SettingsTabChanged", OnSettingTabChanged);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("SettingsTabChanged", OnSettingTabChanged);
    }

    #region Hover

    public void OnPointerEnter(PointerEventData pointerEventData)
    {
        text.color = highlightColor;
    }

    public void OnPointerExit(PointerEventData pointerEventData)
    {
        // A selected tab keeps its highlight when hover ends.
        if(selected)
        {
            return;
        }

        Reset();
    }

    #endregion

    #region Selection
    public void OnSelected()
    {
        selected = true;
        text.color = highlightColor;
        text.fontStyle = FontStyles.UpperCase | FontStyles.Bold;
    }

    private void OnSettingTabChanged(object e)
    {
        // A direct cast, so a payload of another type throws InvalidCastException.
        SettingsTabChangedEvent evt = (SettingsTabChangedEvent)e;
        if (tabNumber == evt.index)
        {
            OnSelected();
        }
        else
        {
            Reset();
        }
    }

    private void Reset()
    {
        selected = false;
        // The unselected style is black and uppercase without bold.
        text.color = Color.black;
        text.fontStyle = FontStyles.UpperCase;
    }

    #endregion
}
