/*
 * Lets the player drag train pieces onto a scrolling track, swap them or take them off, and keeps
 * the built order in a JSON file in the persistent data folder. Awake collects the pieces and
 * subscribes to their drag-end and double-click events and to the reset event. Start then rebuilds
 * the saved train by reattaching pieces whose sprite names match. Every attach, removal, swap and
 * reset ends in SaveTrainSetup, which rewrites the whole file and shows or hides the empty drop
 * slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
using Advent.Core;

namespace TrainBuilder
{
    public class TrainBuildScreen : BaseGameScreen
    {
        /// <summary>
        /// Drop target that appends a piece to the end of the train; it is hidden once every piece
        /// is on the track.
        /// </summary>
        [SerializeField] private TrainSlotController _trainSlot;
        /// <summary>
        /// Parent that pieces return to when they leave the track.
        /// </summary>
        [SerializeField] private Transform _trainPieceContainer;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private CanvasGroup _trainCanvasGroup;
        [SerializeField] private Button _trainBoxBtn;
        [SerializeField] private Button _trainTrackBtn;

        /// <summary>
        /// Every piece found under this screen, inactive ones included; its length is what counts
        /// as a finished train.
        /// </summary>
        private TrainPieceController[] _trainPieces;
        /// <summary>
        /// Track order, which is also the order saved to and restored from the file.
        /// </summary>
        private List<TrainPieceController> _trainBuilt = new List<TrainPieceController>();

        /// <summary>
        /// Base file name; the full path is the persistent data path plus this name plus ".json".
        /// </summary>
        public string TrainBuilderDataFilenameToLoad;
        /// <summary>
        /// One-shot request to reposition the scroll view, cleared by ScrollTrainView.
        /// </summary>
        public bool ScrollToLeft;
        /// <summary>
        /// Multiplies the target sizes used in the drop hit tests.
        /// </summary>
        public float Scale = 1;
        /// <summary>
        /// Set once the first show fade has finished; after that, attaching a piece makes the track
        /// button visible at once.
        /// </summary>
        public bool trainBoxOpened;

        public override ScreenTypes ScreenType => ScreenTypes.TrainBuildScreen;

        /// <summary>
        /// Returns the list itself, not a copy, so callers see later changes.
        /// </summary>
        public IList<TrainPieceController> GetTrain() =>
            _trainBuilt;

        private void Awake()
        {
            _trainPieces = GetComponentsInChildren<TrainPieceController>(true);

            foreach (TrainPieceController trainPiece in _trainPieces)
            {
                trainPiece.OnPuzzlePieceDragEnded += OnPuzzlePieceDragEndedCallback;
                trainPiece.OnPuzzlePieceDoubleClicked += OnPuzzlePieceDoubleClicked;
            }

            // Removed again in OnDestroy.
            EventManager.instance.AddEventListener(TrainBuilderEvents.ResetTrain, OnResetTrain);
        }

        private void Start()
        {
            // Runs after Awake, so _trainPieces is filled before saved names are matched against
            // it.
            LoadTrainSetup();
        }
        void OnPuzzlePieceDoubleClicked(TrainPieceController train)
        {
            // A double-click on a piece that is not on the track does nothing.
            if (!train.IsOnFinalPosition) return;

            RemoveTrainPiece(train);
        }

        public override void ShowScreen(Action onComplete = null, bool instant = false)
        {
            if (isActiveAndEnabled && ScrollToLeft)
            {
                ScrollTrainView();
            }

            base.ShowScreen(onComplete);

            _trainTrackBtn.interactable = _trainBuilt.Count > 0;

            // Both buttons stay hidden until the fade completes; after that only the track button
            // can come back.
            _trainBoxBtn.gameObject.SetActive(false);

            _trainTrackBtn.gameObject.SetActive(false);

            // 0 for an opaque canvas, else 1. It goes in as the duration, with 2 as the end alpha
            // (clamped to 1), so the canvas always ends opaque, at once or over 1 s. Fading out
            // would hide the train on every return from the track: HideScreen keeps the alpha.
            float nextTrainCanvasOpacity = _trainCanvasGroup.alpha == 1 ? 0 : 1;

            _trainCanvasGroup.DOFade(2f, nextTrainCanvasOpacity)
                .OnComplete(() =>
                {
                    _trainTrackBtn.gameObject.SetActive(_trainBuilt.Count > 0);

                    trainBoxOpened = true;

                    EventManager.instance.DispatchEvent(TrainBuilderEvents.ShowResetTrainBtn, true);
                });
        }

        public override void HideScreen(Action onComplete = null, bool instant = false)
        {
            // Does not call the base hide; it only hides the reset button and completes at once.
            EventManager.instance.DispatchEvent(TrainBuilderEvents.ShowResetTrainBtn, false);
            onComplete?.Invoke();
        }

        public void ScrollTrainView()
        {
            // For example, with 3 of 5 pieces built it scrolls fully left (0); with all 5 built it
            // scrolls fully right (1).
            _scrollRect.horizontalNormalizedPosition = _trainBuilt.Count != _trainPieces.Length ? 0f : 1f;
            ScrollToLeft = false;
        }

        void OnPuzzlePieceDragEndedCallback(TrainPieceController train, PointerEventData pointerData)
        {
            // The slot is tested first, so a drop near both the slot and a built piece appends
            // rather than swaps.
            if(IsInDistanceProximity(pointerData.position, _trainSlot.RectTransform)) 
            {
                TrainBuilderAudioManager.Instance.PlayTrainDrop();

                AttachTrain(train, true);

                return;
            }

            // The first built piece near the pointer wins. The return after SwapTrain matters: the
            // swap changes _trainBuilt, and continuing this foreach would throw.
            foreach(TrainPieceController trainPiece in _trainBuilt)
            {
                if(IsInDistanceProximity(pointerData.position, trainPiece.RectTransform))
                {
                    TrainBuilderAudioManager.Instance.PlayTrainDrop();

                    SwapTrain(train, trainPiece);
                    return;
                }
            }

            // No target was hit, so the piece goes back to its starting place.
            train.transform.SetParent(_trainPieceContainer);
            train.ResetDragPosition();
        }

        /// <summary>
        /// For a 200×100 target with Scale 1, the pointer must be less than 100 units from the
        /// target's position on each axis. The vertical limit uses the full height, the horizontal
        /// limit half the width, and the z difference is dropped.
        /// </summary>
        bool IsInDistanceProximity(Vector3 train, RectTransform target)
        {
            Vector2 diff = target.position - train;

            return Mathf.Abs(diff.y) < target.sizeDelta.y * Scale && Mathf.Abs(diff.x) < target.sizeDelta.x / 2 * Scale;
        }

        private void AttachTrain(TrainPieceController trainPiece, bool scroll = false, int atPos = -1, int atSibling = -1)
        {
            trainPiece.transform.SetParent(_scrollRect.content);

            trainPiece.SetOnFinalPosition();

            // An atPos of -1 appends the piece at sibling index 2. Any other value inserts it at
            // that list index and at the given sibling index.
            if (atPos == -1)
            {
                _trainBuilt.Add(trainPiece);
                trainPiece.transform.SetSiblingIndex(2);
            }
            else
            {
                _trainBuilt.Insert(atPos, trainPiece);
                trainPiece.transform.SetSiblingIndex(atSibling);
            }

            _trainTrackBtn.interactable = true;

            // The track button is made visible only after the box has been opened once.
            if (trainBoxOpened)
            {
                _trainTrackBtn.gameObject.SetActive(true);
            }

            SaveTrainSetup();

            if (scroll)
            {
                // Only drops on the slot scroll; swaps and loading pass false.
                StartCoroutine(Scroll());
            }
        }

        IEnumerator Scroll()
        {
            //refresh layout so _scrollrect.content is updated
            Canvas.ForceUpdateCanvases();
            _scrollRect.horizontalNormalizedPosition = 0; //scroll to the left

            yield return null;
        }

        private void SwapTrain(TrainPieceController moveIn, TrainPieceController moveOut)
        {
            // Read before the removal, so the incoming piece takes the outgoing piece's place in
            // the hierarchy.
            int siblingIndex = moveOut.transform.GetSiblingIndex();

            // Stays 0 if moveOut is not found; the drop handler only passes pieces taken from
            // _trainBuilt.
            int trainBuiltIndex = 0;
            for(int i = 0; i < _trainBuilt.Count; i++)
            {
                if(_trainBuilt[i] == moveOut)
                {
                    trainBuiltIndex = i;
                    break;
                }
            }

            // Example: with [A,B,C], dropping D on B finds index 1, removing B gives [A,C], and
            // inserting gives [A,D,C]. Both steps save, so the file ends with the final order.
            RemoveTrainPiece(moveOut);
            AttachTrain(moveIn, false, trainBuiltIndex, siblingIndex);
        }

        public void ResetTrain()
        {
            _trainTrackBtn.interactable = false;

            _trainTrackBtn.gameObject.SetActive(false);

            foreach (TrainPieceController trainPiece in _trainBuilt)
            {
                //Remove from scrool container
                trainPiece.transform.SetParent(_trainPieceContainer);

                //Go to initial pos
                trainPiece.ResetDragPosition();
            }

            // Cleared after the loop, because changing the list inside the foreach would throw;
            // the save then writes an empty train and the slot shows again.
            _trainBuilt.Clear();

            SaveTrainSetup();
        }

        /// <summary>
        /// Ignores the payload; UIManager dispatches this event after the reset modal is confirmed.
        /// </summary>
        private void OnResetTrain(object e)
        {
            ResetTrain();
        }

        private void RemoveTrainPiece(TrainPieceController train)
        {
            //Remove from scroll container:
            train.transform.SetParent(_trainPieceContainer);

            train.ResetDragPosition();

            _trainBuilt.Remove(train);

            // Unlike AttachTrain, this ignores trainBoxOpened.
            _trainTrackBtn.gameObject.SetActive(_trainBuilt.Count > 0);

            SaveTrainSetup();
        }

        private void SaveTrainSetup()
        {
            // The slot is hidden once every piece is on the track.
            _trainSlot.gameObject.SetActive(_trainBuilt.Count != _trainPieces.Length);

            IList<TrainPieceController> trains = GetTrain();

            TrainBuilderDataObject dto = new TrainBuilderDataObject();
            dto.Trains = new List<TrainSetup>();

            foreach (var trainPiece in trains)
            {
                Vector2 trainSize = trainPiece.GetSize();

                var trainSetup = new TrainSetup
                {
                    TextureName = trainPiece.GetSprite().name,
                    Size = new CustomVector2 { X = trainSize.x, Y = trainSize.y }
                };

                dto.Trains.Add(trainSetup);
            }

            var jsonString = JsonConvert.SerializeObject(dto);

            System.IO.File.WriteAllText(Application.persistentDataPath + "/" + TrainBuilderDataFilenameToLoad + ".json", jsonString);
        }

        private void LoadTrainSetup()
        {
            string path = Application.persistentDataPath + "/" + TrainBuilderDataFilenameToLoad + ".json";
            // A missing or blank file leaves the track empty.
            if (!System.IO.File.Exists(path)) return;

            var dto = System.IO.File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(dto)) return;

            var trainSetup = JsonUtility.FromJson<TrainBuilderDataObject>(dto);

            foreach (var trainBlock in trainSetup.Trains)
            {
                // Each saved name attaches the first piece with that sprite name that is not yet
                // on the track.
                foreach (var train in _trainPieces)
                {
                    if (train.GetSprite().name == trainBlock.TextureName && !_trainBuilt.Contains(train))
                    {
                        // Each AttachTrain here also saves, so the file is rewritten with the
                        // partial list until the loop ends.
                        AttachTrain(train);
                        break;
                    }
                }
            }

            // Applies a scroll request made before loading finished.
            if (ScrollToLeft)
            {
                ScrollTrainView();
            }
        }

        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(TrainBuilderEvents.ResetTrain, OnResetTrain);
        }
    }
}
