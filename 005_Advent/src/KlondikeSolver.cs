using System.Collections.Generic;
using SolitaireEngine;

public class KlondikeSolver : Solver {
    public KlondikeSolver(SolGame g) : base(g) {
        SolverStepAfter += KlondikeSolverStep;
    }

    /// <summary>
    /// Solver will perform this function to add more movements.
    /// </summary>
    /// <param name="intermediateSolverStacks">Foundation, tableau, waste and talon stacks in play.</param>
    public void KlondikeSolverStep(SolitaireEngine.Solver.IntermediateSolverStacks intermediateSolverStacks) {
        List<Foundation> foundations = intermediateSolverStacks.foundations;
        List<Tableau> tableaus = intermediateSolverStacks.tableaus;
        List<Tableau> tableaus2 = intermediateSolverStacks.tableaus2;
        List<Waste> wastes = intermediateSolverStacks.wastes;
        List<Talon> talons = intermediateSolverStacks.talons;

        AddMovesFromWaste(foundations, tableaus2, wastes);
        AddPredictedMovesFromTalonAndWaste(foundations, tableaus, wastes, talons);
        RemoveUnproductiveKlondikeMoves();
        RemoveDuplicateMoves();
    }

    /// <summary>
    /// Provides movements from waste to tableaus or to foundations.
    /// </summary>
    /// <param name="foundations">List of foundation stacks in play.</param>
    /// <param name="tableaus2">List of tableau stacks in play.</param>
    /// <param name="wastes">List of waste stacks in play.</param>
    private void AddMovesFromWaste(List<Foundation> foundations, List<Tableau> tableaus2, List<Waste> wastes) {
        foreach (Waste waste in wastes) {
            if (waste.Count == 0) continue;
            Tableau canMoveTableau = CanBuildAt(waste, waste.Count - 1, tableaus2);
            if (canMoveTableau != null && waste[waste.Count - 1].open) {
                AddMoveToList(waste, waste.Count - 1, canMoveTableau);
            }
            Foundation canMoveFoundation = CanBuildAt(waste, waste.Count - 1, foundations);
            if (canMoveFoundation != null && waste[waste.Count - 1].open) {
                AddMoveToList(waste, waste.Count - 1, canMoveFoundation);
            }
        }
    }

