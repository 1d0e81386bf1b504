using System;
using System.Collections.Generic;

using UnityEngine;

namespace SolitaireEngine
{
  /// <summary>
  /// encapsulation of the game engine; contains the stacks of the game and handles the logic
  /// </summary>
  public class
  SolGame : GameInfo
  {
    public delegate void CardFlipAction(Move move);
    public delegate void MoveAndBuildAction(SolStack from, int cardIndex, SolStack to);
    public delegate void CardStackAction(SolStack stack);

    public event MoveAndBuildAction OnMoveAndBuild;
    public event CardFlipAction OnBeforeWinCheck;
    public event CardFlipAction OnCardFlipped;
    public event Action OnQueuedMovesCompleted;
    public event Action OnTalonDeal;
    public event Action OnNewSolGame;
    public event Func<bool> OnCheckGameOverCondition;
    public event CardStackAction OnAutoPlayToFoundation;

    private int testSeed = 0;

    public Solver solver;

    public History history;

    public List<SolStack> stacks = new List<SolStack>(); // the card stacks

    public bool seededGame = true;

    public float time = 0; // the time elapsed in seconds

    public bool timePaused = false; // switch to allow pausing time
    public int score = 0, combo = 0, pyramidClearScore = 15, talonDealScore = 0;
    public List<int> pyramidClearStacks = new List<int>() { 1, 2, 3 };
    public List<int> comboBonusCardLocations = new List<int>();
    public  int comboBonus = 4;
    public bool enablePointerUpCardSelection = true;



    protected bool isWon = false, isLoss; // toggled when the game is won or loss

    protected bool requiresGraphicsUpdate = false;

    private List<Move> queuedMoves = new List<Move>();
    private int moves = 0;

    private float lastUpdateTime = 0;

    private bool didMoveToFoundation = false;

    private Rand gameRandom = new Rand();

    private int currentSeed;


    private Interpreter interpreter;



    public
    SolGame()
    {
      interpreter = new Interpreter(this);
      history = new History(this);
      solver = new Solver(this);
    }

    static public SolGame InstantiateGame(string game, string gameClass)
    {
      // use reflection to instantiate correct type based on class name e.g. SolGame_Custom
      string ns = new Card().GetType().Namespace; // namespace of the card type
      // Takes the part of the game name before the first underscore; it is used when no
      // gameClass is given. Example: "freecell_easy" gives "freecell", which resolves to
      // SolGame_freecell.
      string progClass = (game + "_").Split('_')[0];
      if (gameClass == null)
        gameClass = progClass;
      string nstype0 = ns + ".SolGame_" + gameClass.ToLower().Replace(".txt", "");
      string nstype1 = ns + ".SolGame_" + progClass.ToLower().Replace(".txt", "");

      // use reflection to instantiate the derived type
      Type type = Type.GetType(nstype0);
      if (type == null)
        type = Type.GetType(nstype1);
      if (type != null)
      {
        return (SolGame)Activator.CreateInstance(type);
      }
      // Unknown game names fall back to the base engine.
      return new SolGame();
    }

    public bool LoadFile(string path)
    {
      string allText = "";
      try
      {
        System.IO.StreamReader sr = new System.IO.StreamReader(path);
        while (!sr.EndOfStream)
        {
          // Lines are trimmed and lower-cased before interpretation, so the description text is
          // not case sensitive.
          string line = sr.ReadLine().Trim().ToLower();

          allText += line + "\n";
        }

        sr.Close();
      }
      catch (System.IO.IOException e)
      {
        Utility.Log("Error " + e.Message);
        return false;
      }
      return LoadText(allText);
    }

    public bool LoadText(string text)
    {
      return interpreter.LoadText(text);
    }

    public string Print()
    {
      string text = "";
      int i = 0;
      foreach (SolStack s in stacks)
      {
        text += i++ + ". " + s.ToString() + "(" + s.x + "," + s.y + ")\n";
        text += s.Print();
        text += "\n";
      }
      Utility.Log(text);
      return text;
    }

    public void PrintRules()
    {
      int i = 0;
      foreach (SolStack st in stacks)
      {
        Utility.Log(i++ + ". " + st.ToString() + "(" + st.x + "," + st.y + ")");
        Utility.PrintObject(st.buildRule);
        Utility.PrintObject(st.moveRule);
        Utility.PrintObject(st.winRule);
      }
    }

    public SolStack StackAt(int idx)
    {
      if (idx >= stacks.Count)
        return null;

      return stacks[idx];
    }

    public T StackAt<T>(int idx)
    {
      if (idx >= stacks.Count)
        return default(T);

      object item = stacks[idx];
      if (item is T)
        return (T)item;

      return default(T);
    }

    public T FindStack<T>()
    {
      foreach (object c in stacks)
        if (c is T)
          return (T)c;
      return default(T);
    }

    public List<T> FindStacks<T>()
    {
      var found = new List<T>();

      foreach (object c in stacks)
        if (c is T)
          found.Add((T)c);

      return found;
    }

    public virtual bool CanDeal()
    {
      return FindStack<Talon>().CanDeal();
    }

    public bool RequiresGraphicsUpdate()
    {
      bool r = requiresGraphicsUpdate;
      requiresGraphicsUpdate = false;
      return r;
    }

    /// <summary>
    /// Does not save while queued moves are running, so one user action with several queued steps
    /// is undone as one step.
    /// </summary>
    public void SaveState()
    {
      if (queuedMoves.Count > 0)
        return;

      history.Save();
    }
    public bool Undo()
    {
      combo = 0;
      return history.Undo();
    } // no virtural for Undo
    public bool Redo()
    {
      return history.Redo();
    } // no virtural for Redo

    /// <summary>
    /// Runs one queued move for each call and returns false when none was run. A failed move clears
    /// the rest of the queue so no later step runs on an unexpected layout.
    /// </summary>
    public bool HasQueuedMoves()
    {
      if (queuedMoves.Count == 0)
        return false;
      Move m = queuedMoves[0];
      queuedMoves.RemoveAt(0);

      if (m.moveType == Move.MoveType.Move)
        if (!MoveAndBuild(m.fromStack, m.cardIndex, m.toStack))
        {
          queuedMoves.Clear();
          return false;
        }
      // OpenTop steps turn over the new top card of a tableau after a move and raise OnCardFlipped
      // only when a card actually flips.
      if (m.moveType == Move.MoveType.OpenTop)
        if (m.fromStack is Tableau)
          if (!m.fromStack.TopCard().open)
          {
            m.fromStack.OpenTopCard();
            OnCardFlipped?.Invoke(m);
          }
      OnUpdate();
      OnBeforeWinCheck?.Invoke(m);
      CheckWin();
      checkGameOver();
      requiresGraphicsUpdate = true;

      // The completion event fires once, on the call that empties the queue.
      if (queuedMoves.Count == 0)
        OnQueuedMovesCompleted?.Invoke();

      return true;
    }

    /// <summary>
    /// Read-and-clear: this returns true once after each move to a foundation, then false until the
    /// next such move.
    /// </summary>
    public bool CanAutoPlay()
    {
      bool wasMoveToFoundation = didMoveToFoundation;
      didMoveToFoundation = false;
      return wasMoveToFoundation;
    }


    public bool AutoPlay()
    {
      foreach (SolStack s in stacks)
        if (!(s is Foundation))
          if (s.TopCard().open)
            if (AutoPlayToFoundation(s))
              return true;



      return false;
    }

    public virtual bool
    NewGame(int seed=0)
    {
      if (testSeed != 0)
      {
        seed = testSeed;
        Utility.Log("Testing with seed:" + seed);
      }
      // Seed 0 asks for a random seed. The chosen seed is stored so Restart can deal the same game
      // again.
      if (seed == 0 && seededGame)
        seed = Rand.Instance.Next();

      gameRandom.Reinitialise(seed);
      currentSeed = seed;

      moves = 0;
      time = 0;
      score = 0;
      combo = 0;
      didMoveToFoundation = false;
      queuedMoves.Clear();

      Utility.Log("game seed:" + seed);

      history.Clear();

      isWon = false;
      isLoss = false;

      requiresGraphicsUpdate = true;

      // A null random source means the init commands deal without the seeded generator.
      interpreter.RunInitCommands(seededGame ? gameRandom : null);

      Talon t = this.FindStack<Talon>();
      if (t != null)
        if (t.Count == 0)
          t.hidden = true;


      OnNewSolGame?.Invoke();

      return true;
    }

    public virtual void
    Restart()
    {
      NewGame(currentSeed);
    }


    public virtual bool
    ReshuffleAndDeal()
    {
      // Redealing is refused while queued moves are still running.
      if (queuedMoves.Count > 0)
        return false;

      if (!CanDeal())
      {
        Utility.Log("No more redeals");

        SoundEffectsComponent.PlayEffect(SoundEffect.MoveCardFail);


        return false;
      }

      SaveState();

      Talon t = FindStack<Talon>(); // move cards from talon to waste pile
      if (t != null)
      {
        t.ReshuffleAndDeal();
        score += talonDealScore;

        OnTalonDeal?.Invoke();

        combo = 0;
      }

      OnUpdate();

      requiresGraphicsUpdate = true;
      moves++;
      CheckWin();

      checkGameOver();

      return true;
    }

    public virtual bool
    CanMove
    (SolStack from, int index
    )
    {
      return from.CanMove(index);
    }

    public virtual bool
    CanBuild
    (SolStack to, Stack stack, SolStack from
    )
    {
      // Trims the candidate stack in place to its top card when the source only allows single-card
      // moves.
      if (from.moveRule.singleCardOnly)
        while (stack.Count > 1)
          stack.PopCard();

      return to.CanBuild(stack);
    }



    public bool checkGameOver()
    {

      bool checkResult = false;
      // Game over is only queried once the first stack is empty. Any handler returning true ends
      // the game, and no handler means not over.
      if(stacks[0].Count<=0){
        var gameOverFlag = OnCheckGameOverCondition?.Invoke();
        if(gameOverFlag.HasValue && gameOverFlag.Value)
          checkResult = true;
      }

      return checkResult;
    }

    public Move EnqueueMoveAndBuild(SolStack from, int index, SolStack to) // allow scheduling of move and open cards
    {
      Move move = new Move();
      move.fromStack = from;
      move.cardIndex = index;
      move.toStack = to;
      queuedMoves.Add(move);
      return move;
    }

    public virtual bool MoveAndBuild(SolStack from, int index, SolStack to)
    {
      SaveState();

      // -1 takes every card from index to the top. Single-card sources move one card.
      int count = -1;
      if (from.moveRule.singleCardOnly)
        count = 1;

      to.AddStack(from.RemoveCardsAt(index, count));

      didMoveToFoundation = (to is Foundation);

      ++moves;

      // additional sound effects
      if (didMoveToFoundation && !klondikeAutoCompleting)
        SoundEffectsComponent.PlayEffectInterruptable(SoundEffect.Click);
      else
      {
        SoundEffectsComponent.PlayEffect(SoundEffect.MoveCard);
      }

      // Queues the flip of the source's new top card, so it happens on the next HasQueuedMoves
      // call and not at once.
      EnqueueMoveAndBuild(from, 0, null).moveType = Move.MoveType.OpenTop;
      OnMoveAndBuild?.Invoke(from, index, to);

      return true;
    }

    public virtual bool CheckWin()
    {
      foreach (SolStack s in stacks)
        if (!s.CheckWin())
          return false;

      Utility.Log("you won! SolGame " + IsWon());
      isWon = true;

      return true;
    }

    // virtuals for checking game state -- can be overriden by game class
    public virtual bool IsWon() { return isWon; }
    public virtual bool IsLoss() { return isLoss; }

    public virtual int Score() { return 0; }





    // allow custom moving behaviour

    public virtual bool CanBuildWithFreecells(SolStack to, Stack stack, SolStack from)
    {
      return false;
    }

    public virtual bool MoveAndBuildWithFreecells(SolStack from, int index, SolStack to)
    {
      return false;
    }




    /// <summary>
    /// The event handler does the actual play. This method itself always returns false, so AutoPlay
    /// and OnClickCard get false back from it.
    /// </summary>
    public bool AutoPlayToFoundation(SolStack stack)
    {
      if (IsWon())
        return false;

      if (stack.Count == 0)
        return false;

      OnAutoPlayToFoundation?.Invoke(stack);

      return false;
    }

    // an addition to the standard solitaire game -- must be implemented as derived game:  klondike would require it; pyramid would not

    public bool klondikeAutoCompleting = false;

    public void KlondikeAutoCompleteMove()
    {
      // Moves are found before the checks below; only the first one is run per call, so it always
      // matches the current board.
      List<Move> moves = solver.FindMoves();

      // if there are cards on waste pile or face down cards, auto complete is not possible
      foreach (Waste w in FindStacks<Waste>())
        if (w.Count != 0)
          return;

      foreach (SolStack c in stacks)
        foreach (Card card in c.cards)
          if (!card.open)
            return;

      klondikeAutoCompleting = true;

      for (int i = 0; i < moves.Count; ++i)
      {
        Move m = moves[i];

        // Stops after the first move, so each call moves at most one card to a
        // foundation.
        if (m.toStack is Foundation)
        {
          MoveAndBuild(m.fromStack, m.cardIndex, m.toStack);
          return;
        }

        MoveAndBuild(m.fromStack, m.cardIndex, m.toStack);
        return;
      }

    }


    // virtual function to allow custom behaviours e.g. pairing; auto placing in free cell etc.
    public virtual bool OnClickCard(SolStack s)
    {
      return AutoPlayToFoundation(s);
    }

    public virtual void OnSelectCard()
    {
      Utility.Log("OnSelectCard");
      if (CardComponent.SelectedInstance != null)
        Utility.Log(CardComponent.SelectedInstance.GetComponent<CardComponent>().card.GetNotation());

    }

    public virtual void OnUpdate()
    {
      CheckCardFlipped();

      // fill tableaux if option is selected
      foreach (SolStack s in stacks)
      {
        // Autofill refills an empty stack from the top card of the first linked stack that has
        // cards.
        if (s.Count == 0)
          if (s.autofill)
            if (s.attachments.Count > 0)
              foreach (SolStack a in s.attachments)
                if (a.Count > 0)
                {
                  EnqueueMoveAndBuild(a, a.Count - 1, s);
                  break;
                }
      }


      List<Foundation> foundations = FindStacks<Foundation>();
      // The first foundation card to be placed sets the base rank for all foundations. This stays
      // Unknown while every foundation is empty.
      if (foundations.Count > 0 && foundations[0].buildRule.startBaseCard)
      {
        Rank baseRank = Rank.Unknown;

        foreach (Foundation foundation in foundations)
          if (foundation.Count > 0) // use bottom card for base rank
          {
            baseRank = foundation.cards[0].rank;
            break;
          }

        foreach (Foundation foundation in foundations)
          foundation.baseRank = baseRank;
      }

      // Reset here so that only the moves made during an auto-complete pass skip the foundation
      // click sound.
      klondikeAutoCompleting = false;
    }

    public void CheckCardFlipped()
    {
      foreach (SolStack s in stacks)
        if (s.attachments.Count > 1)
        {
          bool flip = true;

          // exception for the talon; wait for reshuffle and deal
          if (s.id == 0)
            flip = false;

          // The top card opens only when every linked stack is empty.
          for (int i = 0; i < s.attachments.Count; ++i)
            if (s.attachments[i].Count > 0)
              flip = false;

          if (flip)
            s.OpenTopCard();
        }
    }


    /// <summary>
    /// update the game's timer
    /// </summary>
    /// <returns>returns the time elapsed in seconds</returns>
    public float UpdateTime(float currentTime)
    {
      if (moves > 0)
      {
        float deltatime = currentTime - lastUpdateTime;

        lastUpdateTime = currentTime;


        // Gaps over 2 seconds, or any update while paused, add nothing. The total is capped at
        // 3599 seconds (59:59). The clock does not start until the first move.
        if (deltatime > 2 || timePaused) // if time discrepency is larger than 2 treat as error or pause
          deltatime = 0;
        time = Math.Min(time + deltatime, 3599);
      }

      return time;
    }

    public float Time { get { return time; } }
    public int Moves { get { return moves; } }

    // debug feature
    public void
    VerifyGame
    (string marker
    )
    {
      // check all cards are present (debug)
      int cardCount = 0;
      foreach (SolStack s in stacks)
      {
        cardCount += s.Count;

        if (s.x >= width)
          Utility.Log(marker + ">>>>>>>>>>>>>> x" + s.x + "," + s.y + " -- " + width + " ... " + height);
        if (s.y >= height)
          Utility.Log(marker + ">>>>>>>>>>>>>> y" + s.x + "," + s.y + " -- " + width + " ... " + height);
      }
      // Decks are 52 cards, so any total that is not a multiple of 52 is logged.
      if (cardCount % 52 != 0)
        Utility.Log(marker + ">>>>>>>>>>>>>> cards:" + cardCount);
    }



    /// virtual function so as not to create a dependency between SolGame and CardComponents
    virtual public void setClickVariables(float maxTime, bool canDoubleClick)
    {
    }




    public void IncrementMoveCount()
    {
      moves++;
    }

  }
}
