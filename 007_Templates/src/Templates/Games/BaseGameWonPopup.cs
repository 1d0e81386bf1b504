/*
 * Win-screen popup whose animation runs the shared fade and then starts every configured particle
 * sequencer. Awake wraps the inspector DTO in the animation object, so the popup and the animation
 * read the same settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Templates.Games
{
    public class BaseGameWonPopup<X> : BaseEndGamePopup<X> where X : BasePopupDTO
    {
        [SerializeField] private BaseGameWonAnimationDTO _gameEndAnimationDTO;

        [SerializeField] private BaseGameWonAnimation _gameEndAnimation;

        protected override BaseEndGameAnimationDTO GameEndAnimationDTO => _gameEndAnimationDTO;
        protected override BaseEndGameAnimation GameEndAnimation => _gameEndAnimation;

        public void Awake()
        {
            _gameEndAnimation = new BaseGameWonAnimation(_gameEndAnimationDTO);
        }

        [Serializable]
        protected class BaseGameWonAnimationDTO : BaseEndGameAnimationDTO
        {
            /// <summary>
            /// These are played in list order, and only after the fade completes.
            /// </summary>
            public List<games_particleSequencer> WinParticles;
        }

        protected class BaseGameWonAnimation : BaseEndGameAnimation
        {
            [SerializeField] private BaseGameWonAnimationDTO _animationDTO;

            protected override BaseEndGameAnimationDTO AnimationDTO => _animationDTO;

            public BaseGameWonAnimation(BaseGameWonAnimationDTO dto)
            {
                _animationDTO = dto;
            }

            public override IEnumerator ShowAnimation()
            {
                // Yielding the base enumerator runs it as a nested coroutine, so the particles
                // wait for the delay plus the fade, which is two seconds with the defaults.
                yield return base.ShowAnimation();

                // An empty list plays no particles.
                foreach (var particleSequencer in _animationDTO.WinParticles)
                {
                    particleSequencer.PlayParticles();
                }
            }
        }
    }
}
