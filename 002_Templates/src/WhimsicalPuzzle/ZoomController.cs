/*
 * Changes the board's scale in zoomStepAmount steps with a DOTween DOScale lasting ZoomSpeed
 * seconds, refusing any step that would leave the range minLimit to maxLimit. _currentZoom is the
 * target, not the tweened scale, so from 1 two quick ZoomIn calls aim at 1.2.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    public class ZoomController : MonoBehaviour
    {

        public Transform _boardContainer;
        
        public float minLimit = 0.1f;
        public float maxLimit = 2f;
        public float zoomStepAmount = 0.1f;

        private float _currentZoom = 1f;

        public float ZoomSpeed = 0.1f;


        public void ZoomIn()
        {
            if(_currentZoom + zoomStepAmount<= maxLimit)
            {

                _currentZoom += zoomStepAmount;
                _boardContainer.DOScale(Vector3.one * _currentZoom, ZoomSpeed);

            }

   


        }

        public void ZoomOut()
        {
            if (_currentZoom - zoomStepAmount >= minLimit)
            {

                _currentZoom -= zoomStepAmount;
                _boardContainer.DOScale(Vector3.one * _currentZoom, ZoomSpeed);

            }

        }

    }
}
