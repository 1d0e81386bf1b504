/*
 * Runs the gameplay screen. Showing it slides the controller container into view, builds and
 * starts the train from the pieces given to AssignTrain, and slides each background layer to its
 * shown position, staggered. Hiding clears the train and slides everything back, then deactivates
 * the object after the callback has run. AssignTrain must come before ShowScreen, because
 * Initialize hands the stored list to TrainController.CreateTrain. While the screen is active,
 * Update picks the container's x from two cached anchors whenever the resolution changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace TrainBuilder
{
    public class GameScreen : BaseGameScreen
    {
        public override ScreenTypes ScreenType
        {
            get
            {
                return ScreenTypes.GameScreen;
            }
        }

        /// <summary>
        /// Each entry pairs a layer with its hidden StartPosition and shown EndPosition; list order
        /// sets the stagger on show.
        /// </summary>
        [SerializeField] private List<LayerSettings> _layers;

        private IList<TrainPieceController> _trainPieces;

        [SerializeField] private Button _trainBoxBtn;
        [SerializeField] private Button _trainTrackBtn;
        
        [SerializeField] private RectTransform _controllerContainer;

        [SerializeField] private TrainController _trainController;

        private float cachedXAnchorPos;

        private float cachedOffsetXAnchorPos;

        private bool anchorsCached;

        /// <summary>
        /// Below aspectRatioThreshold, the container sits gearBoxNudgeOffset units further left
        /// than its first-shown x.
        /// </summary>
        [Header("Gear Box Positioning")]
        public float gearBoxNudgeOffset = 40f;
        public float aspectRatioThreshold = 1.75f;

        /// <summary>
        /// Starts at (0, 0), so the first Update while active always applies the nudge.
        /// </summary>
        private Vector2Int storedResolution;

        private void Update()
        {
            AdjustGearBoxPosition();
        }

        private void AdjustGearBoxPosition()
        {
            if (storedResolution.x != Screen.width || storedResolution.y != Screen.height)
            {
                AspectRatioNudge();
                storedResolution = new Vector2Int(Screen.width, Screen.height);
            }
        }

        private void AspectRatioNudge()
        {
            // Example: 1024x768 gives 1.33, which is below 1.75, so the offset x is used;
            // 1920x1080 gives 1.78, so the plain cached x is used.
            if (((float)Screen.width / (float)Screen.height) < aspectRatioThreshold)
            {
                _controllerContainer.anchoredPosition = new Vector2(cachedOffsetXAnchorPos, _controllerContainer.anchoredPosition.y);
            }
            else
            {
                _controllerContainer.anchoredPosition = new Vector2(cachedXAnchorPos, _controllerContainer.anchoredPosition.y);
            }
        }

        public override void ShowScreen(System.Action onComplete = null, bool instant = false)
        {
            // Both anchors are cached from the position at the first show only, so the offset
            // does not compound on later shows.
            if (!anchorsCached)
            {
                cachedXAnchorPos = _controllerContainer.anchoredPosition.x;
                // Example: a first x of 300 with the default offset of 40 gives 260.
                cachedOffsetXAnchorPos = _controllerContainer.anchoredPosition.x - gearBoxNudgeOffset;
                anchorsCached = true;
            }

            // Applied before activation so the container is placed for the current aspect ratio
            // from the first frame.
            AspectRatioNudge();

            this.gameObject.SetActive(true);
            AnimateController(true, instant);
            this.Initialize();
            // Both buttons start hidden; only the box button comes back, in the sequence's
            // completion callback.
            this._trainBoxBtn.gameObject.SetActive(false);
            this._trainTrackBtn.gameObject.SetActive(false);

            if (instant)
            {
                // The instant path snaps each layer to its end and calls back at once; no sequence
                // runs, so nothing here re-enables the box button.
                foreach (var layerSettings in this._layers)
                {
                    layerSettings.Layer.anchoredPosition = layerSettings.EndPosition;
                }

                onComplete?.Invoke();
                return;
            }

            var seq = DOTween.Sequence();

            // Joined tweens start together with growing durations (0.6, 0.8 and 1.0 s for three
            // layers), so later layers land later and the sequence ends with the longest; true
            // snaps values to whole numbers.
            var delayTime = 0.6f;
            foreach (var layerSettings in this._layers)
            {
                layerSettings.Layer.anchoredPosition = layerSettings.StartPosition;
                seq.Join(layerSettings.Layer.DOAnchorPos(layerSettings.EndPosition, delayTime, true));
                delayTime += 0.2f;
            }
            
            seq.OnComplete(() =>
            {
                _trainBoxBtn.gameObject.SetActive(true);
                onComplete?.Invoke();
            });
        }
        
        private void AnimateController(bool appear, bool instant)
        {
            // With the pivot at the top-right corner, anchoredPosition.y places the container's
            // top edge relative to its anchor.
            _controllerContainer.pivot = new Vector2(1f, 1f);

            if (instant)
            {
                if (appear)
                {
                    _controllerContainer.anchoredPosition = new Vector2 (_controllerContainer.anchoredPosition.x, -50f);
                }
                else
                {
                    // The hidden position raises it by sizeDelta.y times the y scale, e.g. 200 at
                    // scale 1 gives y 200; x is kept, so the aspect nudge survives.
                    _controllerContainer.anchoredPosition = new Vector2 (_controllerContainer.anchoredPosition.x, _controllerContainer.sizeDelta.y * _controllerContainer.localScale.y);
                }
            }
            else
            {
                float time = 0.5f;

                if (appear)
                {
                    _controllerContainer.DOAnchorPos(new Vector2 (_controllerContainer.anchoredPosition.x, -50f), time, true);
                }
                else
                {
                    _controllerContainer.DOAnchorPos(new Vector2 (_controllerContainer.anchoredPosition.x, _controllerContainer.sizeDelta.y * _controllerContainer.localScale.y), time, true);
                }
            }
        }

        public override void HideScreen(System.Action onComplete = null, bool instant = false)
        {
            AnimateController(false, instant);
            // The train is cleared right away, before any slide-out finishes.
            this._trainController.ClearTrain();
            
            this._trainBoxBtn.gameObject.SetActive(false);
            
            if (instant)
            {
                foreach (var layerSettings in this._layers)
                {
                    layerSettings.Layer.anchoredPosition = layerSettings.StartPosition;
                }

                onComplete?.Invoke();
                this.Dispose();
                return;
            }
            
            var seq = DOTween.Sequence();
            foreach (var layerSettings in this._layers)
            {
                // All layers return together in 0.7 s, without the stagger used on show.
                seq.Join(layerSettings.Layer.DOAnchorPos(layerSettings.StartPosition, 0.7f, true));
            }
            
            seq.OnComplete(() =>
            {
                onComplete?.Invoke();
                this.Dispose();
            });
            
        }

        public void AssignTrain(IList<TrainPieceController> train)
        {
            this._trainPieces = train;
        }

        private void Initialize()
        {
            this._trainController.CreateTrain(this._trainPieces);
            this._trainController.StartTrainMove();
        }

        private void Dispose()
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Start and end are Vector3 but are assigned to anchoredPosition, so only x and y are used.
    /// </summary>
    [System.Serializable]
    public class LayerSettings
    {
        public RectTransform Layer;
        public Vector3 StartPosition, EndPosition;
    }
}
