namespace SolitaireEngine
  {
  /// <summary>
  /// Unknown is 0, so a blank card or unset field reads as Unknown.
  /// </summary>
  public enum SuitColor
    {
    Unknown = 0,
    Red,
    Black
    }
  /// <summary>
  /// This enum order differs from the order of Stack.AddDeck, which adds Spades before Hearts.
  /// </summary>
  public enum Suit
    {
    Unknown = 0,
    Clubs,
    Diamonds,
    Hearts,
    Spades
    }
  //-------------------------------------
  public enum Rank : int
    {
    Unknown = 0,
    Ace = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8,
    Nine = 9,
    Ten = 10,
    Jack = 11,
    Queen = 12,
    King = 13
    }
  //-------------------------------------
  public class Card
    {
    public Suit suit;
    public Rank rank;
    public bool open;
    /// <summary>
    /// The card's object on the board and where the layout puts it; delayAnimation is the number
    /// of animation frames the card waits before it moves.
    /// </summary>
    public UnityEngine.GameObject gameObject;
    public float x, y;
    public int delayAnimation;
    //-------------------------------------
    public Card()
      {
      suit = Suit.Unknown;
      rank = Rank.Unknown;
      open = false;
      }
    //-------------------------------------
    public Card(Suit s, Rank r)
      {
      suit = s;
      rank = r;
      }
    //-------------------------------------
    /// <summary>
    /// Reads a number written by GetHash.
    /// </summary>
    public Card(int hash)
      {
      open = (hash & 1) != 0;
      rank = (Rank)((hash >> 1) & 15);
      suit = (Suit)(hash >> 5);
      }
    //-------------------------------------
    /// <summary>
    /// Suit, rank and the open flag in one number: suit * 32 + rank * 2 + open.
    /// </summary>
    public int GetHash()
      { return ((int)suit << 5) | ((int)rank << 1) | (open ? 1 : 0); }
    //-------------------------------------
    /// <summary>
    /// The card's sprite index: Clubs, Diamonds, Hearts, Spades, each Ace to King (0-51).
    /// </summary>
    public int GetIndex()
      { return ((int)suit - 1) * 13 + (int)rank - 1; }
    //-------------------------------------
    public Card(string note)
      {
      // Any one-character token is a blank card; "." and anything else leave it closed.
      if (note.Length == 1)
        {
        suit = Suit.Unknown;
        rank = Rank.Unknown;
        open = false;
        return;
        }
      open = true;
      char sr = note[0];
      switch (sr)
        {
        case 'C': suit = Suit.Clubs; break;
        case 'D': suit = Suit.Diamonds; break;
        case 'S': suit = Suit.Spades; break;
        case 'H': suit = Suit.Hearts; break;
        }
      // Ranks use single characters: A, T, J, Q, K or a digit 2-9; unknown letters leave suit or
      // rank Unknown.
      char rr = note[1];
      switch (rr)
        {
        case 'A': rank = Rank.Ace; break;
        case 'T': rank = Rank.Ten; break;
        case 'J': rank = Rank.Jack; break;
        case 'Q': rank = Rank.Queen; break;
        case 'K': rank = Rank.King; break;
        default:
          int rk;
          if (int.TryParse(rr.ToString(), out rk))
            rank = (Rank)rk;
          break;
        }
      }
    //-------------------------------------
    public string GetNotation()
      {
      // Closed cards always print ".", so suit and rank never show.
      if (!open) return ".";
      string s = "";
      switch (suit)
        {
        case Suit.Clubs: s += 'C'; break;
        case Suit.Diamonds: s += 'D'; break;
        case Suit.Spades: s += 'S'; break;
        case Suit.Hearts: s += 'H'; break;
        }
      switch (rank)
        {
        case Rank.Ace: s += 'A'; break;
        case Rank.Ten: s += 'T'; break;
        case Rank.Jack: s += 'J'; break;
        case Rank.Queen: s += 'Q'; break;
        case Rank.King: s += 'K'; break;
        // Numeric ranks print as their number, e.g. Seven as "7", so "H7" round-trips through
        // Card(string).
        default: s += ((int)rank).ToString(); break;
        }
      return s;
      }
    //---------------------------------------
    public SuitColor GetColor()
      {
      switch (suit)
        {
        case Suit.Clubs: case Suit.Spades: return SuitColor.Black;
        case Suit.Diamonds: case Suit.Hearts: return SuitColor.Red;
        default: return SuitColor.Unknown;
        }
      }
    }
  }
