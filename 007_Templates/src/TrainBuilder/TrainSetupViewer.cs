/*
 * Shows a saved train as a looping background animation. On Start it reads
 * TrainBuilderDataFilenameToLoad plus .json from persistentDataPath, spawns a SpriteRenderer for
 * each listed piece whose texture name matches an available sprite, lays the pieces out leftward
 * and slides the whole object right forever. A missing or blank file, or a train with no placed
 * pieces, shows defaultTrain instead.
 */
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;

namespace TrainBuilder
{
    public class TrainSetupViewer : MonoBehaviour
    {
        public string BuilderSortingLayerName = "Background";
        
        public string TrainBuilderDataFilenameToLoad;
        [SerializeField] private List<Sprite> _availableSprites;
        [SerializeField] private SpriteRenderer _trainPiecePrefab;
        [SerializeField] private Transform _trainPiecesContainer;
        public int SortingNumber;
        public SpriteMaskInteraction maskRules;
        
        public GameObject defaultTrain;

        private void Start()
        {
            defaultTrain.SetActive(false);
            this.LoadTrainSetup();
        }

        private void LoadTrainSetup()
        {
            var dataPath = $"{Application.persistentDataPath}/{this.TrainBuilderDataFilenameToLoad}.json";
            if (!File.Exists(dataPath))
            {
                ShowDefaultTrain();
                return;
            }

            var data = File.ReadAllText(dataPath);
            // File.ReadAllText does not return null; an empty file gives "", shown as no saved train.
            if(string.IsNullOrWhiteSpace(data))
            {
                ShowDefaultTrain();
                return;
            }

            var trainSetup = JsonUtility.FromJson<TrainBuilderDataObject>(data);
            this.CreateTrain(trainSetup);
        }

        private void CreateTrain(TrainBuilderDataObject trainSetup)
        {
            // Running x offset: each piece sits at the current value, which then drops by the
            // sprite's pixel width over 100. Example: widths 200 and 150 place pieces at 0 and -2,
            // ending at -3.5.
            float trainLength = 0;
            foreach (var train in trainSetup.Trains)
            {
                var sprite = GetSprite(train.TextureName);
                if (sprite == null)
                {
                    // Unknown names are skipped without moving the offset.
                    continue;
                }
                var trainPiece = Instantiate(_trainPiecePrefab, _trainPiecesContainer);
                trainPiece.sprite = sprite;
                trainPiece.transform.localPosition = new Vector3(trainLength, 0, 0);
                trainLength -= trainPiece.sprite.textureRect.width / 100;
                trainPiece.sortingLayerName = BuilderSortingLayerName;
                trainPiece.sortingOrder = SortingNumber;
                trainPiece.maskInteraction = maskRules;
            }

            this.MoveTrain(trainLength);
        }

        private void MoveTrain(float trainLength)
        {
            trainLength *= this.gameObject.transform.localScale.x;
            
            // Zero means no piece was placed, including when the list is empty.
            if (trainLength == 0)
            {
                ShowDefaultTrain();
                return;
            }

            // Example: length -3.5 at scale 1 gives destination 18.3 and duration (18.3 - 3) / 1.4
            // ≈ 10.9 s; startX only enters the duration, and the tween starts from the current x.
            var startX = 3f;
            var destinationX = 14.8f - trainLength;
            var duration = (destinationX - startX) / 1.4f;

            Debug.Log($"Train of length {trainLength} moving to {destinationX} over {duration} seconds");
            // The endless Restart loops jump back to the start x; StopMotion(24, Linear) steps the
            // motion as if it updated 24 times a second.
            transform.DOLocalMoveX(destinationX, duration)
                .SetLoops(-1, LoopType.Restart)
                .SetEase(EaseFactory.StopMotion(24, Ease.Linear))
                .SetAutoKill(false);
        }

        private void ShowDefaultTrain()
        {
            defaultTrain.SetActive(true);
        }

        /// <summary>
        /// Linear search that returns the first sprite whose name matches exactly.
        /// </summary>
        private Sprite GetSprite(string name)
        {
            foreach (var availableSprite in _availableSprites)
            {
                if (availableSprite.name == name)
                {
                    return availableSprite;
                }
            }
            
            // Returning null lets the caller skip this piece.
            Debug.LogError($"Train sprite with name: {name}");
            return null;
        }
    }
}
