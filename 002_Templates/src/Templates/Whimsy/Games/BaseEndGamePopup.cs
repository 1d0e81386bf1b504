/*
 * Shows an end-of-game popup. It activates the popup, plays the sound effect named in its
 * animation DTO, and runs a coroutine that fades a CanvasGroup in after a delay. Subclasses supply
 * both the DTO and the animation object, and the animation reads its timings from the DTO it
 * holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Templates.Whimsy.Games.Puzzle;

namespace Templates.Whimsy.Games
{
    public abstract class BaseEndGamePopup<X> : BasePopup<X> where  X : BasePopupDTO
    {
        protected abstract BaseEndGameAnimationDTO GameEndAnimationDTO { get; }
        protected abstract BaseEndGameAnimation GameEndAnimation { get; }


        public override void Show()
        {
            // Activation must come first because Unity cannot start a coroutine on an inactive
            // GameObject, so StartCoroutine below would fail while the popup is hidden.
            base.Show();
            ShowEndGameAnimation(GameEndAnimationDTO, GameEndAnimation);
        }

        protected void ShowEndGameAnimation(BaseEndGameAnimationDTO dto, BaseEndGameAnimation endAnimation)
        {
            SoundEffectsComponent.PlayEffect(dto.SoundEffect);
            StartCoroutine(endAnimation.ShowAnimation());
        }

        [Serializable]
        protected class BaseEndGameAnimationDTO
        {
            public SoundEffect SoundEffect;
            public CanvasGroup CanvasGroup;
            public float WaitDelay = 1f;
            public float FadeDuration = 1f;
        }

        protected abstract class BaseEndGameAnimation
        {
            protected abstract BaseEndGameAnimationDTO AnimationDTO { get; }

            public virtual IEnumerator ShowAnimation()
            {
                AnimationDTO.CanvasGroup.gameObject.SetActive(true);
                AnimationDTO.CanvasGroup.alpha = 0f;
                // With the default 1 s delay and 1 s fade, the panel stays invisible for 1 s and
                // is fully shown 2 s after the coroutine starts.
                yield return new WaitForSeconds(AnimationDTO.WaitDelay);
                AnimationDTO.CanvasGroup.DOFade(1f, AnimationDTO.FadeDuration);
                yield return new WaitForSeconds(AnimationDTO.FadeDuration);

            }
        }
    }
}
