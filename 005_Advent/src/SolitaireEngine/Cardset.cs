using System;
using UnityEngine;

namespace SolitaireEngine
  {
  /// <summary>
  /// Maps a card index (0-51: Clubs, Diamonds, Hearts, Spades, each Ace to King; 52 the back,
  /// 53 the placeholder, 54 the back design) to the index of its sprite in a card set's sprite
  /// bank. A card set is a text asset in Resources "Games/TriPeaks/cardsets" listing one sprite
  /// index per card index, in card-index order, separated by white space.
  /// </summary>
  public class Cardset
    {
    int[] indices = new int[0];
    //-------------------------------------
    public void LoadIndices(string name)
      {
      TextAsset text = Resources.Load<TextAsset>("Games/TriPeaks/cardsets/" + name);
      if (text == null)
        {
        Utility.Log("No card set " + name);
        return;
        }
      string[] parts = text.text.Split(new char[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
      indices = new int[parts.Length];
      for (int i = 0; i < parts.Length; ++i)
        indices[i] = int.Parse(parts[i]);
      }
    //-------------------------------------
    /// <summary>
    /// An index the set does not list maps to itself.
    /// </summary>
    public int this[int idx]
      { get { return idx >= 0 && idx < indices.Length ? indices[idx] : idx; } }
    }
  }
