/*
 * Solitaire tests and the table harness they run on. CardTableTest builds a table GameObject while
 * it is inactive, with a camera, an event system, sound effects with one clip per effect name,
 * card art, popups and modals, and only then activates it. Tap and Drag feed pointer events
 * straight to the table's DragDropCardsComponent, with the event system's hover list set to the
 * touched card. Lay writes a readable board notation, one line per stack, and loads it through a
 * state manager. SolitaireCommandsTests registers a Klondike scene that builds such a table with a
 * save-state cache, opens it, and checks undo and redo, hints, restart and exit, forfeit and
 * pause, look settings, board save and load, and stats.
 */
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
        /// <summary>
        /// Set by Table. game reads through it on every access, so it follows whatever game the
        /// table currently holds.
        /// </summary>
        protected SolitaireComponent sol;
        protected SolGame game => sol.game;
        /// <summary>
        /// The sound component's source. Tests look up played effects in its OneShots by clip name.
        /// </summary>
        protected AudioSource sfx;

        /// <summary>Builds the table inactive, sets what the inspector holds, then lets it wake and start.</summary>
        protected T Table<T>(SolitaireGame kind, Action<T> setup = null) where T : SolitaireComponent
        {
            // The tag lets Camera.main in Drag find this camera.
            Make<Camera>("Main Camera").tag = "MainCamera";
            // Creates EventSystem.current, which Over uses for the hover list and to build events.
            Make<EventSystem>("EventSystem");
            var sounds = Make<SoundEffectsComponent>("SoundEffects");
            Set(sounds, "source", sfx = sounds.gameObject.AddComponent<AudioSource>());
            // One clip per SoundEffect name, so assertions such as "Deal" or "MoveCard" can match
            // by name.
            Set(sounds, "clips", Enum.GetNames(typeof(SoundEffect)).Select(Prefabs.Clip).ToArray());
            Set(sounds, "moveCardClips", new AudioClip[0]);
            var go = new GameObject("Solitaire");
            // The object stays inactive so that every component and field below is in place before
            // the table wakes.
            go.SetActive(false);
            var design = go.AddComponent<SolitaireCardDesignSelector>();
            // Card art is looked up by card index, as the design test checks with GetIndex.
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
            // The subclass's setup runs before activation, so its own fields are also set when the
            // table wakes.
            setup?.Invoke(table);
            go.SetActive(true);
            sol = table;
            return table;
        }

        static GameObject Popup(string name)
        {
            return Make<CanvasGroup>(name).gameObject;
        }

        static ConfirmModal Modal(string name)
        {
            var modal = Make<ConfirmModal>(name);
            // Modals start hidden, so a test can check that asking for confirmation shows them.
            modal.gameObject.SetActive(false);
            return modal;
        }

        /// <summary>
        /// Looked up on each use, on the table's own object.
        /// </summary>
        protected DragDropCardsComponent Pointer => sol.GetComponent<DragDropCardsComponent>();

        PointerEventData Over(GameObject card)
        {
            // Replaces the hover list with the one card, so the pointer handler sees only that
            // card under the pointer.
            EventSystem.current.PointerOver.Clear();
            EventSystem.current.PointerOver.Add(card);
            var e = new PointerEventData(EventSystem.current);
            e.hovered.Add(card);
            return e;
        }

        /// <summary>Presses and releases on a card, then lets the board settle.</summary>
        protected void Tap(Card card, int times = 1)
        {
            // One event is reused for every press of a multi-tap.
            var e = Over(card.gameObject);
            for (int i = 0; i < times; i++)
            {
                Pointer.OnPointerDown(e);
                Pointer.OnPointerUp(e);
                // A frame between taps keeps each press and release as its own tap.
                Engine.RunFrames(1);
            }
            // The board is given time to finish moving cards before the test looks at it.
            Engine.Tick(1.5f);
        }

        /// <summary>Drags a card with the pointer onto the top card (or the place) of another stack and drops it.</summary>
        protected void Drag(Card card, SolStack onto)
        {
            Camera cam = Camera.main;
            // The pointer starts on the card's screen position, so the drag begins on that card.
            Input.mousePosition = cam.WorldToScreenPoint(card.gameObject.transform.position);
            var e = Over(card.gameObject);
            Pointer.OnPointerDown(e);
            Pointer.OnBeginDrag(e);
            // Aims at the top card of a non-empty stack, or at the stack itself when it is empty.
            GameObject target = onto.Count > 0 ? onto.TopCard().gameObject : onto.gameObject;
            Input.mousePosition = cam.WorldToScreenPoint(target.transform.position);
            // The pointer moves to the target before the frame and the drop, so the release lands
            // there.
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
            // A separate state manager bound to the current table does the loading.
            var states = Make<SolitaireStateManager>("States");
            states.solitairegame = sol;
            // This header marks the text as readable notation, the same header the readable save
            // file starts with.
            var lines = new System.Collections.Generic.List<string> { "###Notation readable" };
            for (int i = 0; i < game.stacks.Count; i++)
                lines.Add(game.stacks[i].GetType().Name + ": " + (i < stacks.Length && stacks[i] != "" ? stacks[i] : "EMPTY"));
            states.LoadBoardStateFromText(string.Join("\n", lines));
            // Gives the loaded board time to settle.
            Engine.Tick(1);
        }

        /// <summary>All thirteen cards of a suit, Ace first, face up.</summary>
        protected static string Run(char suit, int count = 13) => string.Join(",", "A23456789TJQK".Take(count).Select(r => suit + "" + r));
    }
}

