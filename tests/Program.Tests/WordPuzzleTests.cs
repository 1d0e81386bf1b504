/*
 * Drives the word-puzzle game through a hand-built scene. The constructor registers and opens a
 * scene holding a game manager with two categories, a screen controller with main, level-grid and
 * game screens, a level-button prefab and an Easy/Medium/Hard radio group. Each test then works on
 * the shared fields, calling manager, screen and button methods directly. It asserts on lock
 * flags, stars, texts, sprites, active flags and player preferences. The daily-button, options and
 * completion-modal tests build their own components, reusing this scene's manager and screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZaldaTix.WordGame;
using WordGameManager = ZaldaTix.WordGame.GameManager;

namespace Program.Tests
{
    public class WordPuzzleTests : AppTest
    {
        /// <summary>
        /// Set while the WordGame scene is built, and read by every test without building the scene
        /// again.
        /// </summary>
        WordGameManager manager;
        UIScreenController screens;
        UIScreenCottageCategoryLevels levels;
        RadioButtonController difficulty;

        public WordPuzzleTests()
        {
            Scene("WordGame", () =>
            {
                manager = Make<WordGameManager>("Game Manager");
                // WinterEasy gets three levels and WinterMedium two, so a switch of difficulty
                // shows up as the grid's button count dropping from 3 to 2.
                manager.categoryInfos = new List<CategoryInfo> { Category("WinterEasy", "Winter (Easy)", 3), Category("WinterMedium", "Winter (Medium)", 2) };
                screens = Make<UIScreenController>("Screens");
                var main = Make<UIScreen>("Main");
                main.id = "main";
                levels = Make<UIScreenCottageCategoryLevels>("Levels");
                // This id has to match the string passed to Show and the one compared with
                // CurrentScreenId below.
                levels.id = "cottageCategories";
                levels.puzzleGrid = Make<RectTransform>("Grid", levels);
                levels.categoryTitleText = Make<TextMeshProUGUI>("Title", levels);
                // Each grid entry is made from this prefab. The locked and unlocked parts, both
                // number texts and both star images are wired up so the tests can read lock state,
                // number text and star state.
                levels.puzzleButtonPrefab = Engine.MakePrefab("Puzzle Button", go =>
                {
                    var button = go.AddComponent<PuzzleButton>();
                    button.LockedModeParts = Make<RectTransform>("Locked", button).gameObject;
                    button.UnlockedModeParts = Make<RectTransform>("Unlocked", button).gameObject;
                    button.lockLevelNumberText = Make<TextMeshProUGUI>("Locked Number", button);
                    button.unlockLevelNumberText = Make<TextMeshProUGUI>("Number", button);
                    button.starGoldImage = Make<Image>("Gold", button);
                    button.starWhiteImage = Make<Image>("White", button);
                }).GetComponent<PuzzleButton>();
                difficulty = levels.difficultyController = Make<RadioButtonController>("Difficulty", levels);
                difficulty.checkedSprite = new Sprite { name = "checked" };
                difficulty.uncheckedSprite = new Sprite { name = "unchecked" };
                // Array order sets the radio index, so Select(1) in the first test picks Medium.
                difficulty.buttons = new[] { "Easy", "Medium", "Hard" }.Select(d =>
                {
                    var radio = Make<RadioButton>(d, difficulty);
                    radio.radioController = difficulty;
                    radio.buttonBG = radio.gameObject.AddComponent<Image>();
                    radio.buttonText = Make<TextMeshProUGUI>("Text", radio);
                    return radio;
                }).ToArray();
                var game = Make<UIScreenGame>("Game");
                game.id = "game";
                // List order gives the indexes used elsewhere: uiScreens[2] is the game screen
                // handed to the options modal.
                screens.uiScreens = new List<UIScreen> { main, levels, game };
            });
            Open("WordGame");
        }

        /// <summary>
        /// Every level gets the same two words; only the level count differs between categories.
        /// </summary>
        static CategoryInfo Category(string name, string displayName, int levels) => new CategoryInfo
        {
            name = name, displayName = displayName,
            levelInfos = Enumerable.Range(0, levels).Select(i => new LevelInfo { words = new[] { "SNOW", "SLED" } }).ToList()
        };

        /// <summary>
        /// Passing true includes inactive children in the search, and the filter keeps only entries
        /// that are not null.
        /// </summary>
        PuzzleButton[] Buttons => levels.puzzleGrid.GetComponentsInChildren<PuzzleButton>(true).Where(b => b != null).ToArray();

        [Fact]
        public void TheLevelsGridShowsACategorysLevelsByDifficultyUnlockingInOrderAndStartsAnUnlockedLevel()
        {
            Assert.True(PlayGame("WordGame"));
            manager.StartLevel("WinterEasy", 0);
            // Completing level 0 should unlock level 1 and nothing further, which the lock pattern
            // below checks.
            manager.CompleteActiveLevel();
            // The trailing WinterEasy tells the levels screen which category to list.
            screens.Show("cottageCategories", false, false, false, ZaldaTix.WordGame.Tween.TweenStyle.EaseIn, null, "WinterEasy");
            Assert.Equal("cottageCategories", screens.CurrentScreenId);
            // The expected title is Winter, not the display name Winter (Easy), so the bracketed
            // difficulty has to be dropped from it.
            Assert.Equal("Winter", levels.categoryTitleText.text);
            // Level 0 (completed) and level 1 (next) are unlocked and level 2 stays locked. Only
            // the completed level has its gold star on.
            Assert.Equal(new[] { false, false, true }, Buttons.Select(b => b.locked));
            Assert.Equal(new[] { true, false }, Buttons.Take(2).Select(b => b.starGoldImage.enabled));
            // Level numbers are one-based and two digits wide, so index 1 shows 02.
            Assert.Equal("02", Buttons[1].unlockLevelNumberText.text);
            Assert.Equal("checked", difficulty.buttons[0].buttonBG.sprite.name);

            // Clicking a locked button must leave the grid screen in place. An unlocked one starts
            // its level in the shown category and switches to the game screen.
            Buttons[2].OnClick();
            Assert.Equal("cottageCategories", screens.CurrentScreenId);
            Buttons[1].OnClick();
            Assert.Equal("game", screens.CurrentScreenId);
            Assert.Equal("WinterEasy", manager.ActiveCategory);
            Assert.Equal(1, manager.ActiveLevelIndex);

            // Choosing Medium swaps the grid to WinterMedium. The frame lets the rebuild take
            // effect before its two buttons are counted, and the checked sprite moves with the
            // selection.
            difficulty.Select(1);
            Engine.Frame();
            Assert.Equal(2, Buttons.Length);
            Assert.Equal("checked", difficulty.buttons[1].buttonBG.sprite.name);
            Assert.Equal("unchecked", difficulty.buttons[0].buttonBG.sprite.name);
        }

        [Fact]
        public void TheDailyPuzzleStartsOnceAndThenCountsDownToTheNext()
        {
            // The button's private fields are set by name through Set, so renaming such a field
            // breaks this setup at run time rather than at compile time.
            var daily = Engine.Build(() =>
            {
                var button = Make<DailyPuzzleButton>("Daily");
                Set(button, "timeText", Make<TextMeshProUGUI>("Countdown", button));
                Set(button, "fakeButton", Make<RectTransform>("Fake", button).gameObject);
                return button;
            });
            // Two frames pass before the first check so the button's start-up code has run.
            Engine.RunFrames(2);
            var button = daily.GetComponent<Button>();
            Assert.True(button.interactable);
            Click(button);
            Assert.Equal("game", screens.CurrentScreenId);
            Assert.True(manager.IsDailyPuzzleActive);
            // Once the daily puzzle is active, the next frame disables the button and replaces its
            // label with a countdown.
            Engine.Frame();
            Assert.False(button.interactable);
            Assert.StartsWith("Next challenge in ", Get<TextMeshProUGUI>(daily, "timeText").text);
        }

        [Fact]
        public void TheOptionsRestoreTheSavedBoardSideAndGridLineAndSaveChanges()
        {
            // A stored value of 0 should open the modal with the board-on-right toggle on; the
            // line toggle is expected on as well.
            PlayerPrefs.SetInt("WordGameGridPositionKey", 0);
            var options = Engine.Build(() =>
            {
                var modal = Make<OptionsModal>("Options");
                foreach (string toggle in new[] { "boardOnLeftToggle", "boardOnRightToggle", "showLineToggle", "hideLineToggle" }) Set(modal, toggle, Make<Toggle>(toggle, modal));
                Set(modal, "uIScreenGame", screens.uiScreens[2]);
                Set(modal, "letterBoard", Make<LetterBoard>("Board"));
                return modal;
            });
            Assert.True(Get<Toggle>(options, "boardOnRightToggle").isOn);
            Assert.True(Get<Toggle>(options, "showLineToggle").isOn);
            // The modal stays hidden even though its toggles are already set from the saved
            // preferences.
            Assert.False(options.gameObject.activeSelf);
            // Flipping a toggle saves at once: board on the left stores 1, and hiding the line
            // stores 0.
            Get<Toggle>(options, "boardOnLeftToggle").isOn = true;
            Get<Toggle>(options, "showLineToggle").isOn = false;
            Assert.Equal(1, PlayerPrefs.GetInt("WordGameGridPositionKey"));
            Assert.Equal(0, PlayerPrefs.GetInt("WordGameLineToggledKey"));
        }

        [Fact]
        public void TheCompleteModalOffersNextLevelSelectLevelAndDoneOrCategoriesForTheDaily()
        {
            var modal = Engine.Build(() =>
            {
                var m = Make<WordGameCompleteModal>("Complete");
                m.title = Make<TextMeshProUGUI>("Title", m);
                m.normalMessage = Make<RectTransform>("Normal", m).gameObject;
                m.starMessage = Make<RectTransform>("Star", m).gameObject;
                m.buttons = Enumerable.Range(0, 3).Select(i =>
                {
                    var b = Make<WordGameCompleteModalButton>("Button " + i, m);
                    b.button = b.gameObject.AddComponent<Button>();
                    b.buttontext = Make<TextMeshProUGUI>("Text", b);
                    return b;
                }).ToArray();
                m.gameManager = manager;
                m.sceneNav = m.gameObject.AddComponent<SceneNavigationComponent>();
                return m;
            });
            // With level index 1 active, the title reads level 2 and Next level moves to index 2.
            manager.StartLevel("WinterEasy", 1);
            modal.CompletedLevel(false, 1, false);
            Assert.Equal("level 2", modal.title.text);
            // Button order is fixed: 0 is Done playing, 1 is Next level, 2 is Select level.
            Assert.Equal(new[] { "Done playing", "Next level", "Select level" }, modal.buttons.Select(b => b.buttontext.text));
            Click(modal.buttons[1].button);
            Assert.Equal(2, manager.ActiveLevelIndex);
            Assert.False(modal.gameObject.activeSelf);

            // Select level returns to the grid for the active category, shown under the title
            // Winter.
            modal.CompletedLevel(false, 2, false);
            Click(modal.buttons[2].button);
            Assert.Equal("cottageCategories", screens.CurrentScreenId);
            Assert.Equal("Winter", levels.categoryTitleText.text);

            // For the daily puzzle the title changes and Select level is hidden. Button 1 goes to
            // the main screen instead of a next level.
            modal.CompletedLevel(true, 0, false);
            Assert.Equal("daily challenge", modal.title.text);
            Assert.False(modal.buttons[2].button.gameObject.activeSelf);
            Click(modal.buttons[1].button);
            Assert.Equal("main", screens.CurrentScreenId);
            // Shown again so that button 0, Done playing, can be checked; it leaves for the
            // Homebase scene.
            modal.CompletedLevel(true, 0, false);
            Click(modal.buttons[0].button);
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void ALockedCategoryIsGreyedAndCannotBeOpened()
        {
            // Built directly without a scene step. The lock and message objects start inactive, so
            // the asserts show which ones the lock call turns on.
            var category = Make<WordGameLockableCategoryButton>("Category");
            category.thumb = Make<Image>("Thumb", category);
            category.greyscaleMaterial = new Material { name = "greyscale" };
            category.button = category.gameObject.AddComponent<Button>();
            category.lockSprite = Make<Image>("Lock", category).gameObject;
            category.lockSprite.SetActive(false);
            category.lockMessage = Make<Image>("Message", category).gameObject;
            category.lockMessage.SetActive(false);
            category.buttonSprite = Make<Image>("Sprite", category).gameObject;
            // Locking disables the button, swaps the thumb to the greyscale material, shows the
            // lock and hides the button sprite, while the message stays hidden.
            category.LockButtonForFreeUsers();
            Assert.False(category.button.interactable);
            Assert.Equal("greyscale", category.thumb.material.name);
            Assert.True(category.lockSprite.activeSelf);
            Assert.False(category.lockMessage.activeSelf);
            Assert.False(category.buttonSprite.activeSelf);
        }
    }
}
