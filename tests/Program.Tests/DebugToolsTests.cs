/*
 * Tests the debug tools. A trigger shows the debug canvas on key chords or on repeated four-finger
 * touches. A time panel overrides the date model and jumps to scenes or videos. The Return key
 * switches time travel on and off. Debug and TimeTools build fresh objects through Engine.Build,
 * and each test runs a frame before using them. TimeTools fills the panel's private fields by name
 * with Set, and the tests read them back with Get.
 */
using System.Collections.Generic;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class DebugToolsTests : AppTest
    {
        public DebugToolsTests() => Hooks();

        /// <summary>
        /// Builds a trigger for a debug screen with three empty tabs; the caller sets
        /// ShowInRelease.
        /// </summary>
        static (DebugCanvasTrigger trigger, DebugScreen screen) Debug(bool showInRelease) => Engine.Build(() =>
        {
            var t = Make<DebugCanvasTrigger>("Debug Trigger");
            t.ShowInRelease = showInRelease;
            var s = Make<DebugScreen>("Debug Canvas");
            (s.sceneNavigatorTab, s.datePickerTab, s.otherTab) = (new GameObject("Scenes"), new GameObject("Date"), new GameObject("Other"));
            t.DebugCanvas = s.gameObject;
            return (t, s);
        });

        /// <summary>
        /// Presses every key and runs one frame, so the chord is seen with all keys down, then
        /// releases them without running another frame.
        /// </summary>
        static void Keys(params KeyCode[] keys)
        {
            foreach (var k in keys) Input.Press(k);
            Engine.Frame();
            foreach (var k in keys) Input.Release(k);
        }

        [Fact]
        public void CtrlShiftDOpensTheDebugCanvasAndCtrlShiftGClosesItWhereReleaseAllowsIt()
        {
            var (_, screen) = Debug(showInRelease: true);
            Engine.RunFrames(1);
            Assert.False(screen.gameObject.activeSelf);
            // Control and D alone do not open the canvas; Shift must be held as well.
            Keys(KeyCode.LeftControl, KeyCode.D);
            Assert.False(screen.gameObject.activeSelf);
            Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.D);
            // An extra frame runs after the chord before the canvas is checked, and the canvas
            // opens on the scene navigator tab.
            Engine.Frame();
            Assert.True(screen.gameObject.activeSelf && screen.sceneNavigatorTab.activeSelf);
            screen.OpenDatePickerTab();
            Assert.False(screen.sceneNavigatorTab.activeSelf || screen.otherTab.activeSelf);
            Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.G);
            Assert.False(screen.gameObject.activeSelf);

            (_, screen) = Debug(showInRelease: false);
            // A second trigger built with ShowInRelease false ignores the same chord.
            Engine.RunFrames(1);
            Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.D);
            Assert.False(screen.gameObject.activeSelf);
        }

        [Fact]
        public void SevenFourFingerTouchesToggleTheDebugCanvasOnATablet()
        {
            SystemInfo.deviceType = DeviceType.Handheld;
            var (_, screen) = Debug(showInRelease: true);
            Engine.RunFrames(1);
            // Each round puts four touches down for a frame and then two; the canvas stays hidden
            // for the first six rounds and appears on the seventh (i == 6).
            for (int i = 0; i < 7; i++)
            {
                Input.touches = new Touch[4];
                Engine.Frame();
                Input.touches = new Touch[2];
                Engine.Frame();
                Assert.Equal(i == 6, screen.gameObject.activeSelf);
            }
        }

        static TimeDebug TimeTools()
        {
            var t = Engine.Build(() =>
            {
                var d = Make<TimeDebug>("Time Debug");
                foreach (var f in new[] { "status", "dayStatus", "consecutiveVisits", "dayNightStatus" }) Set(d, f, Make<TextMeshProUGUI>(f, d));
                foreach (var f in new[] { "overrideDay", "overrideHours", "overrideMinutes" }) Set(d, f, Make<TMP_InputField>(f, d));
                foreach (var f in new[] { "overrideMonth", "sceneDropdown", "videoDayDropdown" }) Set(d, f, Make<TMP_Dropdown>(f, d));
                // Month option 1 is November and option 2 is December; the date picker test
                // selects by these indexes.
                Get<TMP_Dropdown>(d, "overrideMonth").options = new List<TMP_Dropdown.OptionData> { new("-"), new("November"), new("December") };
                var videos = ScriptableObject.CreateInstance<VideoSceneData>();
                // Entries with an empty link are left out of the video list, so only days 1 and 3
                // are offered.
                videos.MP4Links = new List<string> { "", "https://videos.example/1.mp4", "", "https://videos.example/3.mp4" };
                Set(d, "videoSceneData", videos);
                return d;
            });
            // One frame runs before the panel is returned, and the tests expect its dropdowns and
            // status texts to be filled by then.
            Engine.RunFrames(1);
            return t;
        }

        static string Status(TimeDebug t, string field) => Get<TextMeshProUGUI>(t, field).text;

        [Fact]
        public void TheDatePickerOverridesTheDateAndTimeAdvancesTheDayAndResets()
        {
            var tools = TimeTools();
            // Option 2 with day 7 and 20:30 gives calendar day 7 at night.
            Get<TMP_Dropdown>(tools, "overrideMonth").value = 2;
            Get<TMP_InputField>(tools, "overrideDay").text = "7";
            Get<TMP_InputField>(tools, "overrideHours").text = "20";
            Get<TMP_InputField>(tools, "overrideMinutes").text = "30";
            tools.OverrideDate();
            Assert.Equal((7, 20), (DateModel.instance.CurrentCalendarDay, DateModel.instance.getCurrentTime().Hour));
            Assert.Equal("Todays calendar day is: 7", Status(tools, "dayStatus"));
            Assert.Equal("It is currently Night time", Status(tools, "dayNightStatus"));

            tools.OverrideToDay();
            Assert.Equal("It is currently Day time", Status(tools, "dayNightStatus"));
            tools.AdvanceDay();
            Assert.Equal("Todays calendar day is: 8", Status(tools, "dayStatus"));

            // Option 1 puts the date before the calendar starts, so the day reads 0; jumping to
            // the calendar end gives 25.
            Get<TMP_Dropdown>(tools, "overrideMonth").value = 1;
            tools.OverrideDate();
            Assert.Equal(0, DateModel.instance.CurrentCalendarDay);
            tools.OverrideToCalendarEnd();
            Assert.Equal(25, DateModel.instance.CurrentCalendarDay);

            tools.ResetOverride();
            Assert.Equal(System.DateTime.Now.Date, DateModel.instance.getCurrentTime().Date);
            PlayerPrefs.SetInt("GENERAL_ONBOARDING", 1);
            tools.ResetPlayerPrefs();
            Assert.False(PlayerPrefs.HasKey("GENERAL_ONBOARDING"));
        }

        [Fact]
        public void TheSceneListJumpsToTheChosenSceneAndTheVideoListToAReadyDaysVideo()
        {
            Open(SceneNavigator.mainScene.sceneName);
            var tools = TimeTools();
            var scenes = Get<TMP_Dropdown>(tools, "sceneDropdown");
            var videos = Get<TMP_Dropdown>(tools, "videoDayDropdown");
            // The video options skip the empty links at list positions 0 and 2.
            Assert.Equal(new[] { "Day 1", "Day 3" }, videos.options.ConvertAll(o => o.text));
            scenes.value = scenes.options.FindIndex(o => o.text == SceneNavigator.homebaseScene.sceneName);
            tools.GoToScene();
            Assert.True(ArriveAt(SceneNavigator.homebaseScene.sceneName));

            tools = TimeTools();
            // Option 1 is Day 3, so the video index stored for the video scene is 3.
            Get<TMP_Dropdown>(tools, "videoDayDropdown").value = 1;
            tools.GoToVideo();
            Assert.True(ArriveAt(SceneNavigator.genericVideoScene.sceneName));
            Assert.Equal(3, PlayerPrefs.GetInt(SceneNavigator.CURRENT_VIDEO_INDEX_KEY));
        }

        [Fact]
        public void ReturnTurnsTimeTravelOnAndOffAcrossScenes()
        {
            var travel = Make<TimeTravel>("Time Travel");
            Engine.RunFrames(1);
            Input.Press(KeyCode.Return);
            Input.Release(KeyCode.Return);
            Engine.Frame();
            Assert.Equal(100f, Time.timeScale);
            Open(SceneNavigator.homebaseScene.sceneName);
            // Unity's overloaded null check is still false after the scene change, so the object
            // was not destroyed with the old scene.
            Assert.True(travel != null);
            Input.Press(KeyCode.Return);
            Input.Release(KeyCode.Return);
            Engine.Frame();
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
