/*
 * Onboarding hooks for SantaDrop: the dropper is disabled when onboarding is prepared and
 * re-enabled when it closes, each change applied after a 0.01 s coroutine wait. No step needs a
 * special rule.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;

namespace Advent.Games.SantaDrop
{

    public class SantaDropStepRules : StepRules
    {
        [SerializeField] private PieceDropper dropper;

        public override void ApplySpecialStepRule(int stepNumber)
        {
            // no special needed for this game
        }

        public override void CloseOnboarding()
        {
            StartCoroutine(ToggleDropperDelay(true));
        }

        public override void PrepareOnboarding()
        {
            StartCoroutine(ToggleDropperDelay(false));
        }

        private IEnumerator ToggleDropperDelay(bool show)
        {
            yield return new WaitForSeconds(.01f);
            dropper.SetEnabled(show);
        }
    }
}
