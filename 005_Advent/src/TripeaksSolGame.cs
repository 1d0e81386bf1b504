/*
 * Tripeaks rules on the shared engine. Auto-play moves a stack's top card onto stack 29, each move
 * scores through a growing combo, and a new game picks one random bonus location. The game is lost
 * once the solver finds no moves.
 */
using SolitaireEngine;

public class TripeaksSolGame : SolGame {
    public TripeaksSolGame() {
        solver = new TripeaksSolver(this);
        // autoplay card
        OnAutoPlayToFoundation += AutoPlayCard;
        OnBeforeWinCheck += ComboCheck;
        OnNewSolGame += SelectNewBonusCardLocation;
        OnCheckGameOverCondition += GameOverCheck;
    }

    void AutoPlayCard(SolStack stack) {
        Stack cards = stack.CardsAt(stack.Count - 1);
        if (CanBuild(stacks[29], cards, stack)) { // if move is legal
            MoveAndBuild(stack, stack.Count - 1, stacks[29]);
        }
    }

    void ComboCheck(Move m) {
        // Example: with combo 2 and no bonus, the score rises by 3 and combo becomes 3. Moving
        // from a bonus location first adds comboBonus to combo.
        if (comboBonusCardLocations.Contains(m.fromStack.id) && SolitaireComponent.bonusCardsStatus == BonusCards.ON) {
            combo += comboBonus;
        }
        score += (1 + combo);
        combo++;

        if (pyramidClearStacks.Contains(m.fromStack.id)) {
            score += pyramidClearScore;
        }
    }

    void SelectNewBonusCardLocation() {
        comboBonusCardLocations.Clear();
        // Integer Range excludes the upper bound, giving ids 1 to 18.
        comboBonusCardLocations.Add(UnityEngine.Random.Range(1, 19));
    }

    bool GameOverCheck() {
        if (solver.FindMoves().Count == 0) {
            Utility.Log("You out of moves!");
            isLoss = true;
            return true;
        }
        return false;
    }
}