    /// <summary>
    /// Removes unnecessary Klondike moves that waste time when playing:
    ///  1. Moving kings to fresh tableaus.
    ///  2. Moving cards back and forth to the same tableaus.
    /// </summary>
    private void RemoveUnproductiveKlondikeMoves() {
        //Removes basically useless moves.
        //e.g Moving 2 card tableau to an empty stack.
        //Or moving a King to a fresh stack.
        //Moving Cards back and forth from 1 stack to another (same pair of stacks).
        //Only one of these two should be allowed the next solve.
        for (int i = 0; i < moves.Count;) {
            Move m = moves[i];
            if (m.fromStack is Tableau && m.toStack is Tableau) {
                // Null means the moved run starts at the bottom, so nothing is uncovered.
                Card fromStackCardBeforeMoved = m.cardIndex > 0 ? m.fromStack[m.cardIndex - 1] : null;
                Card toStackCardAfterPlaced = m.toStack.Count > 0 ? m.toStack.TopCard() : null;
                if (fromStackCardBeforeMoved == null && toStackCardAfterPlaced == null) {
                    moves.RemoveAt(i); //If you're moving a whole stack to an empty tableau there's no benefit. Just dealing cards from the tallon
                    continue;
                } else if (fromStackCardBeforeMoved != null && toStackCardAfterPlaced != null && fromStackCardBeforeMoved.rank == toStackCardAfterPlaced.rank && fromStackCardBeforeMoved.open) {
                    moves.RemoveAt(i);
                    continue;
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Provides movements from the prediction stack generated from draw 3 cards flipped from talon.
    /// </summary>
    /// <param name="foundations">List of foundation stacks in play.</param>
    /// <param name="tableaus">List of tableau stacks in play.</param>
    /// <param name="wastes">List of waste stacks in play.</param>
    /// <param name="talons">List of talon stacks in play.</param>
    private void AddPredictedMovesFromTalonAndWaste(List<Foundation> foundations, List<Tableau> tableaus, List<Waste> wastes, List<Talon> talons) {
        // Both lists are indexed at 0, so both need at least one stack even though only one is
        // checked here.
        if (wastes.Count > 0 || talons.Count > 0) {
            Waste waste = wastes[0];
            Talon talon = talons[0];
            int talonDealSize = talon.dealCount;

            //Find all the moves using the approriate depth of the waste and then  flip "three cards"
            // By default it'll be the last 3 cards. E.G Index [22], [23], [24]
            // Only the primary card (furthest back) can interract with the foundation or tableau.
            // Card indexes [23] and [24] will be in the Solver prediction stack will be children of [22], 
            // Thus if index [22] can be built in a place but [24] can't. It'll still be built. But it works out because the move is sent along with its children.
            for (int i = talonDealSize - 1; i < waste.Count; i = wasteIterator(i, talonDealSize, waste.Count - 1)) {
                AddPredictedMove(waste, i, tableaus, foundations);
            }

            // Find the moves connected to the classic unflipping (begin at bottom card).
            // Unflip in chunks of 3.
            // The same logic above applies to the Talon.
            for (int i = talon.Count - talonDealSize; i >= 0; i = talonIterator(i, talonDealSize)) {
                AddPredictedMove(talon, i, tableaus, foundations);
            }

            if (talon.Count > 0) {
                // Find the moves from a combined stack of waste and talon.
                // Note:::: Any moves found in this step shouldn't creae a move that would append to the foundation or tableaus of the talon or waste stacks.
                // AddPredictedMove already has the moveAndBuild referencing the talon or waste.
                SolStack combinedStack = CreateCombinedWasteAndTalon(waste, talon);
                // Moves found here are built against the talon, because the combined stack exists
                // only for this search.
                for (int i = talonDealSize - 1; i < combinedStack.Count; i = wasteIterator(i, talonDealSize, combinedStack.Count - 1)) {
                    AddPredictedMove(combinedStack, i, tableaus, foundations, talon);
                }
            }
        }
    }

    /// <summary>
    /// Creates a combined stack by copying all waste and talon cards at their corresponding indices.
    /// </summary>
    private static SolStack CreateCombinedWasteAndTalon(Waste waste, Talon talon) {
        // The waste comes first, then the talon in reverse, matching the order cards appear after
        // the talon is turned over again.
        SolStack combinedStack = new SolverPredictionSolStack(talon);

        for (int i = 0; i < waste.Count; i++) {
            combinedStack.AddCard(waste[i]);
        }

        for (int i = talon.Count - 1; i >= 0; i--) {
            combinedStack.AddCard(talon[i]);
        }

        return combinedStack;
    }

    /// <summary>
    /// Each candidate is copied alone onto a prediction stack so it can be tested as if it were the
    /// playable card.
    /// </summary>
    private void AddPredictedMove(SolStack cardStack, int i, List<Tableau> tableaus, List<Foundation> foundations, SolStack referencedStack = null) {

        // If there's no referenced stack given then just use the cardStack. We should only handle reference stacks when the cardStack is an intermittent calculation stack.
        // see, CreateCombinedWasteAndTalon
        if(referencedStack == null) {
            referencedStack = cardStack;
        }
        SolStack predictionStack = new SolverPredictionSolStack(referencedStack);
        // copy the possible card to that stack
        Card card = cardStack[i];

        predictionStack.AddCard(card);

        // if a move found then add it to the master list
        Tableau canAdd1 = CanBuildAt(predictionStack, 0, tableaus);
        if (canAdd1 != null) {
            AddMoveToList(predictionStack, 0, canAdd1);
        }
        Foundation canAdd2 = CanBuildAt(predictionStack, 0, foundations);
        if (canAdd2 != null) {
            AddMoveToList(predictionStack, 0, canAdd2);
        }
    }

    /// <summary>
    /// Removes duplicate moves from the move selection.
    /// </summary>
    private void RemoveDuplicateMoves() {
        //Removes similar moves.
        //Two or more moves that accomplish the same goal. Will remove the extra moves.
        for (int i = 0; i < moves.Count;) {
            Move m = moves[i];
            bool foundAnother = false;
            // Every copy that has an equal later or earlier move is removed until one is left, so
            // exactly one of each equal group survives.
            foreach (Move n in moves) {
                if (m == n) continue;
                if (n.Equals(m)) {
                    foundAnother = true;
                    break;
                }
            }

            if (foundAnother) {
                moves.RemoveAt(i);
            } else {
                i++;
            }
        }

    }

    /// <param name="i">Current card index in the stack.</param>
    /// <param name="dealCount">How many cards pop from waste/talon per time.</param>
    /// <param name="maxValue">Index of the last card in the waste/talon.</param>
    private int wasteIterator(int i, int dealCount, int maxValue) {
        // if it's literally one card, increment by 1 but cap at max value
        if (i == maxValue || i + dealCount <= maxValue) {
            i += dealCount;
        } else if (i + dealCount > maxValue) {
            i = maxValue;
        }

        return i;
    }

    /// <param name="i">Current card index in the stack.</param>
    /// <param name="dealCount">How many cards pop from waste/talon per time.</param>
    private int talonIterator(int i, int dealCount) {
        // Steps down by the deal size but lands once on 0 before going negative and ending the
        // loop.
        if (i == 0 || i - dealCount >= 0) {
            i -= dealCount;
        } else if (i - dealCount < 0) {
            i = 0;
        }

        return i;
    }
}
