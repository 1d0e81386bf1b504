/*
 * Tests for the advent calendar on the main scene. Each test pins the date model's clock and
 * builds a calendar canvas from two generated layout prefabs, one desktop and one mobile, with the
 * day buttons wired to their items. Clicking the open button shows a layout, and Shown turns each
 * day item into a short state word so one assertion can check all days at once. The tests then
 * choose days and check the scene that loads and what the date model records as visited.
 */
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class CalendarTests : AppTest
    {
        /// <summary>
        /// Each day shows one of three ornament sprites. The sprites are named so that Shown can
        /// report a day's state by sprite name.
        /// </summary>
        static readonly Sprite Locked = new Sprite { name = "locked" }, Unlocked = new Sprite { name = "unlocked" }, Today = new Sprite { name = "current" };

        /// <summary>
        /// xUnit builds a new instance for every test, so Hooks runs before each test.
        /// </summary>
        public CalendarTests() => Hooks();

        /// <summary>A calendar layout prefab: day items 1..days, day 3 opening the video room, the others homebase.</summary>
        static GameObject Layout(string name, int days) => Engine.MakePrefab(name, go =>
        {
            // The layout's fields are filled while the prefab is made, so the calendar finds them
            // when it is instantiated.
            var calendar = go.AddComponent<ActivityCalendar>();
            calendar.exitButton = Make<Button>("Exit", calendar);
            var items = Make<RectTransform>("Items", calendar);
            // Fields that are not public are reached by name through Set and Get, here and below.
            Set(calendar, "activityCalendarItemsGameObject", items.gameObject);
            for (int d = 1; d <= days; d++)
            {
                // Items are created in day order under Items. Days and DayButton index them as day
                // minus one.
                var item = Make<ActivityCalendarItem>("Day " + d, items);
                item.day = d;
                // Day 3 opens the video room and every other day opens Homebase. The second test
                // relies on this split.
                item.gameObject.AddComponent<SceneNavigationComponent>().sceneToNavigateTo = d == 3 ? "VideoScene" : "Homebase";
                Set(item, "button", item.gameObject.AddComponent<Button>());
                var ornament = Make<Image>("Ornament", item);
                Set(item, "ornamentGameObject", ornament.gameObject);
                Set(item, "ornamentRenderer", ornament);
                Set(item, "ornamentDateTMP", Make<TextMeshProUGUI>("Date", ornament));
                Set(item, "dayDateTMP", Make<TextMeshProUGUI>("Day", item));
                // dayGameObject is the object of the day-number text. Shown checks whether it is
                // active to detect a visited day.
                Set(item, "dayGameObject", Get<TextMeshProUGUI>(item, "dayDateTMP").gameObject);
                Set(item, "glow", new GameObject("Glow"));
                // A new GameObject starts at the scene root, so the glow is parented under the
                // item to travel with the prefab.
                Get<GameObject>(item, "glow").transform.SetParent(item.transform, false);
                Set(item, "lockedOrnament", Locked);
                Set(item, "unlockedOrnament", Unlocked);
                Set(item, "currentDayOrnament", Today);
            }
        });

        /// <summary>The main scene's calendar canvas and the button that toggles it; each day's button chooses its day, as the prefab wires it.</summary>
        static (ActivityCalendarCanvas canvas, Button open) Canvas(int days)
        {
            // The canvas keeps both layouts. The second test shows that the device decides which
            // one ends up under the canvas.
            var canvas = Engine.Build(() =>
            {
                var c = Make<ActivityCalendarCanvas>("Calendar Canvas");
                c.desktopCalendar = Layout("Desktop Calendar", days);
                c.mobileCalendar = Layout("Mobile Calendar", days);
                Set(c, "overlay", new GameObject("Overlay"));
                return c;
            });
            var open = Make<Button>("Calendar Button");
            open.onClick.AddListener(canvas.onActivityCalendarButtonClick);
            // One frame runs before the loop, so the items it finds are the ones present after the
            // canvas has started.
            Engine.RunFrames(1);
            foreach (var item in canvas.GetComponentsInChildren<ActivityCalendarItem>(true))
                Get<Button>(item, "button").onClick.AddListener(item.NavigateToDay);
            return (canvas, open);
        }

        /// <summary>
        /// Passing true includes inactive items. This lets the first test inspect days while the
        /// calendar is still closed.
        /// </summary>
        static ActivityCalendarItem[] Days(ActivityCalendarCanvas canvas) => canvas.GetComponentsInChildren<ActivityCalendarItem>(true);
        /// <summary>
        /// For example, day 3 maps to index 2 and returns that item's private button.
        /// </summary>
        static Button DayButton(ActivityCalendarCanvas canvas, int day) => Get<Button>(Days(canvas)[day - 1], "button");

        /// <summary>What a day shows: the day number with its glow once visited, else its ornament (and whether it can be chosen).</summary>
        static string Shown(ActivityCalendarItem item)
            => Get<GameObject>(item, "glow").activeSelf && Get<GameObject>(item, "dayGameObject").activeSelf && !Get<GameObject>(item, "ornamentGameObject").activeSelf
                ? "visited" : Get<Image>(item, "ornamentRenderer").sprite.name + (Get<Button>(item, "button").interactable ? "" : " off");

        /// <summary>
        /// Clicks a day and asserts that the expected scene is reached. A failed navigation fails
        /// the test here.
        /// </summary>
        void Choose(ActivityCalendarCanvas canvas, int day, string scene)
        {
            Click(DayButton(canvas, day));
            Assert.True(ArriveAt(scene));
        }

        [Fact]
        public void CalendarShowsEachDaysStateAndAChosenDayOpensItsSceneMarkedVisited()
        {
            // Fixes the model's clock so that day 4 counts as today.
            DateModel.instance.setOverrides(2026, 12, 4, 12, 0, 0);
            // Day 2 is visited before the canvas is built, so it should show as visited.
            DateModel.instance.visitedActivity(2);
            Open(SceneNavigator.mainScene.sceneName);
            var (canvas, open) = Canvas(6);
            // The calendar starts hidden until the open button is pressed.
            Assert.False(Days(canvas)[0].gameObject.activeInHierarchy);

            Click(open);
            Engine.RunFrames(1);
            // Traced for day 4: days 1 and 3 are past but unvisited, so "unlocked"; day 2 is
            // "visited"; day 4 is "current"; days 5 and 6 are "locked" with buttons that can't be
            // pressed.
            Assert.Equal(new[] { "unlocked", "visited", "unlocked", "current", "locked off", "locked off" }, Days(canvas).Select(Shown));
            // The ornament's date text shows the item's own day number.
            Assert.Equal("3", Get<TextMeshProUGUI>(Days(canvas)[2], "ornamentDateTMP").text);

            Choose(canvas, 3, "VideoScene");
            // Each of the 25 characters stands for a day. Indices 1 and 2 are set because day 2
            // was already visited and day 3 was just chosen.
            Assert.Equal("0110000000000000000000000", PlayerPrefs.GetString("visited_activities"));
        }

        [Fact]
        public void OnSmallHandheldsTheMobileLayoutShowsAndOnlyFreeScenesAreMarkedVisited()
        {
            // A handheld at 400 dpi is what makes the mobile layout show, as the next assertion
            // checks.
            SystemInfo.deviceType = DeviceType.Handheld;
            Screen.dpi = 400;
            DateModel.instance.setOverrides(2026, 12, 4, 12, 0, 0);
            Open(SceneNavigator.mainScene.sceneName);
            var (canvas, open) = Canvas(6);
            Assert.StartsWith("Mobile Calendar", canvas.GetComponentInChildren<ActivityCalendar>(true).name);
            Click(open);
            Engine.RunFrames(1);

            // Day 5 is locked. Day 3 opens the video room, but it only brings up an Upsell clone
            // and the main scene stays loaded.
            Click(DayButton(canvas, 5));
            Click(DayButton(canvas, 3));
            Engine.RunFrames(2);
            Assert.NotNull(GameObject.Find("Upsell(Clone)"));
            Assert.Equal(SceneNavigator.mainScene.sceneName, ActiveScene);
            // Neither attempt marks a day. Indices 2 and 4 are days 3 and 5.
            Assert.False(DateModel.instance.VisitedActivities[2] || DateModel.instance.VisitedActivities[4]);

            // Day 1 leads to Homebase, so the choice goes through and the day is recorded as
            // visited.
            Choose(canvas, 1, "Homebase");
            Assert.True(DateModel.instance.VisitedActivities[0]);
        }

        [Fact]
        public void TheButtonTogglesTheCalendarExitHidesItAndAfterTheEndNoDayIsCurrent()
        {
            // The clock is set after the last of the 25 days, so every day is past.
            DateModel.instance.setOverrides(2026, 12, 27, 12, 0, 0);
            Open(SceneNavigator.mainScene.sceneName);
            var (canvas, open) = Canvas(25);
            var calendar = canvas.GetComponentInChildren<ActivityCalendar>(true);
            var overlay = Get<GameObject>(canvas, "overlay");

            Click(open);
            Assert.True(calendar.gameObject.activeSelf && overlay.activeSelf);
            // With the clock past the end, no day is current and all 25 show "unlocked".
            Assert.Equal(Enumerable.Repeat("unlocked", 25), Days(canvas).Select(Shown));
            Click(calendar.exitButton);
            Assert.False(calendar.gameObject.activeSelf || overlay.activeSelf);
            // Two presses show the calendar and then hide it again. The open button toggles rather
            // than only opening.
            Click(open);
            Click(open);
            Assert.False(calendar.gameObject.activeSelf || overlay.activeSelf);
        }
    }
}
