/*
 * Lost-game popup that uses the base end-game fade unchanged, wrapping its serialized DTO in an
 * animation object.
 */
using DG;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Templates.Whimsy.Games.Puzzle;

namespace Templates.Whimsy.Games
{
    public class BaseGameLostPopup<T> : BaseEndGamePopup<T> where T : BasePopupDTO
    {
        [SerializeField]
        private BaseEndGameAnimationDTO _gameEndAnimationDTO;
        [SerializeField]
        private BaseGameLostAnimation _gameEndAnimation;

        protected override BaseEndGameAnimationDTO GameEndAnimationDTO => _gameEndAnimationDTO;
        protected override BaseEndGameAnimation GameEndAnimation => _gameEndAnimation;


        /// <summary>
        /// Builds the animation from the serialized DTO and replaces any serialized value. Show
        /// activates the GameObject, so on a first Show, Awake runs before GameEndAnimation is
        /// read.
        /// </summary>
        public void Awake()
        {
            _gameEndAnimation = new BaseGameLostAnimation(_gameEndAnimationDTO);
        }


        protected class BaseGameLostAnimation : BaseEndGameAnimation
        {
            [SerializeField]
            private  BaseEndGameAnimationDTO _animationDTO;

            protected override BaseEndGameAnimationDTO AnimationDTO => _animationDTO;

            public BaseGameLostAnimation(BaseEndGameAnimationDTO dto)
            {
               _animationDTO = dto;
            }
        }
    }

}
