/*
 * Tests the Spider card table. It covers dealing by the stored suit preference and changing it
 * through the suit modal, tap moves and talon deals, a finished run leaving for a foundation with
 * the win records, and the new-game button choosing between restart and forfeit. The constructor
 * builds one Spider scene holding the table and the modal. Each test opens it through Open(int),
 * and Lay then replaces the deal with a chosen layout. In these layouts stack 0 is the talon,
 * stacks 1 to 8 take finished runs and stacks 9 to 18 are the tableaus.
 */
using System.Linq;
using SolitaireEngine;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class SpiderTests : CardTableTest
    {
        SpiderSolitaireComponent table;
        SpiderSolitaireSuitSelectModal modal;

        public SpiderTests()
        {
            Scene("Spider", () =>
            {
                table = Table<SpiderSolitaireComponent>(SolitaireGame.SPIDER, t =>
                {
                    t.Spider1SuitGameFile = "spider1";
                    t.Spider2SuitGameFile = "spider2";
                    t.Spider4SuitGameFile = "spider4";
                    t.gameWinTimeText = Make<TextMeshProUGUI>("Win Time");
                    t.gameWinScoreText = Make<TextMeshProUGUI>("Win Score");
                });
                // The modal's object stays inactive while suitButtons is assigned, so the buttons
                // are in place before the component's Awake and OnEnable run on activation.
                var go = new GameObject("Suit Modal");
                go.SetActive(false);
                modal = go.AddComponent<SpiderSolitaireSuitSelectModal>();
                modal.suitButtons = new[] { "One", "Two", "Four" }.Select(n => new SpiderSolitaireSuitSelectModal.SuitButton { button = new GameObject(n), radioButton = Make<Image>(n) }).ToArray();
                go.SetActive(true);
            });
        }

        /// <summary>
        /// Stores the suit preference before the scene opens, then ticks once before the test reads
        /// the stacks.
        /// </summary>
        void Open(int savedSuits)
        {
            PlayerPrefs.SetInt(SpiderSolitaireComponent.PREFERRED_SPIDER_SUIT_KEY, savedSuits);
            Open("Spider");
            Engine.Tick(1);
        }

        /// <summary>
        /// Collects the distinct suits of every card on the table and sorts them, so a deal can be
        /// compared to a fixed array.
        /// </summary>
        Suit[] Suits => game.stacks.SelectMany(s => s.cards).Select(c => c.suit).Distinct().OrderBy(s => s).ToArray();

        [Fact]
        public void DealsTheSavedSuitCountAndTheModalSavesAnotherAndDealsAgain()
        {
            // A stored 1 deals two suits, and choosing four suits stores 2, so the value is an
            // option index, not a suit count.
            Open(1);
            // The 104 cards split as 6·4 + 5·6 = 54 on the ten tableaus and the remaining 50 in
            // the talon.
            Assert.Equal(104, game.stacks.Sum(s => s.Count));
            Assert.Equal(new[] { Suit.Hearts, Suit.Spades }, Suits);
            Assert.Equal(new[] { 6, 6, 6, 6, 5, 5, 5, 5, 5, 5 }, game.FindStacks<Tableau>().Select(t => t.Count));
            Assert.Equal(50, game.FindStack<Talon>().Count);

            modal.OpenModalGameOptionMode();
            modal.Select4Suit();
            modal.Confirm();
            Engine.Tick(1);

            Assert.Equal(2, PlayerPrefs.GetInt(SpiderSolitaireComponent.PREFERRED_SPIDER_SUIT_KEY));
            Assert.Equal(new[] { Suit.Clubs, Suit.Diamonds, Suit.Hearts, Suit.Spades }, Suits);
        }

        [Fact]
        public void TapsCycleACardThroughItsPlacesAndTheTalonDealsOnlyOntoFilledTableaus()
        {
            Open(0);
            // Ten cards wait in the talon at stack 0, one for each tableau from 9 to 18, and stack
            // 18 starts empty.
            Lay("?S2,?S3,?S4,?S5,?S6,?S7,?S8,?S9,?ST,?SJ", "", "", "", "", "", "", "", "", "H5", "S6", "C6", "SK,SQ", "SK", "SK", "SK", "SK", "SK", "");

            // Tapping H5 moves it onto S6 in stack 10, and tapping it again moves it on to C6 in
            // stack 11, leaving stack 9 empty.
            Tap(game.stacks[9].TopCard());
            Assert.Equal("S6 H5", game.stacks[10].Print());
            Tap(game.stacks[10].TopCard());
            Assert.Equal("C6 H5", game.stacks[11].Print());

            // Stack 18 and now 9 are empty: no deal.
            Tap(game.FindStack<Talon>().TopCard());
            Assert.Equal(10, game.FindStack<Talon>().Count);
            // Filling stacks 9 and 18 leaves no tableau empty, so the next tap deals all ten cards
            // face up.
            Drag(game.stacks[11].TopCard(), game.stacks[9]);
            Drag(game.stacks[12].TopCard(), game.stacks[18]);
            Tap(game.FindStack<Talon>().TopCard());
            Assert.Equal(0, game.FindStack<Talon>().Count);
            Assert.All(game.FindStacks<Tableau>(), t => Assert.True(t.TopCard().open));
        }

        [Fact]
        public void AFullRunGoesToAFoundationAndTheLastOneWinsWithTheBestTimeAndMoves()
        {
            Open(0);
            // The reversed run on stack 9 lacks only SA, which waits on stack 10, and dropping it
            // there completes thirteen cards. Stacks 2 to 8 already hold runs, so this is the last
            // one.
            string run = string.Join(",", Run('S').Split(',').Reverse());
            Lay("", "", Run('S'), Run('S'), Run('S'), Run('S'), Run('S'), Run('S'), Run('S'), run.Replace(",SA", ""), "SA");

            Drag(game.stacks[10].TopCard(), game.stacks[9]);
            // Three ticks give the finished run time to move to stack 1.
            Engine.Tick(3);

            Assert.Equal(13, game.stacks[1].Count);
            Assert.Equal(0, game.stacks[9].Count);
            Assert.True(game.IsWon());
            // The records are keyed by the suit option the game was opened with, here 0, and equal
            // this game's time and move count.
            Assert.Equal(game.Time, PlayerPrefs.GetFloat("Spider0_BestTime"));
            Assert.Equal(game.Moves, PlayerPrefs.GetFloat("Spider0_BestMoveCount"));
            Assert.StartsWith("Score: " + game.Moves, table.gameWinScoreText.text);
        }

        [Fact]
        public void NewGameAsksForARestartUntilARunIsDoneThenForAForfeit()
        {
            Open(0);
            // With no run finished yet, the button asks for a restart, and confirming it redeals,
            // so the talon's top card changes.
            table.SpiderOpenNewGameOrForfeitModal();
            Assert.True(table.restartModal.gameObject.activeSelf);
            Card top = game.FindStack<Talon>().TopCard();
            table.restartModal.onConfirm();
            Assert.NotSame(top, game.FindStack<Talon>().TopCard());

            // Once stack 1 holds a finished run, the same button opens the forfeit modal instead.
            // Confirming it shows the result popup with the clock paused.
            Lay("", Run('S'), "", "", "", "", "", "", "", "SK");
            table.SpiderOpenNewGameOrForfeitModal();
            Assert.False(table.restartModal.gameObject.activeSelf);
            Assert.True(table.forfeitModal.gameObject.activeSelf);
            table.forfeitModal.onConfirm();
            Assert.True(table.gameResultPopup.activeSelf);
            Assert.True(game.timePaused);
        }
    }
}
