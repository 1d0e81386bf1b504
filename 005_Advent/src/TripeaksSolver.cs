/*
 * After each solver step, and only in Tripeaks, every stack whose top card can build on stack 29
 * and has open cards gets a move to stack 29 added.
 */
using SolitaireEngine;

public class TripeaksSolver : Solver {
    public TripeaksSolver(SolitaireEngine.SolGame g) : base(g) {
        SolverStepAfter += TripeaksSolverStep;
    }

    public void TripeaksSolverStep(IntermediateSolverStacks intermediateSolverStacks) {
        if (SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS) {
            foreach (SolStack stack in game.stacks) {
                Stack fc = stack.CardsAt(stack.Count - 1);
                if (game.CanBuild(game.stacks[29], fc, stack) && fc.CountOpenCards > 0) {
                    AddMoveToList(stack, 0, game.stacks[29]);
                }
            }
        }
    }
}
