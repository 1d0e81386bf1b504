using System.Collections.Generic;

namespace SolitaireEngine
{
  /// <summary>
  /// Specialisation of Stack allowing reference to the parent game and containing rules. Specialisations of SolStack are used to indicate game behaviour
  /// e.g. Tableau, Waste, Talon etc.
  /// Talon is a stack of remaining cards, Waste is for placing Talon cars
  /// Tableau is a general stack; Foundation is where all the cards must be placed to win
  /// </summary>
  public class
  SolStack : Stack
  { // each card in the stack is a referebce to the card in the deck
    public SolGame game; public StackOrientation orientation;

    /// <summary>
    /// All four rulesets start at their defaults, so they are never null. A default ruleset accepts
    /// everything, and its win rule is met at once.
    /// </summary>
    public Ruleset buildRule, moveRule, winRule, dealRule; // only use dealRule for Talon

    public int id; public int showCards; // kluge override default of 3 pengiun style else 0 if sol match

    public bool noPlaceholder, autofill, hidden; // for talon

    public
    SolStack
    ()
    {
      buildRule = new Ruleset();
      moveRule = new Ruleset();
      winRule = new Ruleset();
      dealRule = new Ruleset();

      orientation = StackOrientation.Vertical;

      showCards = -1; // kluge override default of 3 pengiun style else 0 if sol match

      noPlaceholder = false;
    }

    public virtual void
    Init
    (SolGame g
    )
    {
      game = g;
      Clear();
    }

    public virtual bool
    CanMove
    (int index
    )
    {
      // A face-down card cannot be moved. Moving from it would also take everything above it.
      if (!CardAt(index).open)
        return false;

      int count = -1;
      if (moveRule.singleCardOnly)
        count = 1;

      return moveRule.EvaluateMove(CardsAt(index, count), this);
    }


    public virtual bool
    CanBuild
    (Stack stack
    )
    {
      if (Count == 0)
      {
        // On an empty stack the start rules are checked. A foundation that uses base cards
        // compares against its base rank, and the suit does not matter.
        Card baseCard = new Card();
        if ((this is Foundation) && ((Foundation)this).buildRule.startBaseCard)
          baseCard = new Card(Suit.Clubs, ((Foundation)this).baseRank);

        return buildRule.EvaluateStart(stack, baseCard);
      }

      Card c = TopCard();
      if (!c.open)
        return false;

      // Builds the top card plus the incoming cards into one stack so the sequence rules check how
      // they join.
      Stack con = new Stack();
      con.AddCard(c);
      con.AddStack(stack);

      return buildRule.EvaluateBuild(con, this);
    }

    public virtual bool
    CheckWin
    (
    )
    {
      return winRule.EvaluateWin(this);
    }
  }


  public class Talon : SolStack
  {
    public int reshuffleCount = 0, maxRedeals = -1, dealCount = 1;

    public bool talonDealEnabled = true;

    public Talon() { showCards = 1; }

    public override void
    Init
    (SolGame g
    )
    {
      base.Init(g);

      reshuffleCount = 0;

      // With no redeals the placeholder is hidden.
      if (maxRedeals == 0)
      {
        noPlaceholder = true;
        maxRedeals = 0;
      }
    }

    public virtual bool CanDeal()
    {
      if (!talonDealEnabled)
        return false;
      if (!dealRule.EvaluateDeal(this))
        return false;

      // Dealing is always allowed while cards remain. Once the talon is empty it depends on the
      // redeal limit, where -1 means no limit.
      if (attachments.Count > 0 && Count > 0)
        return true;

      return (attachments.Count > 0) && (reshuffleCount < maxRedeals || maxRedeals == -1);
    }

    public virtual void
    ReshuffleAndDeal
    (
    )
    {
      if (Count == 0) // shuffle 
      {

        Utility.Log("Reshuffle");
        // Only a single waste is gathered back. With more than one linked stack the count still
        // goes up, but no cards return.
        if (attachments.Count == 1)
        {
          Stack s = attachments[0];
          while (s.Count > 0)
          {
            Card c = s.PopCard();
            c.open = false; // flip cards before returing to the deck
            AddCard(c);
          }
        }

        ++reshuffleCount;
      }
      else // deal
      {
        Utility.Log("Deal");
        int delay = 0;
        foreach (SolStack s in this.attachments)
        {
          // Deals dealCount cards to each linked stack while cards remain. Each card waits 10 more
          // animation units than the one before.
          for (int i = 0; i < dealCount && Count > 0; ++i)
          {
            Card c = PopCard();
            c.open = true;
            c.delayAnimation = delay;

            s.AddCard(c);
            delay += 10;
          }
        }
      }
    }

  }

  public class Foundation : SolStack
  {
    /// <summary>
    /// Set in OnUpdate from the first foundation card placed. CanBuild uses it when startBaseCard
    /// is on.
    /// </summary>
    public Rank baseRank;
    public Foundation() { showCards = 1; }
  }
  public class Waste : SolStack
  { public Waste() { showCards = 3; orientation = StackOrientation.Horizontal; } }
  public class Discard : SolStack
  { public Discard() { showCards = 1; } }
  public class Tableau : SolStack
  { public Tableau() { } }
  public class Reserve : SolStack
  { public Reserve() { orientation = StackOrientation.Horizontal; } }
  public class Cell : SolStack
  { public Cell() { showCards = 1; } }
  public class Freecell : Cell
  { public Freecell() { } }

  public class Move
  {
    public enum MoveType { Move, Deal, OpenTop };
    public SolStack fromStack;
    public int cardIndex;
    public SolStack toStack;
    public MoveType moveType;

    public void Print()
    {
      string text = "type:" + moveType.ToString();
      if (fromStack != null)
      {
        Utility.Log("from:");
        fromStack.CardsAt(cardIndex).Print();
        text += " >from: " + fromStack.id;
      }
      if (toStack != null)
      {
        Utility.Log("to:");
        toStack.Print();
        text += " >to: " + toStack.id;
      }
      Utility.Log(text);
    }
    /// <summary>
    /// Stacks are compared by reference, not by their contents.
    /// </summary>
    public bool Equals(Move m)
    {
      return
        (fromStack == m.fromStack) && (cardIndex == m.cardIndex) && (toStack == m.toStack) && moveType == m.moveType;
    }
  }
}
