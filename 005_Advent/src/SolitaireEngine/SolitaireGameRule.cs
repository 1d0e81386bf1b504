using SolitaireEngine;

namespace SolitaireEngine
{
  /// <summary>
  /// rules for card stack operations. -1 means undefined
  /// max numbers
  /// numerical rules
  /// color rules
  /// empty rules
  /// start rules
  /// stack total rules
  /// </summary>
  public class
  Ruleset
  {
    public enum RuleType  /// <summary>
                          /// rule types
                          /// </summary>
    { Build, Move, Win, Deal }

    public int
    totalCards = -1  // total cards the stack must hold to win

    ,
    maxCards = -1  // max total cards in the stack

    ,
    totalValue = -1  // the value of the cards in the stack

    ;
    public bool allowNone; // never allow building e.g. output only

    public bool ascending;
    public bool descending;

    public bool sameSuit;
    public bool sameRank;
    public bool sameColor;
    public bool alternateColor;

    public bool startKing; // entire stack starts with king
    public bool startAce; // entire stack starts with ace
    public bool startAny; // entire stack may start with any card
    public bool startBaseCard; // entire stack starts with any card of the base card of other stacks
    public bool ascendingOrDescending; // either ascending or descending. NOTE either must also be selected

    public bool entireColumn; // move must include the entire column (select the base card of the stack)
    public bool wrapKingAce; // wrap king/ace as in double piles

    public bool emptyLinks; // the linked stacks must be empty
    public bool noEmptyLinks; // no links may be empty
    public bool singleCardOnly; // only move single cards
    public bool topCardOnly; // solitaire rule that says only the top card can be moved to an empty pile

    public string
    lastFail = ""
    ;
    /// <summary>
    /// Records the failure reason and returns false, so callers can write "return fail(...)".
    /// </summary>
    public bool fail(string s)
    {
      lastFail = s;
      return false;
    }

    public bool
        Evaluate(Stack stack)
    {
      // Clears the reason from the previous call. lastFail is empty after every pass and names the
      // first failed rule otherwise.
      lastFail = "";

      if (allowNone)
        return fail("allowNone");

      if (!skipAscendingDescendingRule)
      {
        // Setting both ascending and descending acts the same as ascendingOrDescending.
        if (ascendingOrDescending || (ascending && descending))
        {
          if (!stack.IsAscendingOrDescendingRank())
            return fail("ascendingOrDescending");
        }
        else
        {
          if (ascending && !stack.IsAscendingRank())
            return fail("ascending");
          if (descending && !stack.IsDescendingRank())
            return fail("descending");
        }
      }

      if (alternateColor && !stack.IsAlternatingColors())
        return fail("alternateColor");
      if (sameColor && !stack.IsSameColor())
        return fail("sameColor");

      if (sameSuit && !stack.IsSameSuit())
        return fail("sameSuit");

      if (sameRank && !stack.IsSameRank())
        return fail("sameRank");

      return true;
    }

    public bool
    EvaluateMove
    (Stack s, Stack moveFrom
    )
    {
      lastFail = "";

      // topCardOnly rejects any move of more than one card.
      if (topCardOnly && s.Count > 1)
        return fail("topCardOnly");

      if (emptyLinks)
        foreach (Stack c in moveFrom.attachments)
          if (c.Count > 0)
            return fail("emptyLinks");

      // entireColumn passes only when the moved cards are the whole source stack.
      if (entireColumn && s.Count != moveFrom.Count)
        return fail("entireColumn");

      return Evaluate(s);
    }
    public bool
    EvaluateBuild
    (Stack s, Stack buildOn
    )
    {
      lastFail = "";

      if (singleCardOnly && buildOn.Count >= 1)
        return fail("singleCardOnly");

      if (maxCards != -1)
      {
        // Counts the incoming cards only: s holds the target's top card plus the moved cards, so
        // one is subtracted. Example: top card plus 3 moved onto a stack of 5 gives 3 - 1 + 5 = 7.
        int actualCards = s.Count - 1 + buildOn.Count;
        if (actualCards > maxCards)
          return false;
      }

      if (totalValue != -1)
      {
        // Pair rule: the candidate must be exactly the target's top card plus one moved card, and
        // their ranks must sum to totalValue.
        if (s.Count != 2)
          return fail("totalValue count:" + buildOn.Count);
        int sval = ((int)s[0].rank) + ((int)s[1].rank);
        if (sval != totalValue)
          return fail("totalValue " + sval + "/" + totalValue);
      }

      // if wrapping king and ace, can allow ajoining:
      // asceding: King of Clubs  -  Ace of Clubs  - ascending: 12  --  1
      // descending: Ace of Clubs  -  King of Clubs  - descending: 1  --  12
      // only the first two cards are kept for evaluation
      skipAscendingDescendingRule = false;
      // Trims s in place to its first two cards, so the caller's stack is changed and the later
      // checks see only the adjoining pair.
      if (wrapKingAce || startBaseCard)
      {
        if (s.Count > 1)
        {
          if (ascending && s[0].rank == Rank.King && s[1].rank == Rank.Ace)
            skipAscendingDescendingRule = true;
          else if (descending && s[0].rank == Rank.Ace && s[1].rank == Rank.King)
            skipAscendingDescendingRule = true;
        }

        while (s.Count > 2)
          s.PopCard();
      }

      bool e = Evaluate(s);
      return e;
    }

    /// <summary>
    /// Set by EvaluateBuild and read by Evaluate. EvaluateStart, EvaluateMove and EvaluateWin do
    /// not reset it, so they see the value the last build check left.
    /// </summary>
    bool skipAscendingDescendingRule = false;

    public bool
    EvaluateStart
    (Stack s, Card baseCard
    )
    {
      lastFail = "";

      if (!Evaluate(s))
        return false;

      if (maxCards != -1 && s.Count > maxCards)
        return fail("maxCards");

      if (startKing && s[0].rank != Rank.King)
        return fail("startKing");

      if (startAce && s[0].rank != Rank.Ace)
        return fail("startAce");

      // A base rank of 0 means no base has been set yet, so any starting card is allowed.
      if (startBaseCard && baseCard.rank != 0 && baseCard.rank != s[0].rank)
        return fail("startBaseCard");

      return true;
    }

    public bool
    EvaluateDeal
    (Stack s
    )
    {
      lastFail = "";

      if (noEmptyLinks)
        foreach (Stack c in s.attachments)
          if (c.Count == 0)
            return fail("noEmptyLinks");

      return true;
    }

    public bool
    EvaluateWin
    (Stack s
    )
    {
      lastFail = "";

      if (!Evaluate(s))
        return false;

      // -1 skips the count check, so the win then depends only on the sequence rules.
      if (totalCards != -1 && s.Count != totalCards)
        return fail("totalCards");

      return true;
    }

  };
} // end NAMESPACE
