/*
 * Spins a wheel image with an endless linear DOTween rotation; each UpdateTrainMovement call kills
 * the previous tween, and a direction of 0 leaves the wheel stopped.
 */
using DG.Tweening;
using UnityEngine;

namespace TrainBuilder
{
    public class TrainWheel : MonoBehaviour
    {
        [SerializeField] protected float _rotateSpeed = 150f;
        [SerializeField] protected int _rotationSpeed = 360;

        protected Tween _tween;
        protected RectTransform _rectTransform;

        protected virtual void Awake()
        {
            this._rectTransform = GetComponent<RectTransform>();
        }

        public virtual void UpdateTrainMovement(float speed, int direction)
        {
            if (this._tween != null)
            {
                this._tween.Kill();
            }

            if (direction == 0) { return; }
            
            // Each loop adds -360 degrees times direction over _rotateSpeed / speed seconds, e.g.
            // speed 75 gives one turn every 2 s.
            this._tween = this._rectTransform.DOLocalRotate(new Vector3(0, 0, this._rotationSpeed * -direction), this._rotateSpeed / speed, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
        }
    }
}
