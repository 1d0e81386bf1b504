/*
 * Finds legal moves for the current board by asking the game's CanBuild about every open card
 * position in the tableaus. Tableau-to-foundation moves are collected before tableau-to-tableau
 * moves, so a caller taking the first move, as KlondikeAutoCompleteMove does, prefers the
 * foundation. The protected events let derived solvers add steps before and after the built-in
 * scan using the same stack lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolitaireEngine
{
  public class Solver
  {
    protected SolGame game;

    /// <summary>
    /// Reused for every call: FindMoves clears and refills it and returns this same list, so a
    /// caller's earlier result changes on the next call.
    /// </summary>
    protected List<Move> moves;

    /// <summary>
    /// Groups the stack lists so the before and after steps see what FindMoves scans.
    /// </summary>
    public struct IntermediateSolverStacks
    {
      public List<Foundation> foundations;
      public List<Tableau> tableaus;
      public List<Tableau> tableaus2;
      public List<Waste> wastes;
      public List<Talon> talons;
    }
    protected delegate void SolverStep(IntermediateSolverStacks intermediateStacks);

    protected event SolverStep SolverStepBefore;
    protected event SolverStep SolverStepAfter;

    public Solver(SolGame g)
    {
      game = g;
      moves = new List<Move>();
    }


    // CanMove: can I take the entire card stack from this position
    // CanBuild: can I add this card stack to a stack -- row or pile

    protected T CanBuildAt<T>(SolStack from, int index, List<T> to)
    {
      foreach (T c in to)
      {
        // Taken anew for each target because game.CanBuild may pop cards from the stack it is
        // given.
        Stack stack = from.CardsAt(index);


        if (game.CanBuild(c as SolStack, stack, from))
          return c;
      }
      // Null for stack types when no target accepts the cards.
      return default(T);
    }

    public List<Move> FindMoves()
    {
      moves.Clear();

      List<Foundation> foundations = game.FindStacks<Foundation>();
      List<Tableau> tableaus = game.FindStacks<Tableau>();
      // A second list of the same tableaus used as targets; a tableau may appear as its own
      // target.
      List<Tableau> tableaus2 = game.FindStacks<Tableau>();
      List<Waste> wastes = game.FindStacks<Waste>();
      List<Talon> talons = game.FindStacks<Talon>();

      IntermediateSolverStacks state = new IntermediateSolverStacks
      {
        foundations = foundations,
        tableaus = tableaus,
        tableaus2 = tableaus2,
        wastes = wastes,
        talons = talons
      };

      SolverStepBefore?.Invoke(state);

      foreach (Tableau t in tableaus)
      {
        for (int index = 0; index < t.Count; ++index)
        {
          Foundation tf = CanBuildAt(t, index, foundations);
          // The open check comes after the build test, so a closed card is tested but never
          // listed.
          if (tf != null && t[index].open)
          {
            if (tf != null)
            {
              AddMoveToList(t, index, tf);
              continue;
            }
          }
        }
      }

      // do tableau to tableau moves last as they are the most labourious
      foreach (Tableau i in tableaus)
        for (int j = 0; j < i.Count; j++)
        {
          Tableau t = CanBuildAt(i, j, tableaus2);
          if (t != null && i[j].open)
            AddMoveToList(i, j, t);
        }

      //intermediate step to assist the solver; specific solvers can overwrite these
      SolverStepAfter?.Invoke(state);

      return moves;
    }

    private void Print()
    {
      foreach (Move m in moves)
        m.Print();
    }

    protected void AddMoveToList(SolStack fromStack, int cardIndex, SolStack toStack)
    {
      Move m = new Move();
      m.fromStack = fromStack;
      m.cardIndex = cardIndex;
      m.toStack = toStack;
      m.moveType = Move.MoveType.Move;

      moves.Add(m);
    }
  }

  // END CLASS


  /// <summary>
  /// generic predictions
  /// </summary>
  public class SolverPredictionSolStack : SolStack
  {
    /// <summary>
    /// Only stored here; this type adds no behaviour of its own.
    /// </summary>
    public SolStack referencedStack;

    public SolverPredictionSolStack(SolStack referencedStack)
    {
      this.referencedStack = referencedStack;
    }
  }
}
