using System;
using System.Collections.Generic;
using System.Globalization;

namespace SolitaireEngine
  {
  /// <summary>
  /// Reads a game description and sets up a SolGame from it. The text is read in lower case, one
  /// statement a line, "#" starting a comment:
  ///   title: name          type: game class       width: columns       height: rows
  ///   talon|waste|foundation|tableau|reserve|cell|freecell|discard: x y [option ...]
  ///     adds the next stack (ids count from 0 in file order) at layout column x and row y;
  ///     options: links:2,5-7 (attached stacks), show:n (cards fanned), deal:n (cards a talon
  ///     deals to each link), redeals:n (-1 no limit), autofill, noplaceholder, hidden
  ///   build|move|win|deal kind: rules   sets the named Ruleset fields of every stack of that
  ///     kind, e.g. "build tableau: descending alternatecolor" or "win foundation: totalcards:13"
  ///   deck: suits          the suits the deck holds, 13 cards each (default: one of each suit)
  ///   deal: ids count open|closed   deals count cards (or "rest") from the shuffled deck to
  ///     each of the stacks ids (e.g. 3, 1-18 or 4,6)
  /// </summary>
  public class Interpreter
    {
    SolGame game;
    List<Suit> deck = new List<Suit>();
    List<string[]> deals = new List<string[]>();
    List<bool> hiddenStacks = new List<bool>();
    //-------------------------------------
    public Interpreter(SolGame g)
      { game = g; }
    //-------------------------------------
    static IEnumerable<string[]> Statements(string text)
      {
      foreach (string raw in text.ToLower().Split('\n'))
        {
        string line = raw.Trim();
        int hash = line.IndexOf('#');
        if (hash >= 0)
          line = line.Substring(0, hash).Trim();
        int colon = line.IndexOf(':');
        if (colon <= 0)
          continue;
        yield return new string[] { line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim() };
        }
      }
    //-------------------------------------
    static float Number(string s)
      { return float.Parse(s, CultureInfo.InvariantCulture); }
    //-------------------------------------
    /// <summary>
    /// Fills title, type, width and height from a description.
    /// </summary>
    public static void ExtractGameInfo(GameInfo info, string text)
      {
      foreach (string[] st in Statements(text))
        switch (st[0])
          {
          case "title": info.title = st[1]; break;
          case "type": info.type = st[1]; break;
          case "width": info.width = Number(st[1]); break;
          case "height": info.height = Number(st[1]); break;
          }
      }
    //-------------------------------------
    static SolStack NewStack(string kind)
      {
      switch (kind)
        {
        case "talon": return new Talon();
        case "waste": return new Waste();
        case "foundation": return new Foundation();
        case "tableau": return new Tableau();
        case "reserve": return new Reserve();
        case "cell": return new Cell();
        case "freecell": return new Freecell();
        case "discard": return new Discard();
        }
      return null;
      }
    //-------------------------------------
    /// <summary>
    /// Stack ids in the form "3", "1-18" or "4,6-8".
    /// </summary>
    static List<int> Ids(string s)
      {
      List<int> ids = new List<int>();
      foreach (string part in s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
        string[] range = part.Split('-');
        int from = int.Parse(range[0]);
        int to = range.Length > 1 ? int.Parse(range[1]) : from;
        for (int i = from; i <= to; ++i)
          ids.Add(i);
        }
      return ids;
      }
    //-------------------------------------
    /// <summary>
    /// Replaces the game's stacks with the ones the text describes and keeps its deck and deal
    /// for RunInitCommands. False when a statement cannot be read.
    /// </summary>
    public bool LoadText(string text)
      {
      game.stacks.Clear();
      deck.Clear();
      deals.Clear();
      hiddenStacks.Clear();
      List<string> links = new List<string>();
      List<string[]> rules = new List<string[]>();
      try
        {
        ExtractGameInfo(game, text);
        foreach (string[] st in Statements(text))
          {
          string key = st[0];
          string[] words = st[1].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
          if (key == "title" || key == "type" || key == "width" || key == "height")
            continue;
          if (key == "deck")
            {
            foreach (string w in words)
              deck.Add((Suit)Enum.Parse(typeof(Suit), w, true));
            continue;
            }
          if (key == "deal")
            {
            deals.Add(words);
            continue;
            }
          string[] ruleKey = key.Split(' ');
          if (ruleKey.Length == 2)
            {
            rules.Add(new string[] { ruleKey[0], ruleKey[1], st[1] });
            continue;
            }
          SolStack stack = NewStack(key);
          if (stack == null)
            {
            Utility.Log("Unknown statement: " + key);
            return false;
            }
          stack.id = game.stacks.Count;
          stack.x = Number(words[0]);
          stack.y = Number(words[1]);
          string link = "";
          for (int i = 2; i < words.Length; ++i)
            {
            string[] opt = words[i].Split(':');
            switch (opt[0])
              {
              case "links": link = opt[1]; break;
              case "show": stack.showCards = int.Parse(opt[1]); break;
              case "deal": ((Talon)stack).dealCount = int.Parse(opt[1]); break;
              case "redeals": ((Talon)stack).maxRedeals = int.Parse(opt[1]); break;
              case "autofill": stack.autofill = true; break;
              case "noplaceholder": stack.noPlaceholder = true; break;
              case "hidden": stack.hidden = true; break;
              default: Utility.Log("Unknown stack option: " + words[i]); return false;
              }
            }
          links.Add(link);
          hiddenStacks.Add(stack.hidden);
          game.stacks.Add(stack);
          }
        for (int i = 0; i < game.stacks.Count; ++i)
          foreach (int id in Ids(links[i]))
            game.stacks[i].attachments.Add(game.stacks[id]);
        foreach (string[] rule in rules)
          foreach (SolStack stack in game.stacks)
            if (stack.GetType().Name.ToLower() == rule[1])
              {
              Ruleset r;
              switch (rule[0])
                {
                case "build": r = stack.buildRule; break;
                case "move": r = stack.moveRule; break;
                case "win": r = stack.winRule; break;
                case "deal": r = stack.dealRule; break;
                default: Utility.Log("Unknown rule: " + rule[0]); return false;
                }
              // ReflectObject reads "name:value" only after a space.
              Utility.ReflectObject(r, " " + rule[2]);
              }
        }
      catch (Exception e)
        {
        Utility.Log("Game description error: " + e.Message);
        return false;
        }
      return true;
      }
    //-------------------------------------
    /// <summary>
    /// Empties the stacks, shuffles the deck with r (the shared generator when r is null) and
    /// deals it as described.
    /// </summary>
    public void RunInitCommands(Rand r)
      {
      for (int i = 0; i < game.stacks.Count; ++i)
        {
        game.stacks[i].Init(game);
        game.stacks[i].hidden = hiddenStacks[i];
        }
      Stack cards = new Stack();
      if (deck.Count == 0)
        cards.AddDeck();
      foreach (Suit s in deck)
        cards.AddSuit(s);
      cards.Shuffle(r);
      foreach (string[] deal in deals)
        {
        bool open = deal.Length > 2 && deal[2] == "open";
        foreach (int id in Ids(deal[0]))
          {
          int count = deal[1] == "rest" ? cards.Count : int.Parse(deal[1]);
          for (int n = 0; n < count && cards.Count > 0; ++n)
            {
            Card card = cards.PopCard();
            card.open = open;
            game.stacks[id].AddCard(card);
            }
          }
        }
      game.VerifyGame("deal");
      }
    }
  }