namespace Program.Tests
{
    /// <summary>The commands, look options, saved boards and stats every solitaire table shares (on Klondike).</summary>
    public class SolitaireCommandsTests : CardTableTest
    {
        KlondikeSolitaireComponent table;
        SolitaireCardDesignSelector design;

        public SolitaireCommandsTests()
        {
            // Registers how the Klondike scene is built. Open then builds it.
            Scene("Klondike", () =>
            {
                table = Table<KlondikeSolitaireComponent>(SolitaireGame.KLONDIKE, t =>
                {
                    // The game file name also keys the stats, as in "klondike1.played".
                    t.Klondike1CardGameFile = "klondike1";
                    t.gameWinTimeText = Make<TextMeshProUGUI>("Win Time");
                    t.gameWinScoreText = Make<TextMeshProUGUI>("Win Score");
                    // Turning on state saving, together with the cache and its own state manager,
                    // is what lets a board survive leaving the scene.
                    t.ShouldSaveGameState = true;
                    t.gameObject.AddComponent<SolitaireStateCache>().stateManager = States(t);
                });
                design = table.GetComponent<SolitaireCardDesignSelector>();
            });
            Open("Klondike");
            Engine.Tick(1);
        }

        static SolitaireStateManager States(SolitaireComponent t)
        {
            var states = Make<SolitaireStateManager>("States");
            states.solitairegame = t;
            return states;
        }

        [Fact]
        public void UndoAndRedoStepThroughDealsWithTheirSounds()
        {
            // Stack 0 is the stock and stack 1 the pile that taps deal onto. first is the top card
            // after one tap.
            Tap(game.stacks[0].TopCard());
            Card first = game.stacks[1].TopCard();
            Tap(game.stacks[0].TopCard());
            // Two taps take two cards from the stock of 24, leaving 22.
            Assert.Equal(22, game.stacks[0].Count);
            Assert.Contains(sfx.OneShots, c => c.name == "Deal");

            table.Undo();
            Engine.Tick(1);
            Assert.Same(first, game.stacks[1].TopCard());
            // The second undo returns the stock to 24 face-down cards and empties the history, so
            // a further game.Undo returns false.
            table.Undo();
            Engine.Tick(1);
            Assert.Equal(24, game.stacks[0].Count);
            Assert.False(game.stacks[0].TopCard().open);
            Assert.Equal(0, game.history.Count);
            Assert.False(game.Undo());

            // Redo replays the first deal, so first is on top again.
            table.Redo();
            Engine.Tick(1);
            Assert.Same(first, game.stacks[1].TopCard());
            Assert.Equal(5, game.Moves);
        }

