/*
 * Won-game popup whose animation runs the base fade and then plays each particle sequencer listed
 * in its DTO. The DTO subclass adds the particle list, and Awake wraps the serialized DTO in the
 * animation object that Show uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Templates.Whimsy.Games
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using Templates.Whimsy.Games.Puzzle;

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
            public List<games_particleSequencer> WinParticles;
        }

        protected class BaseGameWonAnimation : BaseEndGameAnimation
        {
            [SerializeField]
            private BaseGameWonAnimationDTO _animationDTO;

            protected override BaseEndGameAnimationDTO AnimationDTO => _animationDTO;

            public BaseGameWonAnimation(BaseGameWonAnimationDTO dto)
            {
                _animationDTO = dto;
            }

            public override IEnumerator ShowAnimation()
            {
                // Yielding the base enumerator runs it as a nested coroutine, so particles start
                // only after the delay and fade finish, which is 2 s in with the default timings.
                yield return base.ShowAnimation();

                // WinParticles must be assigned; an empty list simply plays no particles.
                foreach (var particle in _animationDTO.WinParticles)
                {
                    particle.PlayParticles();
                }

            }
        }
    }

}
