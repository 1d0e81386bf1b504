/*
 * Lets pieces join one another. A piece dropped on a PuzzleSlotController records a two-way link
 * with that slot's owner, and _links forms a graph that GetLinks walks to collect a whole group.
 * Starting or stopping a drag spreads through the links, and the _isDragging check stops the walk
 * at pieces already handled, so the cycles do not recurse forever. ConnectedToAllPieces marks a
 * piece with no piece-to-piece slots left, which the board manager counts as placed.
 */
using Advent.Core;
using System.Collections.Generic;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// Controls puzzles piece logic.
    /// </summary>
    public class PuzzlePieceController : Templates.Whimsy.Games.Puzzle.PuzzlePieceController
    {
        public PuzzleSlotController AttachedPuzzleSlot;


        public PuzzlePieceController AttachedPuzzleParent;

        public HashSet<PuzzlePieceController> _links = new HashSet<PuzzlePieceController>();

        public bool ConnectedToAllPieces;

        private Image image;

        private void Start()
        {
            image = GetComponent<Image>();
        }

        public void SetTransparency(float alpha)
        {
            if (image != null)
            {
                var color = image.color;
                color.a = alpha;
                image.color = color;
            }
        }



        public void SetOnPuzzleSlot(PuzzleSlotController puzzleSlot, PuzzlePieceController linkedPiece)
        {
            AttachedPuzzleSlot = puzzleSlot;
            // Removing the used slot keeps GetClosestBoardSlot from offering it again.
            BoardSlotPairs.Remove(puzzleSlot);
            UpdatePuzzlePiecePosition(puzzleSlot.transform.position);
            SetPieceLink(linkedPiece);
            linkedPiece.SetPieceLink(this);

            // Only this piece's flag is recomputed; it stays true only if no PuzzleSlotController
            // remains among its pairs.
            ConnectedToAllPieces = true;
            foreach (var item in BoardSlotPairs)
            {
                if (item is PuzzleSlotController)
                {
                    ConnectedToAllPieces = false;
                }
            }
        }




        /// <summary>
        /// Depth-first walk; the Contains check stops at pieces already collected. With A and B
        /// linked both ways, starting at A adds B, then adds A through B's links, so the start
        /// piece is included whenever it has a link.
        /// </summary>
        public void GetLinks(ref  HashSet<PuzzlePieceController> links)
        {
            foreach (var item in _links)
            {
                if (!links.Contains(item))
                {
                    links.Add(item);

                    item.GetLinks(ref links);
                }
            }
        }

        protected override void Update()
        {
            if (_isDragging)
            {
                // Keeps the grab offset: a piece starting at (100,100), with the drag begun at
                // mouse (300,200), moves to (110,105) when the mouse is at (310,205).
                UpdatePuzzlePiecePosition(_initialPosition - _dragStartedPos + (Vector2)Input.mousePosition);
            }
        }

        public override void SetOnFinalPosition(BoardSlotController pair)
        {
            base.SetOnFinalPosition(pair);

            // Removes all child objects, including the PuzzleSlotControllers that LogicManager
            // reaches through their parent piece.
            HelperChildren.DestroyAllChildren(transform);

            EventManager.instance.DispatchEvent(WhimsySFX.WHIMSY_CONNECT_SFX, this);

        }



        public void SetPieceLink(PuzzlePieceController linkedPiece)
        {
            if(_links.Contains(linkedPiece) || linkedPiece == this)
            {
                return;
            }
            
            _links.Add(linkedPiece);
         

            EventManager.instance.DispatchEvent(WhimsySFX.WHIMSY_CONNECT_SFX, this);
            // Each side of a SetOnPuzzleSlot link ends up as the other's AttachedPuzzleParent,
            // which StopLinkDragging climbs.
            linkedPiece.AttachedPuzzleParent = this;
            StoppedDragging();
        }

        public override void StartedDragging()
        {
            base.StartedDragging();

            foreach (var item in _links)
            {
                item.StartLinkDragging();
            }


            EventManager.instance.DispatchEvent(WhimsySFX.WHIMSY_SELECT_SFX, this);
        }

        protected override void StoppedDragging()
        {

            base.StoppedDragging();
            

            foreach (var item in _links)
            {
                item.StopLinkDragging();
            }

        }

        public void StartLinkDragging()
        {
            if(_isDragging == true)
            {
                return;
            }
            StartedDragging();
            foreach (var item in _links)
            {
                item.StartLinkDragging();
            }
        }

        public void StopLinkDragging()
        {
            if(_isDragging != true)
            {
                return;

            }

            StoppedDragging();
            foreach (var item in _links)
            {
                item.StopLinkDragging();
            }



            if(AttachedPuzzleParent != null)
            {
                AttachedPuzzleParent.StopLinkDragging();
            }
        }
    }
}
