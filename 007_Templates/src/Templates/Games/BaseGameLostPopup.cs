/*
 * Lose-screen popup that uses the base fade animation unchanged, wrapping the settings assigned in
 * the inspector in an animation object built at Awake.
 */
using UnityEngine;

namespace Templates.Games
{
    public class BaseGameLostPopup<T> : BaseEndGamePopup<T> where T : BasePopupDTO
    {
        [SerializeField] private BaseEndGameAnimationDTO _gameEndAnimationDTO;

        [SerializeField] private BaseGameLostAnimation _gameEndAnimation;

        protected override BaseEndGameAnimationDTO GameEndAnimationDTO => _gameEndAnimationDTO;
        protected override BaseEndGameAnimation GameEndAnimation => _gameEndAnimation;

        public void Awake()
        {
            // Builds the animation around the same DTO instance. Activating the object on the
            // first Show runs Awake before Show reads GameEndAnimation.
            _gameEndAnimation = new BaseGameLostAnimation(_gameEndAnimationDTO);
        }

        protected class BaseGameLostAnimation : BaseEndGameAnimation
        {
            [SerializeField] private BaseEndGameAnimationDTO _animationDTO;

            protected override BaseEndGameAnimationDTO AnimationDTO => _animationDTO;

            public BaseGameLostAnimation(BaseEndGameAnimationDTO dto)
            {
                _animationDTO = dto;
            }
        }
    }
}
