/*
 * Popup base that, when shown, activates the window, plays an end-of-game sound and runs a fade-in
 * coroutine on a canvas group. Subclasses supply both a settings object and an animation object.
 * The animation reads its own copy of the settings, and BaseGameLostPopup and BaseGameWonPopup
 * build it around the same DTO instance the popup exposes.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Templates.Games
{
    public abstract class BaseEndGamePopup<X> : BasePopup<X> where X : BasePopupDTO
    {
        protected abstract BaseEndGameAnimationDTO GameEndAnimationDTO { get; }
        protected abstract BaseEndGameAnimation GameEndAnimation { get; }

        public override void Show()
        {
            // Activation comes first because StartCoroutine needs an active GameObject.
            base.Show();

            ShowEndGameAnimation(GameEndAnimationDTO, GameEndAnimation);
        }

        [Serializable]
        protected class BaseEndGameAnimationDTO
        {
            public SoundEffect SoundEffect;
            public CanvasGroup CanvasGroup;
            public float WaitDelay = 1;
            public float FadeDuration = 1;
        }

        protected abstract class BaseEndGameAnimation
        {
            protected abstract BaseEndGameAnimationDTO AnimationDTO { get; }

            public virtual IEnumerator ShowAnimation()
            {
                AnimationDTO.CanvasGroup.gameObject.SetActive(true);
                // The group starts fully transparent, so the fade always begins from zero.
                AnimationDTO.CanvasGroup.alpha = 0;
                
                // With the defaults of 1 and 1, the group stays invisible for one second and then
                // fades in. The coroutine ends about two seconds after it starts, and the final
                // wait lets overrides run their work after the fade has finished.
                yield return new WaitForSeconds(AnimationDTO.WaitDelay);
                AnimationDTO.CanvasGroup.DOFade(1, AnimationDTO.FadeDuration);
                yield return new WaitForSeconds(AnimationDTO.FadeDuration);
            }
        }

        protected void ShowEndGameAnimation(BaseEndGameAnimationDTO dto, BaseEndGameAnimation endAnimation)
        {
            SoundEffectsComponent.PlayEffect(dto.SoundEffect);
            StartCoroutine(endAnimation.ShowAnimation());
        }
    }
}
