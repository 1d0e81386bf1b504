using System;
using System.Linq;
using Advent.Core;
using SolitaireEngine;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Program.Tests
{
    /// <summary>A solitaire table as its scene holds it, and a player's taps and drags on its cards.</summary>
    public abstract class CardTableTest : AppTest
    {
        protected SolitaireComponent sol;
        protected SolGame game => sol.game;
        protected AudioSource sfx;

        /// <summary>Builds the table inactive, sets what the inspector holds, then lets it wake and start.</summary>
        protected T Table<T>(SolitaireGame kind, Action<T> setup = null) where T : SolitaireComponent
        {
            Make<Camera>("Main Camera").tag = "MainCamera";
            Make<EventSystem>("EventSystem");
            var sounds = Make<SoundEffectsComponent>("SoundEffects");
            Set(sounds, "source", sfx = sounds.gameObject.AddComponent<AudioSource>());
            Set(sounds, "clips", Enum.GetNames(typeof(SoundEffect)).Select(Prefabs.Clip).ToArray());
            Set(sounds, "moveCardClips", new AudioClip[0]);
            var go = new GameObject("Solitaire");
            go.SetActive(false);
            var design = go.AddComponent<SolitaireCardDesignSelector>();
            design.cardSprites = Enumerable.Range(0, 56).Select(i => new Sprite { name = "card" + i }).ToArray();
            design.cardBackArt = new Sprite { name = "back" };
            T table = go.AddComponent<T>();
            Set(table, "solitaireGame", kind);
            table.gameResultPopup = Popup("Result");
            table.loseGamePopup = Popup("Lose");
            table.restartModal = Modal("Restart");
            table.exitModal = Modal("Exit");
            table.forfeitModal = Modal("Forfeit");
            table.forfeitButton = new GameObject("Forfeit Button");
            table.scoreText = Make<TextMeshProUGUI>("Score");
            table.timeText = Make<TextMeshProUGUI>("Time");
            table.hintPulse = Engine.MakePrefab("Hint Pulse", p => p.AddComponent<SpriteRenderer>());
            setup?.Invoke(table);
            go.SetActive(true);
            sol = table;
            return table;
        }

        static GameObject Popup(string name)
        {
            var popup = Make<CanvasGroup>(name).gameObject;
            return popup;
        }

        static ConfirmModal Modal(string name)
        {
            var modal = Make<ConfirmModal>(name);
            modal.gameObject.SetActive(false);
            return modal;
        }

        protected DragDropCardsComponent Pointer => sol.GetComponent<DragDropCardsComponent>();

        PointerEventData Over(GameObject card)
        {
            EventSystem.current.PointerOver.Clear();
            EventSystem.current.PointerOver.Add(card);
            var e = new PointerEventData(EventSystem.current);
            e.hovered.Add(card);
            return e;
        }

        /// <summary>Presses and releases on a card, then lets the board settle.</summary>
        protected void Tap(Card card, int times = 1)
        {
            var e = Over(card.gameObject);
            for (int i = 0; i < times; i++)
            {
                Pointer.OnPointerDown(e);
                Pointer.OnPointerUp(e);
                Engine.RunFrames(1);
            }
            Engine.Tick(1.5f);
        }

        /// <summary>Drags a card with the pointer onto the top card (or the place) of another stack and drops it.</summary>
        protected void Drag(Card card, SolStack onto)
        {
            Camera cam = Camera.main;
            Input.mousePosition = cam.WorldToScreenPoint(card.gameObject.transform.position);
            var e = Over(card.gameObject);
            Pointer.OnPointerDown(e);
            Pointer.OnBeginDrag(e);
            GameObject target = onto.Count > 0 ? onto.TopCard().gameObject : onto.gameObject;
            Input.mousePosition = cam.WorldToScreenPoint(target.transform.position);
            Pointer.OnDrag(e);
            Engine.RunFrames(1);
            Pointer.OnPointerUp(e);
            Pointer.OnEndDrag(e);
            Engine.Tick(1.5f);
        }

        /// <summary>Lays out a board through the game's own loader: the cards of each stack in stack order
        /// (suit then rank, ? face down, "" empty).</summary>
        protected void Lay(params string[] stacks)
        {
            var states = Make<SolitaireStateManager>("States");
            states.solitairegame = sol;
            var lines = new System.Collections.Generic.List<string> { "###Notation readable" };
            for (int i = 0; i < game.stacks.Count; i++)
                lines.Add(game.stacks[i].GetType().Name + ": " + (i < stacks.Length && stacks[i] != "" ? stacks[i] : "EMPTY"));
            states.LoadBoardStateFromText(string.Join("\n", lines));
            Engine.Tick(1);
        }

        /// <summary>All thirteen cards of a suit, Ace first, face up.</summary>
        protected static string Run(char suit, int count = 13) => string.Join(",", "A23456789TJQK".Take(count).Select(r => suit + "" + r));
    }
}
