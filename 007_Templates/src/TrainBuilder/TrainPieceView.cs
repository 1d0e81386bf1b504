using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace TrainBuilder
{
    /// <summary>
    /// Track-side view of a train piece. It sits at a horizontal offset along the assembled train,
    /// can flip to face the train's direction, and drives its wheels.
    /// </summary>
    public class TrainPieceView : MonoBehaviour
    {
        [System.Serializable]
        public struct TrainTracksPropertiesDTO
        {
            public bool MaintainTrackDirection;
            public TrainTrackDirection TrackDirection;
            public List<TrainTrackDirectionDTO> Directions;

            [System.Serializable]
            public struct TrainTrackDirectionDTO
            {
                public TrainTrackDirection Direction;
                public List<GameObject> Objects;
            }
        }

        [SerializeField] private TrainTracksPropertiesDTO _propertiesDTO;

        private RectTransform _rectTransform;
        private TrainWheel[] _wheels;
        private RectTransform[] _wheelsRectTransform;
        private float _trainLength;
        private Vector2 _pieceSize;
        private Dictionary<RectTransform, Tween> _wheelsTweenings = new Dictionary<RectTransform, Tween>();

        private void Awake()
        {
            this._rectTransform = GetComponent<RectTransform>();

        }

        /// <summary>
        /// trainLength is this piece's x offset within the train. Initialize must run before
        /// UpdateTrainMovement, because it fills _wheels.
        /// </summary>
        public void Initialize(TrainPieceController piece, float trainLength)
        {
            this._trainLength = trainLength;
            this._pieceSize = piece.GetSize();
            this._rectTransform.sizeDelta = this._pieceSize;
            this._rectTransform.anchoredPosition = new Vector2(this._trainLength, 0);
            this.gameObject.SetActive(true);
            this._wheels = this.GetComponentsInChildren<TrainWheel>();
        }

        public void UpdateTrainMovement(float speed, int direction)
        {
            foreach (var wheel in this._wheels)
            {
                // A flipped piece has its wheels mirrored, so the direction is inverted to keep
                // their visible spin matching the train's travel.
                if(IsPieceFlipped())
                {
                    wheel.UpdateTrainMovement(speed, direction*-1);
                }
                else
                {
                    wheel.UpdateTrainMovement(speed, direction);
                }
            }
        }

        /// <summary>
        /// Returns true if teh train piece is flipped in the X axis
        /// </summary>
        /// <returns></returns>
        public bool IsPieceFlipped()
        {
            // A zero x scale also counts as flipped.
            if(this._rectTransform.localScale.x <= 0)
            {
                return true;
            }
            return false;
        }

        public void UpdateTrainPieceDirection(TrainTrackDirection direction)
        {
            // Flip the piece to match the correct direction
            if (this._propertiesDTO.MaintainTrackDirection)
            {
                // Check if the tarin piece is in the same direction as the Train if not flip it to be in sync
                bool isDirectionMatched = (direction == this._propertiesDTO.TrackDirection) == true;
                
                // Adjust the scale of the object to be incharge of the flipping of the object
                this._rectTransform.localScale = new Vector2(isDirectionMatched ? 1 : -1, this._rectTransform.localScale.y);

                // A scale of -1 mirrors around the pivot, so the flipped piece shifts left by its
                // width to keep the same footprint. Example: offset 200, width 115 gives 85. This
                // assumes a right-edge pivot, as TrainController.CreateTrain lays the cars out.
                if(isDirectionMatched)
                {
                    this._rectTransform.anchoredPosition = new Vector2(this._trainLength, 0);
                }
                else
                {
                    this._rectTransform.anchoredPosition = new Vector2(this._trainLength - this._pieceSize.x, 0);
                }
            }

            // Go through the list of directions and set the ones that need to be active
            if(this._propertiesDTO.Directions == null) { return; }
            {
                foreach (var directionObject in this._propertiesDTO.Directions)
                {
                    foreach (var obj in directionObject.Objects)
                    {
                        if(obj == null) { continue; }
                        obj.SetActive(directionObject.Direction == direction);
                    }
                }
            }
        }
    }
}
