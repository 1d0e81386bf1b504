using System;
using System.Collections.Generic;
using SolitaireEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Input handling for one card: tap, select-then-target, and drag-and-drop onto the nearest stack.
/// </summary>
public class CardComponent : MonoBehaviour
{
    public SolGame game;
    public SolStack stack;
    public Card card;
    private float lastTapTime = 0;
    public int cardIndex = 0;

    /// <summary>
    /// Dragged cards trail this many recorded positions behind.
    /// </summary>
    static int delayFollow = 2;

    private List<Vector3> previousPositions;

    /// <summary>
    /// Shared across all cards; at most one card is selected at a time.
    /// </summary>
    public static GameObject SelectedInstance;

    #region MonoBehaviour Messages
    private SolitaireComponent sol;

    public void Init(SolGame g, SolStack s, Card c, int index)
    {
        name = c.GetNotation();
        game = g;
        stack = s;
        card = c;
        cardIndex = index;
        previousPositions = new List<Vector3>();
    }

    public void AddPosition(Vector3 pos)
    {
        previousPositions.Add(pos);
        // Keeps only the last delayFollow positions, so index 0 is the oldest.
        while (previousPositions.Count > delayFollow)
        {
            previousPositions.RemoveAt(0);
        }
    }

    public Vector3 PreviousPosition()
    {
        if (previousPositions.Count >= delayFollow)
        {
            return previousPositions[0];
        }
        // Until enough positions are recorded the card follows its current position.
        return GetComponent<SpriteRenderer>().transform.position;
    }

    void Start()
    {
        gameObject.AddComponent<BoxCollider2D>();
        gameObject.layer = 1;
        sol = GetComponentInParent<SolitaireComponent>();
    }

    void Update()
    {

    }

    public void OnPointerDown()
    {
        if (game.IsWon() || game.HasQueuedMoves())
        {
            return;
        }

        // A selection already in progress always goes to selection handling, so this card can be
        // the target.
        if (SelectedInstance != null || game.CanMove(this.stack, cardIndex))
        {
            OnSelectCard();
        }
        else
        {
            OnTapCard();
        }
    }

    public void OnPointerUp()
    {
        if (!game.enablePointerUpCardSelection)
        {
            return;
        }

        if (game.IsWon() || game.HasQueuedMoves())
        {
            return;
        }

        // A press and release on the same selected card counts as a second select, which plays it.
        if (gameObject.Equals(SelectedInstance))
        {
            OnSelectCard();
        }
    }

    // Returns true if we actually drag.
    public bool OnBeginDrag()
    {
        // Dragging cancels any click selection.
        SelectedInstance = null;

        // No dragging if there is movement queued
        if (game.IsWon() || game.HasQueuedMoves())
        {
            return false;
        }

        return game.CanMove(stack, cardIndex);
    }

    public void OnEndDrag()
    {
        SelectedInstance = null;
        SolStack dropTarget = null;
        // No dragging if there is movement queued
        if (game.HasQueuedMoves())
        {
            return;
        }
        float minDist = 0;
        Vector3 currentPos = gameObject.transform.position;

        // Looks only at sibling cards; the closest one within one orthoScale unit of the released
        // card picks the drop stack.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            GameObject go = transform.parent.GetChild(i).gameObject;

            CardComponent c = go.GetComponent<CardComponent>();
            if (c == null ||
                c.cardIndex == -1 || // do not pick cards in talon or blank foundation
                stack.Equals(c.stack) || // do not try to pick up ourself
                c.card.Equals(this.card))
            {
                continue;
            }

            Vector3 otherPos = go.transform.position;
            float dist = Vector3.Distance(currentPos, otherPos);
            if (dist < (1 * SolitaireComponent.orthoScale))
            {
                // dropTarget being null stands for "no candidate yet", since minDist starts at 0.
                if (dist < minDist || dropTarget == null)
                {
                    minDist = dist;

                    dropTarget = c.stack;
                }
            }
        }

        if (dropTarget == null)
        {
            return;
        }

        // Called only when a target within range was found; a drop too far from every card does
        // nothing.
        sol.MoveAndBuild(this.stack, this.cardIndex, dropTarget);
    }
    #endregion

    void OnTapCard()
    {
        // No clicking if there is movement queued
        if (game.IsWon() || game.HasQueuedMoves())
        {
            return;
        }

        // Tapping an unmovable card does something only for the talon, where it deals.
        if (stack.GetType() == typeof(Talon))
        {
            sol.ReshuffleAndDeal();
        }
    }

    void OnSelectCard()
    {
        float thisSelectTime = Time.time;
        float lastSelectTime = lastTapTime;
        // Updated before the early returns, so blocked taps still reset the double-select timer.
        lastTapTime = thisSelectTime;

        // No clicking if there is movement queued
        if (game.IsWon() || game.HasQueuedMoves())
        {
            return;
        }

        if (gameObject.Equals(SelectedInstance))
        {
            // selecting yourself again.

            if ((thisSelectTime - lastSelectTime) > 4)
            {
                // Treat our second click as a separate click.
                SelectedInstance = null;
                return;
            }

            // It doesn't matter which card you select from the stack,
            // drop where you picked up.
            SolStack fromStack = SelectedInstance.GetComponent<CardComponent>().stack;

            game.OnClickCard(fromStack);
            sol.UpdateSprites(false);
            sol.TriggerAutoPlay();

            SelectedInstance = null;
        }
        else if (SelectedInstance != null && gameObject != null)
        {
            CardComponent fromCC = SelectedInstance.GetComponent<CardComponent>();

            if (game.CanMove(fromCC.stack, fromCC.cardIndex))
            {
                CardComponent toCC = gameObject.GetComponent<CardComponent>();
                sol.MoveAndBuild(fromCC.stack, fromCC.cardIndex, toCC.stack);
                // clear out selection after moving. This lets you not move anything so
                // that choosing another card works as expected.
            }
            // Selection is cleared even when the move is not allowed, so the next tap starts over.
            SelectedInstance = null;
        }
        else if (game.CanMove(stack, cardIndex))
        {
            // Selecting something became a valid thing for us to select. Mark that we're selected
            SelectedInstance = gameObject;
            game.OnSelectCard();
        }
        else
        {
            // clicking on something that is not valid
            SelectedInstance = null;
        }
    }
}
