using System.Collections.Generic;

namespace SolitaireEngine
  {
  /// <summary>
  /// Undo and redo for a game: each Save keeps a snapshot of every stack (its cards and whether
  /// each is face up) and of the talon's redeal count; Undo and Redo put a snapshot back.
  /// </summary>
  public class History
    {
    class Snapshot
      {
      public List<List<Card>> stacks = new List<List<Card>>();
      public List<List<bool>> open = new List<List<bool>>();
      public List<int> reshuffles = new List<int>();
      }

    SolGame game;
    List<Snapshot> undo = new List<Snapshot>();
    List<Snapshot> redo = new List<Snapshot>();
    //-------------------------------------
    public History(SolGame g)
      { game = g; }
    //-------------------------------------
    /// <summary>
    /// The number of steps that can be undone.
    /// </summary>
    public int Count { get { return undo.Count; } }
    //-------------------------------------
    public void Save()
      {
      undo.Add(Take());
      // A new move ends the line of undone steps.
      redo.Clear();
      }
    //-------------------------------------
    public bool Undo()
      {
      if (undo.Count == 0)
        return false;
      redo.Add(Take());
      Restore(undo[undo.Count - 1]);
      undo.RemoveAt(undo.Count - 1);
      return true;
      }
    //-------------------------------------
    public bool Redo()
      {
      if (redo.Count == 0)
        return false;
      undo.Add(Take());
      Restore(redo[redo.Count - 1]);
      redo.RemoveAt(redo.Count - 1);
      return true;
      }
    //-------------------------------------
    public void Clear()
      {
      undo.Clear();
      redo.Clear();
      }
    //-------------------------------------
    Snapshot Take()
      {
      Snapshot s = new Snapshot();
      foreach (SolStack stack in game.stacks)
        {
        s.stacks.Add(new List<Card>(stack.cards));
        List<bool> open = new List<bool>();
        foreach (Card card in stack.cards)
          open.Add(card.open);
        s.open.Add(open);
        Talon talon = stack as Talon;
        s.reshuffles.Add(talon != null ? talon.reshuffleCount : 0);
        }
      return s;
      }
    //-------------------------------------
    void Restore(Snapshot s)
      {
      for (int i = 0; i < game.stacks.Count && i < s.stacks.Count; ++i)
        {
        SolStack stack = game.stacks[i];
        stack.cards.Clear();
        for (int c = 0; c < s.stacks[i].Count; ++c)
          {
          Card card = s.stacks[i][c];
          card.open = s.open[i][c];
          stack.cards.Add(card);
          }
        Talon talon = stack as Talon;
        if (talon != null)
          talon.reshuffleCount = s.reshuffles[i];
        }
      }
    }
  }
