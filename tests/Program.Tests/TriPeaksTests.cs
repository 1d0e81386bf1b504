/*
 * Drives a TriPeaks table built by the CardTableTest base, with a state manager that loads boards
 * written in its text notation. Stack 0 is the talon, stacks 1 to 28 the tableau and stack 29 the
 * waste, and Tap plays a card as a player would. Tests cover a seeded deal, scoring and combos on
 * laid-out boards, winning, losing and the tutorial's fixed sequence.
 */
using System.Collections.Generic;
using System.Linq;
using SolitaireEngine;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class TriPeaksTests : CardTableTest
    {
        /// <summary>
        /// Index of the waste, the last of the 30 stacks that Lay writes.
        /// </summary>
        const int Waste = 29;
        TripeaksSolitaireComponent table;
        SolitaireStateManager states;

        public TriPeaksTests()
        {
            table = Table<TripeaksSolitaireComponent>(SolitaireGame.TRIPEAKS, t => t.gameFile = "tripeaks");
            Engine.Tick(1);
            states = Make<SolitaireStateManager>("States");
            states.solitairegame = table;
        }

        /// <summary>Lays out a board: the given stacks hold the given cards (suit then rank, ? face down), the rest are empty.</summary>
        void Lay(Dictionary<int, string> cards)
        {
            // Writes one line per stack. For example, [0] = "?C2,?D9" becomes "Talon: ?C2,?D9",
            // and an unlisted stack becomes "Tableau: EMPTY".
            var lines = new List<string> { "###Notation readable" };
            for (int i = 0; i < 30; i++)
                lines.Add((i == 0 ? "Talon" : i == Waste ? "Waste" : "Tableau") + ": " + (cards.TryGetValue(i, out var c) ? c : "EMPTY"));
            states.LoadBoardStateFromText(string.Join("\n", lines));
            Engine.Tick(1);
        }

        /// <summary>
        /// Subtracting two enum values gives the difference of their underlying numbers, so
        /// neighbouring ranks join. King and Ace also join by wrapping round.
        /// </summary>
        static bool Joins(Rank a, Rank b) => System.Math.Abs(a - b) == 1 || (a == Rank.King && b == Rank.Ace) || (a == Rank.Ace && b == Rank.King);

        [Fact]
        public void DealsThePeaksAndPlaysAnOpenCardOneRankAwayOntoTheWaste()
        {
            // A fixed seed makes the deal repeatable.
            table.NewGame(20261214);
            Engine.Tick(1);
            Assert.Equal(30, game.stacks.Count);
            Assert.All(game.stacks.Skip(1).Take(28), s => Assert.Equal(1, s.Count));
            Assert.Equal(10, game.stacks.Skip(1).Take(28).Count(s => s.TopCard().open));
            // 52 cards, less 28 on the tableau and 1 on the waste, leave 23 in the talon.
            Assert.Equal(23, game.stacks[0].Count);
            Assert.True(game.stacks[Waste].TopCard().open);

            // Deal from the talon until an open card joins the waste's top card.
            SolStack from;
            // Deals from the talon until some open tableau card joins the waste's top card.
            while ((from = game.stacks.Skip(1).Take(28).FirstOrDefault(s => s.Count > 0 && s.TopCard().open && Joins(s.TopCard().rank, game.stacks[Waste].TopCard().rank))) == null)
                Tap(game.stacks[0].TopCard());
            // An open card that doesn't join the waste, if one exists, is used below to show that
            // an illegal tap changes nothing.
            SolStack other = game.stacks.Skip(1).Take(28).FirstOrDefault(s => s != from && s.Count > 0 && s.TopCard().open && !Joins(s.TopCard().rank, game.stacks[Waste].TopCard().rank));
            Card card = from.TopCard();
            int score = game.score;

            Tap(card);

            Assert.Same(card, game.stacks[Waste].TopCard());
            Assert.Equal(0, from.Count);
            Assert.Equal(score + 1, game.score);
            Assert.Equal(1, game.combo);
            // It is tapped only if it also fails to join the card just played. The tap must then
            // leave both it and the waste as they were.
            if (other != null && !Joins(other.TopCard().rank, card.rank))
            {
                Tap(other.TopCard());
                Assert.Equal(1, other.Count);
                Assert.Same(card, game.stacks[Waste].TopCard());
            }
        }

        [Fact]
        public void CombosGrowWithEachPlayAndBonusAndPeakCardsScoreMore()
        {
            SolitaireComponent.bonusCardsStatus = BonusCards.ON;
            Lay(new Dictionary<int, string> { [0] = "?C2,?D9", [1] = "S7", [20] = "H6", [21] = "C5", [28] = "HJ", [Waste] = "D4" });
            // Stack 20 alone is made a bonus location.
            game.comboBonusCardLocations.Clear();
            game.comboBonusCardLocations.Add(20);
            // C5 on stack 21 is the only laid card that joins D4, so the hint pulse is expected on
            // it.
            table.Hint();
            Assert.Same(game.stacks[21].TopCard().gameObject.transform, UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("Hint Pulse")).transform.parent);

            // The running score goes 1, then 7, then 29. Each play adds more as the combo grows,
            // and the plays from bonus stack 20 and from stack 1 add extra.
            Tap(game.stacks[21].TopCard());
            Assert.Equal(1, game.score);
            Tap(game.stacks[20].TopCard());
            Assert.Equal(1 + (1 + 1 + 4), game.score);
            Tap(game.stacks[1].TopCard());
            Assert.Equal(7 + (1 + 6) + 15, game.score);

            // A deal from the talon ends the combo.
            Tap(game.stacks[0].TopCard());
            Assert.Equal(0, game.combo);
            // The talon's top card is the last one listed, so D9 is the card dealt.
            Assert.Equal("D9", game.stacks[Waste].TopCard().GetNotation());
        }

        [Fact]
        public void ClearingThePeaksWinsAndShowsTheResult()
        {
            // The King joins the Ace by wrapping round, and taking the only tableau card clears
            // the peaks.
            Lay(new Dictionary<int, string> { [0] = "?C2", [19] = "SK", [Waste] = "DA" });

            Tap(game.stacks[19].TopCard());
            Engine.Tick(3);

            Assert.True(game.IsWon());
            Assert.True(table.gameResultPopup.activeSelf);
            Assert.Equal(1f, table.gameResultPopup.GetComponent<CanvasGroup>().alpha);
            Assert.Contains(sfx.OneShots, c => c.name == "Win");
        }

        [Fact]
        public void AnEmptyTalonWithNoMoveLeftLosesTheGame()
        {
            // D9 doesn't join the King. Dealing C2 empties the talon and doesn't join the King
            // either, so no move is left.
            Lay(new Dictionary<int, string> { [0] = "?C2", [19] = "SK", [Waste] = "D9" });

            Tap(game.stacks[0].TopCard());
            Engine.Tick(3);

            Assert.True(game.IsLoss());
            Assert.True(table.gameResultPopup.activeSelf);
            Assert.Contains(sfx.OneShots, c => c.name == "Loss");
        }

        [Fact]
        public void TheTutorialStepsThroughTheMiddlePeak()
        {
            var tutorial = new GameObject("Tutorial").AddComponent<TripeaksTutorial>();
            tutorial.canvas = Make<Canvas>("Canvas");
            tutorial.solitaire = table;
            tutorial.stateManager = states;
            tutorial.tutorialUIParent = new GameObject("Tutorial UI");
            // Seven texts, one for each tutorial step from 0 to 6.
            tutorial.tutorialTexts = Enumerable.Range(0, 7).Select(i => Make<Text>("Step " + i)).ToArray();
            Engine.RunFrames(1);

            tutorial.StartTutorial();
            Engine.RunFrames(1);
            Assert.True(tutorial.tutorialActive);
            // StartTutorial is expected to lay its own board, with three talon cards and talon
            // dealing switched off.
            Assert.Equal(3, game.stacks[0].Count);
            Assert.False(game.FindStack<Talon>().talonDealEnabled);

            // The order the steps ask for: one column, a combo, the third row, the peak's sides.
            var steps = new (int stack, int step)[] { (22, 1), (24, 1), (25, 2), (15, 2), (23, 2), (14, 3), (13, 3), (7, 3), (6, 4) };
            // Each pair gives the stack to tap and the step the tutorial must show once that tap
            // has emptied the stack.
            foreach (var (stack, step) in steps)
            {
                Tap(game.stacks[stack].TopCard());
                Assert.Equal(0, game.stacks[stack].Count);
                Assert.Equal(step, tutorial.curTutorialStep);
                Assert.True(tutorial.tutorialTexts[step].enabled);
            }

            // With the Ace on the waste the talon deals: a Two, and the peak's top card goes on it.
            Tap(game.stacks[0].TopCard());
            Assert.Equal(5, tutorial.curTutorialStep);
            Tap(game.stacks[2].TopCard());
            Assert.Equal(6, tutorial.curTutorialStep);
            Assert.True(game.IsWon());
            // A win inside the tutorial is expected not to raise the result popup.
            Assert.False(table.gameResultPopup.activeSelf);
        }
    }
}
