/*
 * Three game variants (freecell, pyramid, spider) derive from SolGame, and SolGame.InstantiateGame
 * picks one by building the type name "SolGame_" plus the lowercased game class. Each variant
 * replaces click handling, update handling or both. Moves are scheduled with EnqueueMoveAndBuild
 * rather than run at once, and HasQueuedMoves runs them one per call, calling OnUpdate after each.
 * In the freecell variant, CanMove stores the source stack and index in a shared Move field;
 * CanBuildWithFreecells and MoveAndBuildWithFreecells read that field, so CanMove must be called
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolitaireEngine
{
  public class SolGame_freecell : SolGame
  {

    /// <summary>
    /// Set by CanMove and read by the two freecell build methods; only fromStack and cardIndex are
    /// used.
    /// </summary>
    Move move;
    public SolGame_freecell()
    {
      move = new Move();
      Utility.Log("customized game freecell");
    }



    public override bool
    CanMove
    (SolStack from, int index
    )
    {
      move.fromStack = from;
      move.cardIndex = index;

      return from.CanMove(index);
    }

    public List<SolStack> GetFreeCells()
    {
      // Freecell derives from Cell, so empty Freecells are collected here too, and empty tableaus
      // follow them.
      List<SolStack> freeCells = new List<SolStack>();

      foreach (Cell c in FindStacks<Cell>())
        if (c.Count == 0)
          freeCells.Add(c);

      foreach (Tableau c in FindStacks<Tableau>())
        if (c.Count == 0)
          freeCells.Add(c);

      return freeCells;
    }

    public override bool
          CanBuildWithFreecells(SolStack to, Stack stack, SolStack from)
    {
      if (to.CanBuild(stack))
        return true;

      if (from is Freecell)
        return false;

      // Each free spot can hold one card, so with cs free spots a run of cs + 1 cards can be
      // moved; the loop tries the largest run first. Example: 2 free spots on a 7-card source
      // tries index 4 (3 cards), then index 5 (2 cards).
      int size = GetFreeCells().Count;
      for (int cs = size; cs > 0; --cs)
      {
        // A fresh stack is taken on each pass because CanBuild may pop cards off it when the
        // source allows single cards only.
        Stack s = move.fromStack.CardsAt(move.fromStack.Count - 1 - cs);

        if (CanBuild(to, s, move.fromStack))
        {
          return true;
        }
      }

      return false;
    }

    public override bool MoveAndBuildWithFreecells(SolStack from, int index, SolStack to)
    {
      List<SolStack> freeCells = GetFreeCells();
      int size = freeCells.Count;
      for (int cs = size; cs > 0; --cs)
      {
        Stack s = move.fromStack.CardsAt(move.fromStack.Count - 1 - cs);

        if (CanBuild(to, s, move.fromStack))
        {
          SaveState();

          // Parks every card of the run except its base in the free spots, top card first, so
          // freeCells[0] gets the topmost card.
          for (int i = 0; i < s.Count - 1; ++i)
            EnqueueMoveAndBuild(move.fromStack, move.fromStack.Count - 1 - i, freeCells[i]);

          // The queued moves before this one have not run yet, so the stack's Count is unchanged
          // and Count - s.Count still points at the run's base card.
          EnqueueMoveAndBuild(move.fromStack, move.fromStack.Count - s.Count, to);

          // Brings the parked cards back in reverse order of parking. Example with 3 cards: top to
          // cell 0, next to cell 1, base to target, then cell 1, then cell 0.
          for (int i = 0; i < s.Count - 1; ++i)
            EnqueueMoveAndBuild(freeCells[s.Count - 1 - i - 1], 0, to);


          return false;
        }
      }
      return false;

    }

    public bool AutoPlayToFreeCell(SolStack s)
    {
      if (s is Freecell) // do not autoplay a free cell
        return false;
      foreach (Freecell c in this.FindStacks<Freecell>())
      {
        {
          // Only the top card is offered, and it goes to the first Freecell whose rules accept it.
          Stack card = s.CardsAt(s.Count - 1);
          if (CanBuild(c, card, s))
          {
            MoveAndBuild(s, s.Count - 1, c);

            return true;
          }
        }
      }
      return false;
    }

    public override bool OnClickCard(SolStack s)
    {

      if (IsWon())
        return false;

      if (s.Count == 0)
        return false;
      if (AutoPlayToFoundation(s))
        return true;

      // Reached when no foundation move returned true, so a free cell is tried next.
      return AutoPlayToFreeCell(s);
    }

  }

  public class SolGame_pyramid : SolGame
  {
    public SolGame_pyramid()
    {
      Utility.Log("customized game pairing");
    }

    public override bool OnClickCard(SolStack s)
    {
      // Clicking only triggers the pairing scan; the click itself never reports a move.
      OnUpdate();
      return false;
    }

    /// <summary>
    /// Replaces the base update entirely, so the base card flipping, autofill and foundation
    /// base-rank steps do not run for this game.
    /// </summary>
    public override void OnUpdate()
    {
      Ruleset r = new Ruleset();

      r.emptyLinks = true;

      Discard d = this.FindStack<Discard>();

      // check for Pairing two cards adding up to 13
      foreach (Cell cell in this.FindStacks<Cell>())
      {
        // With an empty stack and only emptyLinks set, this passes just when none of the cell's
        // attached stacks hold cards, meaning the cell is uncovered.
        if (r.EvaluateMove(new Stack(), cell))
        {
          // evaluate the value of the Cell
          int value = 0;
          foreach (Card c in cell.cards)
            value += (int)c.rank;

          // The whole cell is moved from index 0, so all its cards go to the discard together.
          if (value == 13)
            EnqueueMoveAndBuild(cell, 0, d);
        }
      }


      // check for any King -- Aces are placed into the Cells
      Waste waste = this.FindStack<Waste>();
      if (waste != null)
      {
        if (waste.TopCard().rank == Rank.King)
          EnqueueMoveAndBuild(waste, waste.Count - 1, d);
      }
    }
  }

  public class SolGame_spider : SolGame
  {

    public SolGame_spider()
    {
      Utility.Log("customized game spider");
    }
    public override void OnUpdate()
    {
      // move tableau of 13 onto empty space
      foreach (Tableau tableau in FindStacks<Tableau>())
      {
        // The last 13 cards must all be open and movable under the tableau's move rule before they
        // are cleared. Example: a 20-card tableau moves cards from index 7.
        if (tableau.CountOpenCards >= 13)
          if (CanMove(tableau, tableau.Count - 13))
            foreach (Foundation foundation in FindStacks<Foundation>())
              if (foundation.Count == 0)
              {
                EnqueueMoveAndBuild(tableau, tableau.Count - 13, foundation);
                // Stops at the first empty foundation so one run fills one foundation.
                break;
              }
      }
    }

  }
}
