/*
 * Drives the trivia scene end to end. The constructor registers a builder that wires one QuizGame
 * to several parts: a four-day menu, its answer and star widgets, a month navigator, a ranking
 * component and four calendar-day buttons. All of these share that quiz and ranking. Each test
 * opens the scene and steers it with day buttons, answer clicks and ticks of game time. It then
 * reads the UI texts, the star counts saved in PlayerPrefs, the sound effects played and the
 * events recorded. The Answer helper gives every question the same timing, so the tests differ
 * only in which answers are picked.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class TriviaTests : AppTest
    {
        /// <summary>
        /// Both fields are assigned inside the scene builder, so they stay null until that builder
        /// has run through Open or PlayGame.
        /// </summary>
        QuizGame quiz;
        List<QuizGameCalendarDay> days;

        public TriviaTests()
        {
            Scene("Trivia", () =>
            {
                // Pins the clock so that day 4 is still ahead and locked, as the first test
                // checks, while days 1 to 3 are playable.
                DateModel.instance.setOverrides(2026, 12, 3, 12, 0, 0);
                quiz = Make<QuizGame>("Quiz");
                quiz.DebugPlayQuizFromThisDay = 0;
                var menu = ScriptableObject.CreateInstance<TriviaMenu>();
                // Four menu days of five questions each, built by Day, matching the four
                // calendar-day buttons below by day number 1 to 4.
                menu.Days = Enumerable.Range(1, 4).Select(Day).ToList();
                quiz.ScriptableMenu = menu;
                quiz.MainMenu = Make<RectTransform>("Main Menu").gameObject;
                quiz.InGame = Make<RectTransform>("In Game").gameObject;
                quiz.BackButton = Make<RectTransform>("Back").gameObject;
                quiz.QuestionText = Make<TextMeshProUGUI>("Question");
                quiz.ScoreText = Make<TextMeshProUGUI>("Score");
                quiz.QuestionNumber = Make<TextMeshProUGUI>("Number");
                quiz.ChoicesGroup = Make<CanvasGroup>("Choices");
                quiz.AnswerGroup = Make<CanvasGroup>("Answer");
                // Four answer buttons: one for the right answer and three for the wrong answers
                // that Day writes into each question.
                quiz.Buttons = Enumerable.Range(0, 4).Select(i => AnswerButton("Answer " + i)).ToList();
                quiz.Continue = AnswerButton("Continue");
                quiz.PicQuestion = Make<Image>("Picture");
                quiz.DefaultAnimation = Make<RectTransform>("Default Animation").gameObject;
                quiz.RankingStars = Make<CanvasGroup>("Stars");
                // Five star images under the ranking group; after a perfect day the first test
                // expects every one of them to show the full sprite.
                quiz.StarGraphics = Enumerable.Range(0, 5).Select(i => Make<Image>("Star " + i, quiz.RankingStars)).ToList();
                quiz.EmptyStar = new Sprite { name = "empty" };
                quiz.FullStar = new Sprite { name = "full" };
                quiz.myConfirmModal = Make<ConfirmModal>("Confirm");
                // Each sound-effect field is set by name with Set, and SfxPlayed later reports
                // these clip names, for example SFXWrong after a wrong click.
                foreach (string clip in new[] { "SFXCorrect", "SFXWrong", "SFXButton", "SFXNewRank", "SFX1Star", "SFX5Star", "SFXClick", "SFXConfirm" })
                    Set(quiz, clip, Prefabs.Clip(clip));
                var nav = quiz.QuizGameMenuNav = Make<QuizGameMenuNav>("Nav");
                nav.Back = Make<RectTransform>("Nav Back").gameObject;
                nav.Forward = Make<RectTransform>("Nav Forward").gameObject;
                nav.HeaderText = Make<TextMeshProUGUI>("Month");
                nav.November = Make<RectTransform>("November").gameObject;
                nav.December = Make<RectTransform>("December").gameObject;
                var ranking = quiz.RankingScript = Make<QuizGameRanking>("Ranking");
                // Four rank names plus MaxRank. With no stars the rank text reads the first name,
                // and five stars from one day move it to the second.
                ranking.Ranks = new List<string> { "Blockhead", "Fan", "Expert", "Master" };
                ranking.MaxRank = "Champion";
                ranking.TotalStars = 20;
                ranking.RankingText = Make<TextMeshProUGUI>("Rank");
                ranking.TotalPoints = Make<TextMeshProUGUI>("Points");
                ranking.QuizGame = quiz;
                days = Enumerable.Range(1, 4).Select(d =>
                {
                    var day = Make<QuizGameCalendarDay>("Day " + d);
                    day.TriviaDay = d;
                    day.UIText = Make<TextMeshProUGUI>("Number", day);
                    day.MyImage = day.gameObject.AddComponent<Image>();
                    day.StarRankGroup = Make<RectTransform>("Stars", day).gameObject;
                    day.Stars = Enumerable.Range(0, 5).Select(i => Make<Image>("Star", day)).ToList();
                    day.FullStar = quiz.FullStar;
                    day.QuizGame = quiz;
                    day.RankingScript = ranking;
                    return day;
                }).ToList();
                quiz.Days = days;
            });
            // Records the victory event so the first test can find it in Events.
            Listen("VictoryAnimationTriggered");
        }

        /// <summary>
        /// Builds one menu day with five questions whose text carries the day and question number,
        /// so a test can tell from QuestionText which day is running. The wrong-answer slots are
        /// written by index, so each new question must already hold three of them.
        /// </summary>
        static TriviaDay Day(int day)
        {
            var triviaDay = ScriptableObject.CreateInstance<TriviaDay>();
            triviaDay.Day = day;
            triviaDay.Questions = Enumerable.Range(1, 5).Select(q =>
            {
                var question = ScriptableObject.CreateInstance<TriviaQuestion>();
                question.question = $"Day {day} question {q}?";
                question.rightAnswer.answer = "right";
                for (int i = 0; i < 3; i++) question.wrongAnswers[i].answer = "wrong" + i;
                return question;
            }).ToList();
            return triviaDay;
        }

        /// <summary>
        /// Builds a quiz button with its own Button component for clicks, plus the text, images and
        /// the Augh and Check objects that a test inspects after an answer. After a wrong click the
        /// second test expects Augh shown and the text hidden.
        /// </summary>
        static QuizGameButton AnswerButton(string name)
        {
            var button = Make<QuizGameButton>(name);
            button.myButton = button.gameObject.AddComponent<Button>();
            button.gameObject.AddComponent<Image>();
            button.myText = Make<TextMeshProUGUI>("Text", button);
            button.myImage = Make<Image>("Image", button);
            button.myButtonBG = Make<Image>("Background", button);
            button.Augh = Make<RectTransform>("Augh", button).gameObject;
            button.Check = Make<Image>("Check", button).gameObject;
            return button;
        }

        /// <summary>
        /// Plays one question with fixed timing: three seconds before the click, then half a second
        /// before and after Continue. The button is chosen by its Correct flag, so the result does
        /// not depend on which slot holds the right answer.
        /// </summary>
        void Answer(bool right)
        {
            Engine.Tick(3f);
            Click(quiz.Buttons.First(b => b.Correct == right).myButton);
            Engine.Tick(0.5f);
            Click(quiz.Continue.myButton);
            Engine.Tick(0.5f);
        }

        [Fact]
        public void TheMonthMenuLocksFutureDaysAndADayOfFiveRightAnswersSavesFiveStarsAndRaisesTheRank()
        {
            Assert.True(PlayGame("Trivia"));
            Assert.Equal("DECEMBER", quiz.QuizGameMenuNav.HeaderText.text);
            // Day 4 lies after the pinned day, so selecting it must leave the main menu on screen.
            Assert.True(days[3].isLocked);
            days[3].NavigateToQuizDay();
            Assert.True(quiz.MainMenu.activeSelf);
            Assert.Equal("Blockhead", quiz.RankingScript.RankingText.text);

            days[0].NavigateToQuizDay();
            Assert.True(quiz.InGame.activeSelf);
            Assert.StartsWith("Day 1 question", quiz.QuestionText.text);
            Assert.Equal("1 of 5", quiz.QuestionNumber.text);
            // Five right answers in a row; the score text then reads 5/5 and day 1 saves five
            // stars under its own key.
            for (int i = 0; i < 5; i++) Answer(true);

            Assert.Equal("5/5", quiz.ScoreText.text);
            Assert.Equal("You answered 5 out of 5 correctly!", quiz.QuestionText.text);
            Assert.Equal(5, PlayerPrefs.GetInt("quiz_stars1"));
            // After three more seconds of game time the test expects every star graphic to show
            // the full sprite.
            Engine.Tick(3f);
            Assert.All(quiz.StarGraphics, s => Assert.Equal("full", s.sprite.name));
            Click(quiz.Continue.myButton);
            Assert.True(quiz.MainMenu.activeSelf);
            Assert.Equal("Fan", quiz.RankingScript.RankingText.text);
            Assert.Equal("5/35", quiz.RankingScript.TotalPoints.text);
            Assert.Contains(Events, e => e.name == "VictoryAnimationTriggered");
            Assert.Contains("SFXNewRank", SfxPlayed);
            Assert.Equal(5, days[0].MyStarRanking);
        }

        [Fact]
        public void AWrongAnswerScoresNothingAndAWorseReplayKeepsTheBestStars()
        {
            Hooks();
            Open("Trivia");
            // Seeds an earlier best of three stars for day 2 before playing it.
            PlayerPrefs.SetInt("quiz_stars2", 3);
            days[1].NavigateToQuizDay();
            Engine.Tick(3f);
            // Takes the first wrong button; the score must still read 0/5 right after the click.
            QuizGameButton wrong = quiz.Buttons.First(b => !b.Correct);
            Click(wrong.myButton);
            Assert.True(wrong.Augh.activeSelf);
            Assert.False(wrong.myText.gameObject.activeSelf);
            Assert.Equal("0/5", quiz.ScoreText.text);
            Assert.Contains("SFXWrong", SfxPlayed);
            Engine.Tick(0.5f);
            Click(quiz.Continue.myButton);
            Engine.Tick(0.5f);
            // Question one was wrong, and of the remaining four only the first is right, giving 1
            // of 5. The saved value must stay at the earlier 3.
            for (int i = 0; i < 4; i++) Answer(i == 0);
            Assert.Equal("You answered 1 out of 5 correctly!", quiz.QuestionText.text);
            Assert.Equal(3, PlayerPrefs.GetInt("quiz_stars2"));
        }

        [Fact]
        public void QuittingAndExitingGoThroughTheConfirmModal()
        {
            Hooks();
            Open("Trivia");
            days[0].NavigateToQuizDay();
            // Calls onConfirm directly instead of clicking, so the return from a running day to
            // the main menu is checked without the modal's buttons.
            quiz.CallConfirmModal();
            quiz.myConfirmModal.onConfirm();
            Assert.True(quiz.MainMenu.activeSelf);
            Assert.False(quiz.InGame.activeSelf);
            // The exit modal call is expected to lead straight to the main scene, with no confirm
            // step taken in the test.
            quiz.CallExitConfrimModal();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }
    }
}
