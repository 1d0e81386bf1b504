using DTT;
using SolitaireEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Klondike rules on top of SolGame: a second click within the time window sends the selected card
/// to its best move.
/// </summary>
public class KlondikeSolGame : SolGame {
   private float lastTimeClicked = 0f;
   private float maxTimeBetweenClick = .5f;
   private bool doubleClickOn = true;

    public KlondikeSolGame() {
        solver = new KlondikeSolver(this);
        OnAutoPlayToFoundation += AutoPlayCard;
    }

    /// <summary>
    ///  Custom game logic for the Klondike solitaire game.
    /// </summary>
    private void AutoPlayCard(SolStack stack) {
        // When double-click is off, every click on a selected card auto-plays it.
        if (CardComponent.SelectedInstance != null && (UnityEngine.Time.time - lastTimeClicked < maxTimeBetweenClick || !doubleClickOn)) {//if the player clicks a card within a certain time after they click another card we assume they want that card to be auto sent somewhere
            List<Move> moves = solver.FindMoves();
            int index = -1;
            for (int i = 0; i < stack.Count; i++) {
                if (stack[i].gameObject == CardComponent.SelectedInstance) {
                    index = i;
                    // Setting i past the end stops the search at the first match.
                    i = stack.Count;
                }
            }
            if (index >= 0) {
                Card card = stack[index];

                Move targetMove = null;

                // Find the move that has the fromStack as the selected card or the top card of the referenced stack.
                for (int i = 0; i < moves.Count; i++) {
                    if (card == moves[i].fromStack[moves[i].cardIndex]) {
                        targetMove = moves[i];
                        // A foundation move wins over any tableau move found for the same card.
                        if (moves[i].toStack is Foundation) { // the match was a move to a foundation so lets just return early before we find the next one as we prefer to add to foundation
                            break;
                        }
                    }
                }

                if (targetMove != null) {
                    MoveAndBuild(stack, index, targetMove.toStack);
                }

            }
        }
        // Updated on every call, so the window is measured from the previous click on any stack.
        lastTimeClicked = UnityEngine.Time.time;
    }



    public override void setClickVariables(float maxTime, bool canDoubleClick) {
        maxTimeBetweenClick = maxTime;
        doubleClickOn = canDoubleClick;
    }



}