        [Fact]
        public void HintPointsAtAMoveAndPulsesTheTalonRedWhenThereIsNone()
        {
            // Only S9 on stack 6 and H8 on stack 7 are laid, so the one move is H8 onto S9.
            Lay("", "", "", "", "", "", "S9", "H8");
            table.Hint();
            var pulse = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("Hint Pulse"));
            // The pulse is a child of the card to move and is white while a move exists.
            Assert.Same(game.stacks[7].TopCard().gameObject.transform, pulse.transform.parent);
            Assert.Equal(Color.white, pulse.color);
            // The pulse hides itself after a while.
            Engine.Tick(3.5f);
            Assert.False(pulse.gameObject.activeSelf);

            // After this move no move is left, so the next hint pulses red on stack 0, which is
            // empty.
            Drag(game.stacks[7].TopCard(), game.stacks[6]);
            Assert.Contains(sfx.OneShots, c => c.name == "MoveCard");
            table.Hint();
            Assert.True(pulse.gameObject.activeSelf);
            Assert.Same(game.stacks[0].gameObject.transform, pulse.transform.parent);
            Assert.Equal(Color.red, pulse.color);
        }

        [Fact]
        public void NewGameAndExitAskFirstAndRestartDealsTheSameGameAgain()
        {
            // Prints of every stack taken before any move, to compare after Restart.
            string deal = string.Join("|", game.stacks.Select(s => s.Print()));
            Tap(game.stacks[0].TopCard());
            table.Restart();
            Assert.Equal(deal, string.Join("|", game.stacks.Select(s => s.Print())));

            // A confirmed new game deals fresh cards and plays NewGame. Declining leaves the board
            // as it was.
            table.RestartOnClickNeedConfirm();
            Assert.True(table.restartModal.gameObject.activeSelf);
            Card top = game.stacks[0].TopCard();
            table.restartModal.onDecline();
            Assert.Same(top, game.stacks[0].TopCard());
            table.RestartOnClickNeedConfirm();
            table.restartModal.onConfirm();
            Engine.Tick(1);
            Assert.NotSame(top, game.stacks[0].TopCard());
            Assert.Contains(sfx.OneShots, c => c.name == "NewGame");

            // A confirmed exit leads to the HomeInterior_Art scene.
            table.ExitOnClickNeedConfirm();
            table.exitModal.onConfirm();
            Assert.True(ArriveAt("HomeInterior_Art"));
        }

        [Fact]
        public void AForfeitDealsAgainAndAPausedClockStandsStill()
        {
            Tap(game.stacks[0].TopCard());
            Engine.Tick(2);
            // While paused the clock holds its value. After unpausing it advances.
            table.PauseTimer();
            float time = game.Time;
            Engine.Tick(2);
            Assert.Equal(time, game.Time);
            table.UnpauseTimer();
            Engine.Tick(2);
            Assert.True(game.Time > time);

            Card top = game.stacks[0].TopCard();
            table.ShowForfeitGameModal();
            // A confirmed forfeit deals again, resets the move count and leaves the clock running.
            table.forfeitModal.onConfirm();
            Assert.NotSame(top, game.stacks[0].TopCard());
            Assert.Equal(0, game.Moves);
            Assert.False(game.timePaused);
        }

