/*
 * Tap-to-move for Spider: each auto-play request on a card moves it to one legal destination, and
 * repeated taps on the same card cycle through the others. AutoPlayCard caches the destinations in
 * spiderStacks and advances spiderTapMoveIndex. A talon deal or ResetSpiderLastCardClicked sets
 * refreshSpiderStacks, so the next tap rebuilds the list.
 */
using System.Collections.Generic;
using SolitaireEngine;
using UnityEngine;

public class SpiderSolGame : SolitaireEngine.SolGame_spider {
    /// <summary>
    /// The card moved by the last tap. Tapping any other card rebuilds the list and restarts the
    /// cycle at index 0.
    /// </summary>
    private Card spiderLastCardClicked = null;

    private int spiderTapMoveIndex;
    private List<SolStack> spiderStacks = new List<SolStack>();
    private bool refreshSpiderStacks = true;

    public SpiderSolGame() {
        // autoplay card
        OnAutoPlayToFoundation += AutoPlayCard;
        OnTalonDeal += RefreshSpiderTapToMoveList;
    }

    /// <summary>
    /// Ignores its arguments and only marks the cached destinations as stale.
    /// </summary>
    public void ResetSpiderLastCardClicked(SolStack from, int cardIndex, SolStack to) {
        RefreshSpiderTapToMoveList();
    }

    public void RefreshSpiderTapToMoveList() {
        refreshSpiderStacks = true;
    }

    public void AutoPlayCard(SolStack stack) {
        int selectedCardIndex = -1;
        //find the index of the selected card in the stack
        for (int i = 0; i < stack.Count; i++) {
            if (stack[i].gameObject == CardComponent.SelectedInstance) {
                selectedCardIndex = i;
                break;
            }
        }

        if (selectedCardIndex >= 0) {
            // The list is rebuilt when marked stale or when a different card is tapped. Otherwise
            // the cached destinations keep cycling.
            if (refreshSpiderStacks || spiderLastCardClicked != stack[selectedCardIndex]) {
                List<Tableau> tbs = FindStacks<Tableau>();
                List<Move> moves = new List<Move>();
                Stack c = stack.CardsAt(selectedCardIndex);
                foreach (Tableau t in tbs) {
                    if (CanBuild(t, c, stack)) {
                        moves.Add(new Move() {
                            fromStack = stack, cardIndex = selectedCardIndex, toStack = t,
                            moveType = Move.MoveType.Move
                        });
                    }
                }

                foreach (Move m in moves) {
                    Transform t = m.fromStack[m.cardIndex].gameObject.transform;
                    Transform f = m.toStack.Count > 0
                        ? m.toStack.TopCard().gameObject.transform
                        : m.toStack.gameObject.transform;
                    // Debug only: draws a two-second line from the card to each destination's top
                    // card, or to the empty stack. The first 90% is black and the tip is red.
                    Debug.DrawLine(t.position, Vector3.Lerp(t.position, f.position, 0.9f), Color.black, 2f);
                    Debug.DrawLine(Vector3.Lerp(t.position, f.position, 0.9f), f.position, Color.red, 2f);
                }

                spiderStacks.Clear();
                foreach (Move m in moves) {
                    spiderStacks.Add(m.toStack);
                }

                // Empty destinations are pulled out and only the first is re-added at the end.
                // Non-empty targets therefore come first, and several empty columns count as one
                // choice.
                List<SolStack> emptyStacks = new List<SolStack>();
                for (int i = 0; i < spiderStacks.Count;) {
                    if (spiderStacks[i].Count == 0) {
                        emptyStacks.Add(spiderStacks[i]);
                        spiderStacks.RemoveAt(i);
                    } else {
                        i++;
                    }
                }
                if (emptyStacks.Count > 0) {
                    spiderStacks.Add(emptyStacks[0]);
                }

                // The source stack joins the cycle only if another destination exists and the card
                // above is exactly one rank higher. For example, an 8 above a 7 gives 8 - 7 = 1.
                if (spiderStacks.Count > 0 && selectedCardIndex > 0 && (int)stack[selectedCardIndex - 1].rank - (int)stack[selectedCardIndex].rank == 1) {
                    spiderStacks.Add(stack);
                }
                refreshSpiderStacks = false;
            }


            if (spiderStacks.Count > 0) {
                // Restart at the first destination for a new card, or when a shorter rebuilt list
                // leaves the index out of range.
                if (spiderLastCardClicked != stack[selectedCardIndex] || spiderTapMoveIndex >= spiderStacks.Count) {
                    spiderTapMoveIndex = 0;
                }

                Move moveFound = new Move() {
                    fromStack = stack, cardIndex = selectedCardIndex, toStack = spiderStacks[spiderTapMoveIndex],
                    moveType = Move.MoveType.Move
                };
                spiderLastCardClicked = stack[selectedCardIndex];
                MoveAndBuild(stack, selectedCardIndex, moveFound.toStack);

                // The index wraps around: with [A, B, source], taps go A, B, source, A.
                spiderTapMoveIndex = (spiderTapMoveIndex + 1) % spiderStacks.Count;
            }
        }
    }

}
