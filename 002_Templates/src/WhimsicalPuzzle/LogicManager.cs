using Advent.Core;
using System.Collections.Generic;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// This class handles checking if the end game condition was reached.
    /// It also does other logic related to the game's mechanics like end game indicators.
    /// </summary>
    public class LogicManager : Templates.Whimsy.Games.Puzzle.LogicManager
    {
        public WhimsySFX sfx;
        public LogicManager(LogicManagerDTO dto) : base(dto) { }

        /// <summary>
        /// A dropped piece either snaps to another piece's slot or lands on a board slot, and then
        /// the end condition is checked.
        /// </summary>
        protected override void OnPuzzlePieceDragEnded(Templates.Whimsy.Games.Puzzle.PuzzlePieceController puzzlePiece)
        {

            if (!CanPlacePuzzleToSlot(puzzlePiece, out BoardSlotController pair))
            {
                return;
            }


            PuzzleSlotController puzzleSlot = pair as PuzzleSlotController;
            if (puzzleSlot != null)
            {
                // A puzzle slot sits under the piece that owns it, so its parent is the piece
                // being joined.
                PuzzlePieceController linkedPiece = puzzleSlot.transform.parent.GetComponent<PuzzlePieceController>();
                PuzzlePieceController puzzelPieceController= (PuzzlePieceController)puzzlePiece;

                
                puzzelPieceController.SetOnPuzzleSlot(puzzleSlot, linkedPiece);

                EventManager.instance.DispatchEvent("WHIMSY_SNAP_SFX", null);

                //gather chain of linked pieces.
                HashSet<PuzzlePieceController> linkedPieces = new HashSet<PuzzlePieceController>();
                puzzelPieceController.GetLinks(ref linkedPieces);
                linkedPiece.GetLinks(ref linkedPieces);

                // Offset between the partner and its first board slot; moving every linked piece
                // to its own first slot plus this offset keeps the group aligned with each other.
                Vector3 diff = linkedPiece.transform.position - linkedPiece.BoardSlotPairs[0].transform.position;

                foreach (var item in linkedPieces)
                {
                    item.transform.position = item.BoardSlotPairs[0].transform.position + diff;
                }

            }
            else
            {
                //Set the state of the puzzle pieces positionand the board slot too.
                puzzlePiece.SetOnFinalPosition(pair);
                pair.AssignPuzzlePiece(puzzlePiece);
                EventManager.instance.DispatchEvent("WHIMSY_DROP_SFX", null);
            }


            //Determine the game end

            if(_dto==null || _endGameCondition == null ||_dto.BoardManager==null)
            {
                return;
            }

            //show hits whenever condition is met.
            if (_endGameCondition.IsTrue(_dto.BoardManager))
            {
                // GameEnded has already ended the play state and the board no longer listens, so
                // this ShowHintImage does not toggle the stored hint setting.
                GameEnded();
                EventManager.instance.DispatchEvent("WHIMSY_WIN_SFX", null);
                EventManager.instance.DispatchEvent(TemplatePuzzleEvents.ShowHintImage, null);
            }

        }
    }
}
