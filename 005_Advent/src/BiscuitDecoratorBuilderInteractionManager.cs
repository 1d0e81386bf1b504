/*
 * Biscuit-specific interaction layer over the builder. It drops the remembered ornament selection
 * whenever the design is cleared, either by the "ClearBuilderDesign" event or by the clear button.
 * It turns each toggle tap into a builder toggle, a tray-button update and a sound event.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class BiscuitDecoratorBuilderInteractionManager : BuilderInteractionManager
{
    protected void Start()
    {
        base.Start();

        EventManager.instance.AddEventListener("ClearBuilderDesign", ClearCurrentOrnament);
    }
    /// <summary>
    /// Requires trayHandler to be a BiscuitDecoratorBuilderTrayHandler; the cast below throws
    /// otherwise.
    /// </summary>
    public override void ClearButton(){
        base.ClearButton();
        ClearCurrentOrnament();
        ((BiscuitDecoratorBuilderTrayHandler)trayHandler).UnselectToggleButtons();
    }

    public void ClearCurrentOrnament(object e = null)
    {
        currentSelectedOrnament = null;
    }

    public override void ToggleTouched(string category, string item, GameObject tb)
    {
        isDirty = true;
        bool turnedOn = builderManager.ToggleOn(category, item);
        trayHandler.UpdateToggleTrayButton(turnedOn, category, tb);

        if(!turnedOn)
        {
            EventManager.instance.DispatchEvent(BiscuitDecoratorSFXManager.REMOVED_ITEM_SFX, null);
            return;
        }

        EventManager.instance.DispatchEvent(BiscuitDecoratorSFXManager.TOGGLE_SWAPPED_SFX, category);
    }
}
