// Stand-in for the parts of the word-puzzle kit (vendor, under the ZaldaTix.WordGame namespace)
// that the checkout lacks: the singleton base, the game manager, the screen controller, the
// tween styles and the game screen's board. Compiled with the app (Program.csproj), not in
// Stubs.csproj, because the kit's own present files (CategoryInfo, UIScreen) are built there and
// these members name them. Plain: no board, no letters; levels complete through the stand-in call
// CompleteActiveLevel, as the kit's board would report a solved level.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZaldaTix.WordGame
{
    public class SingletonComponent<T> : MonoBehaviour where T : SingletonComponent<T>
    {
        static T instance;
        public static T Instance => instance != null ? instance : (instance = FindObjectOfType<T>());
        protected virtual void Awake() => instance = (T)this;
    }

    public class Tween
    {
        public enum TweenStyle { EaseIn, EaseOut }
    }

    public class LevelListItem
    {
        public enum Type { Normal, Next, Locked, Completed }
    }

    public class GameManager : SingletonComponent<GameManager>
    {
        public List<CategoryInfo> categoryInfos = new List<CategoryInfo>();
        readonly HashSet<string> completed = new HashSet<string>();
        public string ActiveCategory { get; private set; }
        public int ActiveLevelIndex { get; private set; }
        public bool IsDailyPuzzleActive { get; private set; }
        public DateTime NextDailyPuzzleAt { get; private set; } = DateTime.MinValue;

        public CategoryInfo GetCategoryInfo(string categoryId) => categoryInfos.FirstOrDefault(c => c.name == categoryId);
        public bool IsLevelCompleted(CategoryInfo category, int levelIndex) => completed.Contains(category.name + "/" + levelIndex);

        public void StartLevel(string categoryId, int levelIndex)
        {
            ActiveCategory = categoryId;
            ActiveLevelIndex = levelIndex;
            IsDailyPuzzleActive = false;
        }

        public void StartDailyPuzzle()
        {
            IsDailyPuzzleActive = true;
            NextDailyPuzzleAt = DateTime.Today.AddDays(1);
        }

        /// <summary>Stand-in call: the board reports the active level solved.</summary>
        public void CompleteActiveLevel() { if (!IsDailyPuzzleActive) completed.Add(ActiveCategory + "/" + ActiveLevelIndex); }

        /// <summary>The complete screen was shown and closed: play on with the next level.</summary>
        public void OnCompleteScreenShown() => StartLevel(ActiveCategory, ActiveLevelIndex + 1);
    }

    public class UIScreenController : SingletonComponent<UIScreenController>
    {
        public List<UIScreen> uiScreens = new List<UIScreen>();
        public string CurrentScreenId { get; private set; }

        /// <summary>Each screen is initialized once, as the controller starts.</summary>
        void Start() { foreach (UIScreen screen in uiScreens) screen.Initialize(); }

        public void Show(string id) => Show(id, false, false, false, Tween.TweenStyle.EaseIn, null, null);
        public void ShowDefault(string id) => Show(id);

        public void Show(string id, bool back, bool immediate, bool overlay, Tween.TweenStyle style, Action onTweenFinished, object data)
        {
            foreach (UIScreen screen in uiScreens) screen.gameObject.SetActive(screen.id == id);
            CurrentScreenId = id;
            uiScreens.FirstOrDefault(s => s.id == id)?.OnShowing(data);
            onTweenFinished?.Invoke();
        }
    }

    /// <summary>The game screen: the letter board sits left or right of the word grid.</summary>
    public class UIScreenGame : UIScreen
    {
        public bool BoardOnLeft { get; private set; } = true;
        public void SwitchLetterboardAndWordGridPositions(bool boardOnLeft) { BoardOnLeft = boardOnLeft; PlayerPrefs.SetInt("WordGameGridPositionKey", boardOnLeft ? 1 : 0); }
    }

    public class LetterBoard : MonoBehaviour
    {
        public bool GridLineShown { get; private set; } = true;
        public void ToggleGridLine(bool show) { GridLineShown = show; PlayerPrefs.SetInt("WordGameLineToggledKey", show ? 1 : 0); }
    }
}
