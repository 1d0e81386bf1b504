/*
 * Animates a wheel by stepping through sprite frames instead of rotating. UpdateTrainMovement
 * kills any inherited tween and stores speed and direction, and Update advances a float frame
 * index from them each frame.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TrainBuilder
{
    public class TrainWheelAnimation : TrainWheel
    {
        [SerializeField] private List<Sprite> _spriteAnimations;

        private Image _image;
        private float _animIndex;
        private int _currentIndex;
        private int _direction;
        private float _speed = 150f;

        protected override void Awake()
        {
            base.Awake();
            this._image = GetComponent<Image>();
        }

        public override void UpdateTrainMovement(float speed, int direction)
        {
            if (this._tween != null)
            {
                this._tween.Kill();
            }

            this._speed = speed;
            this._direction = direction;
        }

        public void Update()
        {
            // Advances speed × 0.2 frames per second, e.g. speed 150 gives 30; a negative
            // direction runs backward.
            this._animIndex += this._direction * this._speed * 0.2f * Time.deltaTime;

            // Past either end, the index wraps to the other end.
            if (this._animIndex < 0)
            {
                this._animIndex = this._spriteAnimations.Count - 1;
            }
            else if (this._animIndex > this._spriteAnimations.Count - 1)
            {
                this._animIndex = 0;
            }

            // The sprite is only reassigned when the whole frame number changes.
            if (this._currentIndex == (int)this._animIndex) { return; }

            this._currentIndex = (int)this._animIndex;
            this._image.sprite = this._spriteAnimations[this._currentIndex];
        }
    }
}
