/*
 * Checks Klondike on a scene built in code: Open registers a table and a deal-choice modal under
 * the name Klondike, can seed the saved deal preference first, then loads the scene. The first
 * test switches from the one-card to the three-card deal through the modal and sees the choice
 * saved and a fresh deal. The others lay out fixed cards with Lay to test a drag onto a tableau, a
 * refused drag, a double tap to a foundation, and a win that plays itself out and records best
 * moves, best time and score.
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
    public class KlondikeTests : CardTableTest
    {
        KlondikeSolitaireComponent table;
        KlondikeSolitaireSuitSelectModal modal;

        /// <summary>
        /// A negative savedChoice leaves PlayerPrefs untouched; any other value is written before
        /// the scene loads, so the table starts with that deal preference.
        /// </summary>
        void Open(int savedChoice = -1)
        {
            if (savedChoice >= 0) PlayerPrefs.SetInt(KlondikeSolitaireComponent.PREFERRED_KLONDIKE_CARD_KEY, savedChoice);
            Scene("Klondike", () =>
            {
                table = Table<KlondikeSolitaireComponent>(SolitaireGame.KLONDIKE, t =>
                {
                    t.Klondike1CardGameFile = "klondike1";
                    t.Klondike3CardGameFile = "klondike3";
                    t.doubleClickOn = true;
                    t.gameWinTimeText = Make<TextMeshProUGUI>("Win Time");
                    t.gameWinScoreText = Make<TextMeshProUGUI>("Win Score");
                });
                var go = new GameObject("Deal Modal");
                // The modal's object stays inactive while it is wired, so its Unity start-up
                // callbacks only run once suitButtons and the active sprite are set.
                go.SetActive(false);
                modal = go.AddComponent<KlondikeSolitaireSuitSelectModal>();
                // Order matters: index 1 is the three-card option whose radio image the test
                // checks after Select3Cards.
                modal.suitButtons = new[] { Option("One"), Option("Three") };
                Set(modal, "radioButtonActiveSprite", new Sprite { name = "on" });
                go.SetActive(true);
            });
            Open("Klondike");
            Engine.Tick(1);
        }

        static KlondikeSolitaireSuitSelectModal.SuitButton Option(string name)
            => new KlondikeSolitaireSuitSelectModal.SuitButton { button = new GameObject(name), radioButton = Make<Image>(name + " Radio") };

        [Fact]
        public void DealsOneCardOrTheSavedThreeAndTheModalSavesAChoiceAndDealsAgain()
        {
            Open();
            Assert.Equal(7, game.FindStacks<Tableau>().Count);
            Assert.Equal(Enumerable.Range(1, 7), game.FindStacks<Tableau>().Select(t => t.Count));
            Assert.All(game.FindStacks<Tableau>(), t => Assert.Equal(1, t.CountOpenCards));
            Tap(game.FindStack<Talon>().TopCard());
            Assert.Equal(1, game.FindStack<Waste>().Count);

            modal.OpenModalGameOptionMode();
            modal.Select3Cards();
            Assert.Equal("on", modal.suitButtons[1].radioButton.sprite.name);
            // Confirming writes 1 to the preference key and redeals, so the waste is empty again
            // before the next talon tap turns up three cards.
            modal.Confirm();
            Engine.Tick(1);

            Assert.Equal(1, PlayerPrefs.GetInt(KlondikeSolitaireComponent.PREFERRED_KLONDIKE_CARD_KEY));
            Assert.Equal(0, game.FindStack<Waste>().Count);
            Tap(game.FindStack<Talon>().TopCard());
            Assert.Equal(3, game.FindStack<Waste>().Count);
        }

        [Fact]
        public void DragsARunOntoATableauAndADoubleClickSendsACardToAFoundation()
        {
            Open(0);
            // Arguments fill game.stacks in order; a leading ? marks a face-down card, which Print
            // shows as ??.
            Lay("?C2,?C3", "", "", "", "", "", "?D9,S9", "H8", "?S3,DA", "HJ", "", "", "");

            Drag(game.stacks[7].TopCard(), game.stacks[6]);
            Assert.Equal("?? S9 H8", game.stacks[6].Print());
            Assert.Equal(0, game.stacks[7].Count);

            // A red jack does not go on a red eight.
            Drag(game.stacks[9].TopCard(), game.stacks[6]);
            Assert.Equal("HJ", game.stacks[9].Print());

            Tap(game.stacks[8].TopCard(), 2);
            Assert.Equal("DA", game.FindStacks<Foundation>().Single(f => f.Count > 0).Print());
            Assert.Equal("S3", game.stacks[8].Print());
            // Two moves: H8 onto S9 and DA to a foundation; the refused HJ drag is not counted,
            // and the face-down S3 is turned up once DA leaves.
            Assert.Equal(2, game.Moves);
        }

        [Fact]
        public void AWinPlaysOutTheRestAndKeepsTheBestMovesAndTime()
        {
            Open(0);
            // A stored best of 40 moves is seeded so the win's 3 moves must replace it.
            PlayerPrefs.SetInt("Klondike_BestMoveCount", 40);
            Lay("", "", Run('C', 12), Run('D', 12), Run('H', 12), Run('S'), "CK", "DK", "HK");

            Tap(game.stacks[6].TopCard(), 2);
            Engine.Tick(3);

            Assert.True(game.IsWon());
            Assert.All(game.FindStacks<Foundation>(), f => Assert.Equal(13, f.Count));
            Assert.Equal(3, PlayerPrefs.GetInt("Klondike_BestMoveCount"));
            Assert.Equal(game.Time, PlayerPrefs.GetFloat("Klondike_BestTime"));
            Assert.Equal("Score: 3\nHigh Score: 3", table.gameWinScoreText.text);
            // The won flag's key is the one-card game file name klondike1 followed by .won.
            Assert.Equal(1, PlayerPrefs.GetInt("klondike1.won"));
            Assert.True(table.gameResultPopup.activeSelf);
        }
    }
}
