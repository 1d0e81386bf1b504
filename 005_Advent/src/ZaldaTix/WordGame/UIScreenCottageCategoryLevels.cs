using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZaldaTix.WordGame
{
    public class UIScreenCottageCategoryLevels : UIScreen
    {
        public RadioButtonController difficultyController;

        // Prefab for the puzzle buttons. Used to create a new instance for each puzzle button on the screen.
        public PuzzleButton puzzleButtonPrefab;

        // The RectTransform that we will use to create all the current screen's puzzle
        // buttons as its children. Used to create a new instance for each puzzle button on the screen.
        public RectTransform puzzleGrid;

        // Text that displays the name of the section we are currently viewing.
        public TMP_Text categoryTitleText;

        // This value is used so we can keep track of when the user had switched categories
        // after last time they were on this screen.
        private string lastCategory;

        private string baseCategory;
        private string difficulty;

        public override void Initialize()
        {
            base.Initialize();

            // Every selection made on the controller rebuilds the grid for the current base
            // category.
            difficultyController.selectionAction = (index) => SelectDifficulty(index);
        }

        public override void OnShowing(object data)
        {
            base.OnShowing(data);

            string fullCategory = (string)data;

            // Extract base category and difficulty
            ExtractBaseCategoryAndDifficulty(fullCategory);

            // Every showing starts back on the first difficulty, whatever was selected last time.
            difficultyController.Select(0);

            // Store the current category
            lastCategory = baseCategory;
        }

        private void ExtractBaseCategoryAndDifficulty(string data)
        {
            // Set the Base Category and Difficulty
            baseCategory = data;

            // Defaults to Easy when no difficulty word appears. The checks run in order, so a
            // later match overrides an earlier one and Hard wins over Medium and Easy.
            difficulty = "Easy";

            if (baseCategory.Contains("Easy"))
            {
                difficulty = "Easy";
            }

            if (baseCategory.Contains("Medium"))
            {
                difficulty = "Medium";
            }

            if (baseCategory.Contains("Hard"))
            {
                difficulty = "Hard";
            }

            // Removes every occurrence of the difficulty word. For example, "AnimalsHard" gives
            // "Animals", and "HardwareEasy" gives Hard and "wareEasy".
            baseCategory = baseCategory.Replace(difficulty, "");
        }

        public void ShowLevelsForCategory(string categoryId)
        {
            // Destroy any remaining puzzle buttons we are currently displaying
            HelperChildren.DestroyAllChildren(puzzleGrid);

            // Get the info about the givin category id
            CategoryInfo categoryInfo = GameManager.Instance.GetCategoryInfo(categoryId + difficulty);
            // With no matching category the grid stays empty and the title keeps its previous
            // text.
            if (categoryInfo != null)
            {
                categoryTitleText.text = RemoveDifficultyFromDisplayName(categoryInfo.displayName);

                // Playable determines if the player is allowed to play the level or if it is locked. Levels are
                // locked until they complete the previous level, so in effect once we find the first level that
                // is not completed we are allowed to play it and need to lock any levels after that
                bool playable = true;
                for (int i = 0; i < categoryInfo.levelInfos.Count; i++)
                {
                    LevelListItem.Type type = playable ? LevelListItem.Type.Next : LevelListItem.Type.Locked;

                    // If this puzzle is playable then temporarily set it back to Normal so that it appears
                    // like the rest of the puzzles. We dont want it to appear as Next or it will appear differently
                    // then the other levels which we dont want since we arent displaying the next arrow on this
                    // screen.
                    if (playable)
                    {
                        // Only the first unfinished level is checked and unlocked. Every level
                        // after it is locked, and if all are completed none are locked.
                        if (!GameManager.Instance.IsLevelCompleted(categoryInfo, i))
                        {
                            // Not completed so we are ready to lock all other levels
                            playable = false;

                            type = LevelListItem.Type.Normal;
                        }
                        else
                        {
                            type = LevelListItem.Type.Completed;
                        }
                    }

                    // Create the puzzle button
                    PuzzleButton button = Instantiate<PuzzleButton>(puzzleButtonPrefab, puzzleGrid);

                    // Set the button to display
                    button.SetButtonStatus(categoryInfo.name, i, type == LevelListItem.Type.Locked, type == LevelListItem.Type.Completed);
                }
            }
        }

        private string RemoveDifficultyFromDisplayName(string displayName)
        {
            // Only the parenthesised forms are stripped. Trim then drops the spaces they leave
            // behind.
            return displayName.Replace("(Easy)", "").Replace("(Medium)", "").Replace("(Hard)", "").Trim();
        }

        public void SelectDifficulty(int index)
        {
            switch (index)
            {
                // Any index other than 1 or 2, including negatives, falls back to Easy.
                default:
                    difficulty = "Easy";
                    break;
                case 1:
                    difficulty = "Medium";
                    break;
                case 2:
                    difficulty = "Hard";
                    break;
            }

            // Show the levels for the newly selected category
            ShowLevelsForCategory(baseCategory);
        }


        public void OnBackPressed()
        {
            UIScreenController.Instance.Show("main", false, true, false, Tween.TweenStyle.EaseOut, null, null);
        }
    }
}
