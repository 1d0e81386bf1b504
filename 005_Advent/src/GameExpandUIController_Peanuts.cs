/*
 * Overrides the base Start so that confirming exit goes to the last hub, and cancelling either
 * modal does nothing instead of unpausing. It still subscribes to OnPausingAllowedChanged, which
 * the base OnDestroy removes.
 */
using Advent.Core;
using Advent.Utilities;
using UnityEngine;

public class GameExpandUIController_Peanuts : GameExpandUIController
{
    protected override void Start()
    {
        SkiGameController.OnPausingAllowedChanged += OnPausingAllowedChanged;

        if (exitModal)
        {
            exitModal.SetupModal(() => { SceneNavigator.GoToLastHub(); }, DoNothing);
        }
        if (restartModal)
        {
            restartModal.SetupModal(SkiGameController.instance.ResetGameWithFade, DoNothing);
        }
    }

    private void DoNothing()
    { }
}
