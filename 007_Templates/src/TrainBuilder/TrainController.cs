/*
 * Drives a built train around a looping list of track segments. CreateTrain instantiates one view
 * per piece, laid end to end; StartTrainMove then resets the control panel and places the train on
 * the first segment, and Update slides the container each frame, switching to the next or previous
 * segment once the whole train has passed the end of the current one. Speed and direction come
 * from TrainBoxController events and are pushed to every piece view whenever they change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrainBuilder
{
    public class TrainController : MonoBehaviour
    {
        [SerializeField] private List<TrainTrackSettings> _tracks;
        [SerializeField] private TrainBoxController _trainBoxController;
        [SerializeField] private RectTransform _trainContainer;

        private float _trainSpeed = 1f;
        private List<TrainPieceView> _trainPieces = new List<TrainPieceView>();
        /// <summary>
        /// -1 backward, 0 stopped, 1 forward; multiplies the per-frame displacement.
        /// </summary>
        private int _trainDirectionMove;
        /// <summary>
        /// -1 until StartTrainMove; Update never indexes tracks before then because _moveTrain
        /// stays false.
        /// </summary>
        private int _currentTrainTrack = -1;
        private bool _moveTrain;
        /// <summary>
        /// Sum of piece widths as a negative number, so it is 0 or below.
        /// </summary>
        private float _trainLength;

        private void Awake()
        {
            this._trainBoxController.OnDirectionChanged += OnDirectionChanged;
            this._trainBoxController.OnSpeedChanged += OnSpeedChanged;
        }

        private void OnDirectionChanged(int dir)
        {
            this._trainDirectionMove = dir;

            foreach (TrainPieceView trainPiece in this._trainPieces)
            {
                trainPiece.UpdateTrainMovement(this._trainSpeed, this._trainDirectionMove);
            }
        }

        private void OnSpeedChanged(float speed)
        {
            this._trainSpeed = speed;

            foreach (TrainPieceView trainPiece in this._trainPieces)
            {
                trainPiece.UpdateTrainMovement(this._trainSpeed, this._trainDirectionMove);
            }
        }

        public void CreateTrain(IList<TrainPieceController> trainPieces)
        {
            _trainLength = 0f;
            this._trainPieces.Clear();

            foreach (TrainPieceController trainPiece in trainPieces)
            {
                TrainPieceView trainPieceView = Instantiate(trainPiece.GetTrainPieceViewPrefab(), _trainContainer);
                trainPieceView.Initialize(trainPiece, _trainLength);

                // Each piece is placed behind the previous one: widths 100 and 80 give offsets 0
                // and -100 and a final length of -180.
                this._trainLength -= trainPiece.GetSize().x;
                this._trainPieces.Add(trainPieceView);
            }
        }

        public void StartTrainMove()
        {
            this._currentTrainTrack = 0;
            // The panel raises its speed and direction events here, so _trainDirectionMove is
            // already 1 when AssignTrainTrack asks for the start position.
            this._trainBoxController.Initialize();

            this.AssignTrainTrack(this._currentTrainTrack);
        }

        private void AssignTrainTrack(int track)
        {
            // GetStartPos reads _currentTrainTrack, not the track argument; both callers pass that
            // same value.
            this._trainContainer.anchoredPosition = this.GetStartPos();
            
            // Left-facing tracks mirror the train: Scale 0.8 gives (-0.8, 0.8).
            this._trainContainer.localScale = new Vector2(this._tracks[track].Scale * (this._tracks[track].TrackDirection == TrainTrackDirection.Left ? -1 : 1), this._tracks[track].Scale);
            // The sibling index sets draw order among the container's siblings, so a segment can
            // put the train in front of or behind other UI elements.
            this._trainContainer.SetSiblingIndex(this._tracks[track].SiblingIndex);

            this._moveTrain = true;

            foreach (TrainPieceView trainPiece in this._trainPieces)
            {
                trainPiece.UpdateTrainPieceDirection(this._tracks[track].TrackDirection);
                trainPiece.UpdateTrainMovement(this._trainSpeed, this._trainDirectionMove);
            }
        }

        private Vector3 GetStartPos()
        {
            var trackDir = this._tracks[this._currentTrainTrack].TrackDirection;

            if (this._trainDirectionMove == -1)
            {
                // Backward entry begins past the end by the train's scaled length: EndPosition.x
                // 800, length -180 and Scale 1 on a Right track give 980.
                return new Vector3(
                    trackDir == TrainTrackDirection.Right ? this._tracks[this._currentTrainTrack].EndPosition.x - this._trainLength * this._tracks[this._currentTrainTrack].Scale : this._tracks[this._currentTrainTrack].EndPosition.x + this._trainLength * this._tracks[this._currentTrainTrack].Scale,
                    this._tracks[this._currentTrainTrack].EndPosition.y,
                    this._tracks[this._currentTrainTrack].EndPosition.z
                );
            }

            return this._tracks[this._currentTrainTrack].StartPosition;
        }

        private Vector3 GetEndPos()
        {
            var trackDir = this._tracks[this._currentTrainTrack].TrackDirection;

            if (this._trainDirectionMove == -1)
            {
                return this._tracks[this._currentTrainTrack].StartPosition;
            }

            // The train must clear the end by its full scaled length before the segment counts as
            // finished; the same example gives 980, matching the backward start, so switching
            // segments is reversible.
            return new Vector3(
                trackDir == TrainTrackDirection.Right ? this._tracks[this._currentTrainTrack].EndPosition.x + Mathf.Abs(this._trainLength) * this._tracks[this._currentTrainTrack].Scale : this._tracks[this._currentTrainTrack].EndPosition.x - Mathf.Abs(this._trainLength) * this._tracks[this._currentTrainTrack].Scale, 
                this._tracks[this._currentTrainTrack].EndPosition.y, 
                this._tracks[this._currentTrainTrack].EndPosition.z
            );
        }

        private void Update()
        {
            if (!this._moveTrain)
            {
                return;
            }

            var trackDir = this._tracks[this._currentTrainTrack].TrackDirection;

            // Direction 0 cancels the motion. Example: speed 150 and deltaTime 0.02 on a Right
            // track moving forward give +3 units.
            this._trainContainer.anchoredPosition += (trackDir == TrainTrackDirection.Left ? Vector2.left : Vector2.right) * this._trainSpeed * Time.deltaTime * this._trainDirectionMove;

            // The finish test depends on both track facing and travel direction; with direction 0
            // no test runs.
            if (trackDir == TrainTrackDirection.Right)
            {
                if (this._trainDirectionMove == 1)
                {
                    if (this._trainContainer.anchoredPosition.x > this.GetEndPos().x)
                    {
                        this.ChangeTrainTrack(true);
                    }
                }
                else if (this._trainDirectionMove == -1)
                {
                    if (this._trainContainer.anchoredPosition.x < this.GetEndPos().x)
                    {
                        this.ChangeTrainTrack(false);
                    }
                }
            }
            else
            {
                if (this._trainDirectionMove == 1)
                {
                    if (this._trainContainer.anchoredPosition.x < this.GetEndPos().x)
                    {
                        this.ChangeTrainTrack(true);
                    }
                }
                else if (this._trainDirectionMove == -1)
                {
                    if (this._trainContainer.anchoredPosition.x > this.GetEndPos().x)
                    {
                        this.ChangeTrainTrack(false);
                    }
                }
            }
        }

        private void ChangeTrainTrack(bool increase)
        {
            if (increase)
            {
                this._currentTrainTrack++;
            }
            else
            {
                this._currentTrainTrack--;
            }

            // Wraps around: with 3 tracks, going past index 2 returns to 0 and going below 0
            // returns to 2.
            if (this._currentTrainTrack >= this._tracks.Count)
            {
                this._currentTrainTrack = 0;
            }
            else if (this._currentTrainTrack < 0)
            {
                this._currentTrainTrack = this._tracks.Count - 1;
            }

            this.AssignTrainTrack(this._currentTrainTrack);
        }

        public void ClearTrain()
        {
            // Destroys every child but the first, from the last index down.
            for (int i = this._trainContainer.childCount - 1; i >= 1; i--)
            {
                Destroy(this._trainContainer.GetChild(i).gameObject);
            }
        }
    }
}