        [Fact]
        public void BackgroundCardSetAndCardDesignChoicesAreSavedAndApplied()
        {
            var backgrounds = Make<SolitaireBackgroundSelector>("Background");
            backgrounds.background = backgrounds.gameObject.AddComponent<SpriteRenderer>();
            backgrounds.dropDown = Make<UnityEngine.UI.Dropdown>("Backgrounds");
            var bg3 = new Sprite { name = "bg3" };
            // The background selector loads its sprites from this resource path.
            Engine.RegisterResource("Images/TriPeaks/bg3", bg3);
            Engine.RunFrames(1);
            // Choosing index 2 saves it under "solitaireBackground" and shows bg3.
            backgrounds.dropDown.value = 2;
            Assert.Equal(2, PlayerPrefs.GetInt("solitaireBackground"));
            Assert.Same(bg3, backgrounds.background.sprite);

            Card open = game.stacks[6].TopCard(), closed = game.stacks[7].cards[0];
            Assert.Same(design.cardSprites[open.GetIndex()], open.gameObject.GetComponent<SpriteRenderer>().sprite);
            // A face-down card shows the back art through its second sprite renderer.
            SpriteRenderer back = closed.gameObject.GetComponentsInChildren<SpriteRenderer>()[1];
            Assert.True(back.enabled);
            Assert.Same(design.cardBackArt, back.sprite);

            var sets = Make<SolitaireCardsetSelector>("Card Sets");
            sets.solitairegame = table;
            sets.dropDown = Make<UnityEngine.UI.Dropdown>("Sets");
            Engine.RunFrames(1);
            SolGame before = game;
            // Choosing a card set saves it under "cardset" and replaces the selector object. The
            // game instance stays the same.
            sets.dropDown.value = 1;
            Engine.Tick(1);
            Assert.Equal(1, PlayerPrefs.GetInt("cardset"));
            Assert.NotSame(sets, UnityEngine.Object.FindObjectOfType<SolitaireCardsetSelector>());
            Assert.Same(before, game);
        }

        [Fact]
        public void BoardsSaveAndLoadAsTextAndTheCacheKeepsOneWhenTheSceneIsLeft()
        {
            var states = UnityEngine.Object.FindObjectOfType<SolitaireStateManager>();
            string deal = states.SaveBoardStateToText();
            // Holding Left Control selects the second save format. The file saved without it
            // starts with the readable header.
            Input.Press(KeyCode.LeftControl);
            states.SaveBoardStateToFileDebug("hashed.txt");
            Input.Release(KeyCode.LeftControl);
            states.SaveBoardStateToFileDebug("readable.txt");
            Assert.StartsWith("###Notation readable", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "readable.txt")));

            Tap(game.stacks[0].TopCard());
            // Each load, whether from either file or from text with CRLF line ends, brings back
            // the dealt board after a tap changes it.
            states.LoadBoardStateToFileDebug("readable.txt");
            Engine.Tick(1);
            Assert.Equal(deal, states.SaveBoardStateToText());
            Tap(game.stacks[0].TopCard());
            states.LoadBoardStateToFileDebug("hashed.txt");
            Engine.Tick(1);
            Assert.Equal(deal, states.SaveBoardStateToText());
            Tap(game.stacks[0].TopCard());
            states.LoadBoardStateFromText(deal.Replace("\n", "\r\n"));
            Engine.Tick(1);
            Assert.Equal(deal, states.SaveBoardStateToText());
            // Text with only a Waste line is rejected with an exception.
            Assert.Throws<System.Exception>(() => { states.LoadBoardStateFromText("Waste: EMPTY"); });

            Tap(game.stacks[0].TopCard());
            string played = states.SaveBoardStateToText();
            // Leaving the scene stores the played board in the cache. Reopening restores it and
            // empties the cache.
            EventManager.instance.DispatchEvent(SceneNavigator.PRENAVIGATION_EVENT, "Homebase");
            Open("Klondike");
            Engine.Tick(1);
            Assert.Equal(played, UnityEngine.Object.FindObjectOfType<SolitaireStateManager>().SaveBoardStateToText());
            Assert.Empty(SolitaireStateCache.cache);
        }

        [Fact]
        public void GamesPlayedCountOnceAMoveIsMadeAndWinsNeverPassThem()
        {
            var stats = table.GetComponent<StatsComponent>();
            Assert.Equal(0, stats.GetGamesPlayed("klondike1"));
            Tap(game.stacks[0].TopCard());
            Tap(game.stacks[0].TopCard());
            // Two taps count as one game played.
            Assert.Equal(1, PlayerPrefs.GetInt("klondike1.played"));

            // Whether or not the ".txt" suffix is given, wins never exceed the one game played.
            stats.IncrementGamesWon("klondike1.txt");
            stats.IncrementGamesWon("klondike1");
            Assert.Equal(1, stats.GetGamesWon("klondike1"));
            stats.ResetGame("klondike1");
            Assert.Equal(0, stats.GetGamesPlayed("klondike1"));
        }
    }
}
