/*
 * Plays one-shot sound effects for SantaDrop game events by subscribing in Start to static
 * GameManager events and PieceDropper.onPieceDropped, mapping each event to a clip and playing it
 * through SFXPlayer.instance. Merges pick a clip from the piece types, and drops rotate through a
 * list of clips. Powerup also calls PlaySFX directly.
 */
using UnityEngine;
using Advent.Core;

namespace Advent.Games.SantaDrop
{
    public class SFXManager : MonoBehaviour
    {
        [Header("Piece SFX")]
        [SerializeField]
        private AudioClip[] PieceCombinationSFX;

        [SerializeField]
        private AudioClip SantaCreationSFX;

        [SerializeField]
        private AudioClip FreePieceCombinationSFX;

        [SerializeField]
        private AudioClip[] PieceDroppedSFX;

        [Header("General SFX")]
        [SerializeField]
        private AudioClip OnGameStartSFX;

        [SerializeField]
        private AudioClip OnGameEndSFX;

        [SerializeField]
        private AudioClip OnGameWarningSFX;

        private int dropSFXCounter = 0;

        void Start()
        {
            GameManager.OnPieceCombination += PlayPieceCombinationSFX;
            GameManager.OnNewGame += PlayGameStartSFX;
            GameManager.OnGameOver += PlayGameOverSFX;
            GameManager.OnGameWarning += PlayGameWarningSFX;
            PieceDropper.onPieceDropped += PlayPieceDroppedSFX;
        }

        void PlayPieceCombinationSFX(int pieceType, int newPieceType)
        {
            // Checked in order: a newPieceType of 10 first, then a pieceType of -1, otherwise the
            // clip at newPieceType - 1, so newPieceType 3 plays PieceCombinationSFX[2].
            if (newPieceType == 10)
            {
                PlaySFX(SantaCreationSFX);
            }
            else if (pieceType == -1)
            {
                PlaySFX(FreePieceCombinationSFX);
            }
            else
            {
                PlaySFX(PieceCombinationSFX[newPieceType - 1]);
            }
        }

        void PlayPieceDroppedSFX(GamePiece gamePiece)
        {
            PlaySFX(PieceDroppedSFX[dropSFXCounter]);
            dropSFXCounter++;
            // Rotates through the clips: with three clips, successive drops play indices 0, 1, 2,
            // 0 and so on.
            dropSFXCounter %= PieceDroppedSFX.Length;
        }

        void PlayGameStartSFX()
        {
            PlaySFX(OnGameStartSFX);
        }

        void PlayGameOverSFX()
        {
            PlaySFX(OnGameEndSFX);
        }

        void PlayGameWarningSFX()
        {
            PlaySFX(OnGameWarningSFX);
        }

        public void PlaySFX(AudioClip clip)
        {
            // Null clips are skipped, so any slot may be left empty in the inspector.
            if (clip != null)
            {
                SFXPlayer.instance.PlayOneShot(clip);
            }
        }

        void OnDestroy()
        {
            // The static events would otherwise keep calling these handlers on a destroyed
            // component.
            GameManager.OnPieceCombination -= PlayPieceCombinationSFX;
            GameManager.OnNewGame -= PlayGameStartSFX;
            PieceDropper.onPieceDropped -= PlayPieceDroppedSFX;
            GameManager.OnGameOver -= PlayGameOverSFX;
            GameManager.OnGameWarning -= PlayGameWarningSFX;
        }
    }
}
