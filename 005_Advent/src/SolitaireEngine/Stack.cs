/*
 * Holds an ordered pile of Card objects whose last element is the top card. Cards can be added one
 * at a time, by suit, as a full 52-card deck, from another stack or from space-separated notation
 * parsed by Card(string). Index lookups never throw: out-of-range positions yield a new blank Card
 * whose suit is Unknown, and the multi-card copy and remove methods stop at the first such card.
 * Predicates test runs of rank order, suit and colour, and Print renders the pile with closed
 * cards hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolitaireEngine
  {
  public class Stack
    {
    public List<Card> cards;
    public UnityEngine.GameObject gameObject;
    public List<Stack> attachments;
    public float x;
    public float y;
    //-------------------------------------
    public Stack()
      {
      cards = new List<Card>();
      attachments = new List<Stack>();
      }
    //-------------------------------------
    public Stack(List<Card> cc)
      {
      // Keeps the given list itself rather than a copy, so changes made through either reference
      // show in both.
      cards = cc;
      attachments = new List<Stack>();
      }
    //-------------------------------------
    public Stack(Stack stack)
      {
      cards = new List<Card>();
      attachments = new List<Stack>();
      // Copies the list but not the cards; both stacks hold the same Card objects, so opening a
      // card in one opens it in the other.
      AddStack(stack);
      }
    //-------------------------------------
    public Stack(string nota)
      {
      cards = new List<Card>();
      attachments = new List<Stack>();
      AddNotation(nota);
      }
    //-------------------------------------
    public int Count { get { return cards.Count; } }
    //-------------------------------------
    public int CountOpenCards
      {
      get
        {
        int n = 0;
        foreach (Card card in cards)
          if (card.open)
            ++n;
        return n;
        }
      }
    //-------------------------------------
    public void OpenTopCard()
      { TopCard().open = true; }
    //-------------------------------------
    public void AddCard(String c)
      { AddNotation(c); }
    //-------------------------------------
    public void AddStack(String s)
      { AddNotation(s); }
    //-------------------------------------
    public void AddNotation(String nota)
      {
      // Each space-separated token becomes one card. For example, "HA S7 ." adds an open ace of
      // hearts, an open seven of spades and a closed blank card.
      String[] parts = nota.Split(' ');
      foreach (String note in parts)
        {
        Card card = new Card(note);
        AddCard(card);
        }
      }
    //-------------------------------------
    public Card AddCard(Card c)
      {
      cards.Add(c);
      return c;
      }
    //-------------------------------------
    public Card AddCard(Suit s, Rank r)
      {
      Card card = new Card(s, r);
      cards.Add(card);
      return card;
      }
    //-------------------------------------
    public void AddSuit(Suit s)
      {
      // Adds Ace through King, ranks 1 to 13, in order; Card(Suit, Rank) leaves each card closed.
      for (int i = 0; i < 13; ++i)
        AddCard(s, (Rank)(i + 1));
      }
    //-------------------------------------
    public void AddDeck()
      {
      // The deck is 52 closed cards in Clubs, Diamonds, Spades, Hearts order until shuffled.
      AddSuit(Suit.Clubs);
      AddSuit(Suit.Diamonds);
      AddSuit(Suit.Spades);
      AddSuit(Suit.Hearts);
      }
    //-------------------------------------
    public void AddStack(Stack s)
      {
      foreach (Card card in s.cards)
        AddCard(card);
      }
    //-------------------------------------
    public void Clear()
      {
      cards.Clear();
      }
    //-------------------------------------
    public void Shuffle(Rand r = null)
      {
      // Rebuilds the pile by drawing from a copy: each step takes r.Next() modulo the number of
      // cards left, appends that card and removes it from the copy. With four cards left, a draw
      // of 9 picks index 9 % 4 = 1. Card does not override equality, so Remove matches by
      // reference.
      if (r == null)
        r = Rand.Instance;
      int n = cards.Count;
      List<Card> copy = new List<Card>(cards);
      cards.Clear();
      while (copy.Count > 0 && n-- > 0)
        {
        int idx = (int)(r.Next() % copy.Count);
        Card card = copy[idx];
        cards.Add(card);
        copy.Remove(card);
        }
      }
    //-------------------------------------
    public Card CardAt(int idx)
      {
      // An out-of-range index returns a fresh blank card (suit and rank Unknown, closed) that
      // belongs to no stack. Callers detect it by testing suit == Unknown.
      if (idx < 0 || idx >= cards.Count)
        return new Card();
      return cards[idx];
      }
    //-------------------------------------
    public Card this[int idx]
      { get { return CardAt(idx); } }
    //-------------------------------------
    public Stack CardsAt(int idx)
      { return CardsAt(idx, -1); }
    //-------------------------------------
    public Stack CardsAt(int idx, int count)
      {
      // A count of -1 means "to the end": Count is only an upper bound, and the loop stops when
      // CardAt runs past the last card. With five cards, CardsAt(3) returns cards 3 and 4. The
      // loop also stops at any in-range card whose suit is Unknown, and the result shares its Card
      // objects with this stack.
      if (count == -1)
        count = Count;
      List<Card> cc = new List<Card>();
      while (count-- > 0)
        {
        Card card = CardAt(idx++);
        if (card.suit == Suit.Unknown)
          break;
        cc.Add(card);
        }
      return new Stack(cc);
      }
    //-------------------------------------
    public int FindCard(Card c)
      {
      for (int idx = 0; idx < cards.Count; ++idx)
        {
        Card card = cards[idx];
        // Only suit and rank are compared, so the open flag is ignored, and the first match wins.
        if (card.suit == c.suit && card.rank == c.rank)
          return idx;
        }
      return -1;
      }
    //-------------------------------------
    public Card RemoveCard(Card c)
      {
      int idx = FindCard(c);
      // With no match, idx is -1; RemoveCardAt then removes nothing and returns a blank card.
      return RemoveCardAt(idx);
      }
    //-------------------------------------
    public Card RemoveCardAt(int idx)
      {
      Card card = CardAt(idx);
      // The bounds check is repeated because CardAt returns a blank card instead of failing.
      if (idx >= 0 && idx < cards.Count)
        cards.RemoveAt(idx);
      return card;
      }
    //-------------------------------------
    public Stack RemoveCardsAt(int idx)
      { return RemoveCardsAt(idx, -1); }
    //-------------------------------------
    public Stack RemoveCardsAt(int idx, int count)
      {
      if (count == -1)
        count = Count;
      List<Card> cc = new List<Card>();
      while (count-- > 0)
        {
        // Removing at the same idx each time takes successive cards, because later ones shift
        // down. From [a,b,c,d], RemoveCardsAt(1,2) returns [b,c] and leaves [a,d].
        Card card = RemoveCardAt(idx);
        if (card.suit == Suit.Unknown)
          break;
        cc.Add(card);
        }
      return new Stack(cc);
      }
    //-------------------------------------
    public Card TopCard()
      { return CardAt(Count - 1); }
    //-------------------------------------
    public Card PopCard()
      {
      // On an empty stack idx is -1, so a blank card is returned and nothing is removed.
      int idx = Count - 1;
      Card card = CardAt(idx);
      RemoveCardAt(idx);
      return card;
      }
    //-------------------------------------
    public void MoveCards(int idx, Stack toStack)
      {
      // Moves the card at idx and every card above it onto toStack in their current order. For
      // example, moving from 2 in [a,b,c,d] appends c, then d.
      Stack s = RemoveCardsAt(idx, Count);
      toStack.AddStack(s);
      }
    //-------------------------------------
    public int CountCloseCards()
      {
      int count = 0;
      foreach (Card card in cards)
        if (!card.open) ++count;
      return count;
      }
    //-------------------------------------
    public bool IsAscendingRank()
      {
      // Each card must be exactly one rank above the one before it, so an empty or one-card stack
      // passes. A card of rank Unknown fails after a known rank, but the card that follows it is
      // not compared.
      Rank prevRank = Rank.Unknown;
      foreach (Card card in cards)
        {
        if (prevRank != Rank.Unknown && prevRank + 1 != card.rank)
          return false;
        prevRank = card.rank;
        }
      return true;
      }
    //-------------------------------------
    public bool IsDescendingRank()
      {
      Rank prevRank = Rank.Unknown;
      foreach (Card card in cards)
        {
        // This is the same walk with each card one rank lower; K Q J passes. An Ace followed by a
        // blank also passes, since Ace - 1 is Unknown (0).
        if (prevRank != Rank.Unknown && prevRank - 1 != card.rank)
          return false;
        prevRank = card.rank;
        }
      return true;
      }
    //-------------------------------------
    public bool IsAscendingOrDescendingRank()
      {
      Rank prevRank = Rank.Unknown;
      foreach (Card card in cards)
        {
        // Each step may go up or down independently, so 5 6 5 4 passes; no single direction is
        // required.
        if (prevRank != Rank.Unknown && prevRank - 1 != card.rank && prevRank + 1 != card.rank)
          return false;
        prevRank = card.rank;
        }
      return true;
      }
    //-------------------------------------
    public bool IsSameSuit()
      {
      Suit prevSuit = Suit.Unknown;
      foreach (Card card in cards)
        {
        // Comparison starts at the first card with a known suit. A blank card after that fails,
        // and the card after a blank is not compared.
        if (prevSuit != Suit.Unknown && prevSuit != card.suit)
          return false;
        prevSuit = card.suit;
        }
      return true;
      }
    //-------------------------------------
    public bool IsSameRank()
      {
      Rank prevRank = Rank.Unknown;
      foreach (Card card in cards)
        {
        if (prevRank != Rank.Unknown && prevRank != card.rank)
          return false;
        prevRank = card.rank;
        }
      return true;
      }
    //-------------------------------------
    public bool IsSameColor()
      {
      SuitColor prevSuit = SuitColor.Unknown;
      foreach (Card card in cards)
        {
        // Clubs and Spades count as one colour and Diamonds and Hearts as the other; blanks follow
        // the same rule as in IsSameSuit.
        if (prevSuit != SuitColor.Unknown && prevSuit != card.GetColor())
          return false;
        prevSuit = card.GetColor();
        }
      return true;
      }
    //-------------------------------------
    public bool IsAlternatingColors()
      {
      SuitColor prevSuit = SuitColor.Unknown;
      foreach (Card card in cards)
        {
        // Adjacent cards must differ in colour, so red, black, red passes. A blank (colour
        // Unknown) differs from every colour, so it passes and the card after it is not compared.
        if (prevSuit != SuitColor.Unknown && prevSuit == card.GetColor())
          return false;
        prevSuit = card.GetColor();
        }
      return true;
      }
    //-------------------------------------
    public String Print()
      {
      String s = "";
      foreach (Card card in cards)
        {
        if (s.Length > 0) s += " ";
        // Closed cards print as "??", not the "." that GetNotation gives. Read back through
        // AddNotation, "??" becomes an open card with Unknown suit and rank.
        if (!card.open)
          s += "??";
        else
          s += card.GetNotation();
        }
      return s;
      }
    }
  }
