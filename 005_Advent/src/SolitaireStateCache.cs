/*
 * Keeps one serialized board text per solitaire game type in a static dictionary shared by every
 * instance, so entries outlive the component for as long as the app runs. Save and load go through
 * the state manager's text format. They do nothing when the manager has no game component or the
 * current game is UNKNOWN.
 */
using System.Collections.Generic;
using UnityEngine;
using SolitaireEngine;

public class SolitaireStateCache : MonoBehaviour {
    public SolitaireStateManager stateManager;

    public static Dictionary<SolitaireGame, string> cache = new Dictionary<SolitaireGame, string>();

    public void SaveGameStateToCache()
    {
        if (stateManager.solitairegame == null)
            return;

        if (SolitaireComponent.solitaireName == SolitaireGame.UNKNOWN)
        {
            return;
        }
        else
        {
            var boardState = stateManager.SaveBoardStateToText();
            // Overwrites any earlier snapshot for the same game type.
            cache[SolitaireComponent.solitaireName] = boardState;
        }
    }

    public void LoadGameStateFromCache()
    {
        if (stateManager.solitairegame == null)
            return;

        if (SolitaireComponent.solitaireName == SolitaireGame.UNKNOWN)
        {
            return;
        }
        else
        {
            // With no snapshot for this game the board is left as it is.
            if (cache.ContainsKey(SolitaireComponent.solitaireName))
            {
                var boardState = cache[SolitaireComponent.solitaireName];
                stateManager.LoadBoardStateFromText(boardState);
            }
        }
    }

    /// <summary>
    /// Clears the entry for any game type given, not just the current one.
    /// </summary>
    public void ClearGameStateFromCache(SolitaireGame gameType)
    {
        if (cache.ContainsKey(gameType))
        {
            cache.Remove(gameType);
        }
    }
}
