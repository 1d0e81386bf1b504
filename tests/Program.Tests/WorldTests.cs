/*
 * Exercises the scrolling world camera and clicks on world objects. A shared builder makes an
 * event system and a main camera carrying ScrollingSceneCamera, set to a 100 x 40 world inside a
 * 104 x 44 outer bound, with two reset buttons. Drag, arrow keys, the scroll wheel and timed ticks
 * then move it while the tests check position, zoom and start position. The room builder adds a
 * data manager saving to Homebase.json, one cycling decor and an interaction manager. ClickAt
 * presses and releases over an object, so tests can check which object takes a click and what is
 * saved and restored.
 */
using System.Collections.Generic;
using System.IO;
using Advent.Core;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Program.Tests
{
    public class WorldTests : AppTest
    {
        /// <summary>
        /// A minimal clickable: each Interact call counts one opening, used to see whether a click
        /// reaches it ahead of a decor.
        /// </summary>
        class Door : MonoBehaviour, IAdventClickable
        {
            public int opened;
            public void Interact() => opened++;
        }

        // ---------- scrolling camera ----------
        // A 17.78 x 10 view (orthographic size 5 at 1280x720) over a 100 x 40 world with a 2-unit bleed.
        static ScrollingSceneCamera Cam(CameraPositionsConfig config = null) => Engine.Build(() =>
        {
            Make<EventSystem>("EventSystem");
            var cam = Make<Camera>("Main Camera");
            cam.tag = "MainCamera";
            var s = cam.gameObject.AddComponent<ScrollingSceneCamera>();
            (s.worldBoundsX, s.worldBoundsY) = (new Vector2(-50, 50), new Vector2(20, -20));
            (s.worldMaximumBoundsX, s.worldMaximumBoundsY) = (new Vector2(-52, 52), new Vector2(22, -22));
            s.enableZooming = s.MovePosImmediately = true;
            s.ReturnCameraPositionConfig = config;
            // Presses that land on objects tagged Interactive must not start a drag.
            s.ignoredTags = new List<string> { "Interactive" };
            (s.DesktopResetCameraButton, s.MobileResetCameraButton) = (new GameObject("Reset"), new GameObject("Reset Mobile"));
            return s;
        });

        /// <summary>Presses at the middle, drags 128 pixels (a tenth of the view) to the left, lets go.</summary>
        static float Drag(ScrollingSceneCamera s)
        {
            Engine.Frame();
            float start = s.transform.position.x;
            Input.mousePosition = new Vector3(640, 360);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.mousePosition = new Vector3(512, 360);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            // Read right after release, before any further frame, so the result is the drag alone.
            // 128 of 1280 pixels over a 17.78-unit view gives 1.778 units.
            return s.transform.position.x - start;
        }

        [Fact]
        public void DraggingScrollsTheCameraAndInertiaCarriesItOn()
        {
            var s = Cam();
            // Dragging left moves the camera right by 1.778. Inertia then carries it to somewhere
            // between 15 and 25, and it has stopped within 150 frames, since five more frames
            // leave it unchanged with y still 0.
            Assert.Equal(1.778f, Drag(s), 2);
            Engine.RunFrames(150);
            float rest = s.transform.position.x;
            Assert.InRange(rest, 15f, 25f);
            Engine.RunFrames(5);
            Assert.Equal((rest, 0f), (s.transform.position.x, s.transform.position.y));
        }

        [Fact]
        public void ArrowKeysPanAndTheWheelZoomsWithinItsLimitsUnlessOverUI()
        {
            var s = Cam();
            var cam = s.GetComponent<Camera>();
            Engine.RunFrames(1);
            Input.Press(KeyCode.RightArrow);
            Input.Press(KeyCode.UpArrow);
            // One second with both arrows held moves the camera to (10, 10), which is 10 units per
            // second on each axis.
            Engine.Tick(1f);
            Input.Release(KeyCode.RightArrow);
            Input.Release(KeyCode.UpArrow);
            Assert.Equal(10f, s.transform.position.x, 3);
            Assert.Equal(10f, s.transform.position.y, 3);

            float Wheel(float v) { Input.SetAxis("Mouse ScrollWheel", v); Engine.Frame(); return cam.orthographicSize; }
            // One wheel unit cuts the orthographic size from 5 to 4 and shows both reset buttons.
            // Large wheel values clamp at 2.6 and 5, and back at 5 the reset buttons hide.
            Assert.Equal(4f, Wheel(1f));
            Assert.True(s.DesktopResetCameraButton.activeSelf && s.MobileResetCameraButton.activeSelf);
            Assert.Equal((2.6f, 5f), (Wheel(10f), Wheel(-10f)));
            Assert.False(s.DesktopResetCameraButton.activeSelf);
            // With the pointer over a UI object the wheel is ignored and the size stays 5.
            EventSystem.current.PointerOver.Add(new GameObject("Panel"));
            Assert.Equal(5f, Wheel(1f));

            EventSystem.current.PointerOver.Clear();
            Wheel(2f);
            // animateReturnCamera brings the zoom from the wheel's smaller size back to 5 within
            // 0.6 seconds.
            s.animateReturnCamera();
            Engine.Tick(0.6f);
            Assert.Equal(5f, cam.orthographicSize, 3);
        }

        [Fact]
        public void PanningStopsAtTheOuterBoundAndSettlesBackOnTheWorldBound()
        {
            var s = Cam();
            Engine.RunFrames(1);
            Input.Press(KeyCode.RightArrow);
            // Held for 8 seconds, the pan stops before the outer bound. The view is 8.889 units
            // half-wide, so x stays at most 52 - 8.889 = 43.111.
            Engine.Tick(8f);
            Assert.InRange(s.transform.position.x, 41.2f, 52f - 8.889f + 0.001f);
            Input.Release(KeyCode.RightArrow);
            // After release the camera settles back until the view edge meets the world bound 50,
            // at x = 41.111.
            Engine.RunFrames(60);
            Assert.Equal(50f - 8.889f, s.transform.position.x, 2);
        }

        [Fact]
        public void PressesOnUIOrOnIgnoredTagsDoNotDrag()
        {
            var s = Cam();
            // While tagged Interactive, the 4 x 4 collider makes Drag's centre press give no
            // movement; untagged, the same press drags.
            var egg = Make<BoxCollider2D>("Egg");
            egg.size = new Vector2(4, 4);
            egg.tag = "Interactive";
            Assert.Equal(0f, Drag(s));
            egg.tag = "Untagged";
            Assert.NotEqual(0f, Drag(s));

            // These frames let the earlier drag's inertia die out before the UI check; a press
            // over UI must not drag either.
            Engine.RunFrames(100);
            EventSystem.current.PointerOver.Add(new GameObject("Button"));
            Assert.Equal(0f, Drag(s));
        }

        [Theory]
        [InlineData("Homebase", 10f, 3f)]
        [InlineData("VideoScene", -10f, -3f)]
        public void TheCameraStartsWherePlayersReturnFromTheSceneTheyLeft(string left, float x, float y)
        {
            var config = ScriptableObject.CreateInstance<CameraPositionsConfig>();
            config.DefaultStartingPosition = new Vector3(-10, -3, -10);
            config.ReturnCameraPositions = new List<ReturnCameraPositionData> { new ReturnCameraPositionData { SceneName = "Homebase", CameraPosition = new Vector3(10, 3, -10) } };
            PlayerPrefs.SetString("LAST_SCENE_VISIT", left);
            var s = Cam(config);
            Engine.RunFrames(2);
            Assert.Equal((x, y), (s.transform.position.x, s.transform.position.y));
            Assert.Equal(SceneNavigator.mainScene.sceneName, PlayerPrefs.GetString("LAST_SCENE_VISIT"));
        }

        // ---------- world-object clicks ----------
        static void Room()
        {
            Make<EventSystem>("EventSystem");
            Make<Camera>("Main Camera").tag = "MainCamera";
            var data = Make<InteractiveObjectDataManager>("Scene Data");
            data.JSONFilename = "Homebase";
            // Cycles lists the decor whose state is saved, and its object name Wreath becomes the
            // key in the saved JSON.
            data.Cycles = new List<GameObject> { Decor("Wreath").gameObject };
            Set(Make<InteractionManager>("Interaction"), "dataManager", data);
        }

        static EasterEggCycle Decor(string name)
        {
            var go = Make<SpriteRenderer>(name).gameObject;
            go.AddComponent<BoxCollider2D>();
            var decor = go.AddComponent<EasterEggCycle>();
            // Three sprites, so the option index runs 0, 1, 2 and then wraps to 0.
            decor.decorOptions = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
            decor.transform.position = new Vector3(2, 1, 0);
            return decor;
        }

        /// <summary>
        /// Presses at the object's screen position and moves by moveBy pixels before releasing,
        /// with a frame after the press and after the release. A non-zero move turns the press into
        /// a drag.
        /// </summary>
        static void ClickAt(Component target, float moveBy = 0)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.mousePosition = screen;
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.mousePosition = screen + new Vector3(moveBy, 0);
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
        }

        /// <summary>
        /// Reads the save file named after JSONFilename in the persistent data path.
        /// </summary>
        static string SavedState => File.ReadAllText(Path.Combine(Application.persistentDataPath, "Homebase.json"));

        [Fact]
        public void ClickingADecorCyclesItAndTheNextVisitRestoresTheSavedState()
        {
            Scene("Homebase", Room);
            Open("Homebase");
            var wreath = Object.FindObjectOfType<EasterEggCycle>();
            ClickAt(wreath);
            ClickAt(wreath);
            // Two clicks give option 2, saved as an items list of key/value pairs.
            Assert.Equal(2, wreath.currentSelectedOption);
            Assert.Equal("{\"items\":[{\"key\":\"Wreath\",\"value\":2}]}", SavedState);

            // Reopening restores option 2 and its sprite, and a third click wraps to 0.
            Open("Homebase");
            wreath = Object.FindObjectOfType<EasterEggCycle>();
            Assert.Equal(2, wreath.currentSelectedOption);
            Assert.Same(wreath.decorOptions[2], wreath.GetComponent<SpriteRenderer>().sprite);
            ClickAt(wreath);
            Assert.Equal(0, wreath.currentSelectedOption);
        }

        [Fact]
        public void AnEmptySaveFileCountsAsNoSavedState()
        {
            // An empty file loads as no saved state, so one click starts from 0 and saves 1.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Homebase.json"), "");
            Engine.Build(Room);
            Engine.RunFrames(1);
            ClickAt(Object.FindObjectOfType<EasterEggCycle>());
            Assert.Equal("{\"items\":[{\"key\":\"Wreath\",\"value\":1}]}", SavedState);
        }

        [Fact]
        public void ADragOrAPressOverUIIsNoClick()
        {
            Engine.Build(Room);
            Engine.RunFrames(1);
            var wreath = Object.FindObjectOfType<EasterEggCycle>();
            // A 10-pixel move between press and release and a press over UI are both ignored, so
            // the option stays 0 and no file is written.
            ClickAt(wreath, moveBy: 10);
            EventSystem.current.PointerOver.Add(new GameObject("Button"));
            ClickAt(wreath);
            Assert.Equal(0, wreath.currentSelectedOption);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Homebase.json")));
        }

        [Fact]
        public void OverlappingObjectsTheClickableOrTheHigherLayerTakesTheClick()
        {
            Engine.Build(Room);
            var wreath = Object.FindObjectOfType<EasterEggCycle>();
            var door = Make<Door>("Door");
            // The door's 3 x 3 collider overlaps the wreath. The clickable door takes the click,
            // and the wreath is not cycled.
            door.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3, 3);
            door.transform.position = wreath.transform.position;
            Engine.RunFrames(1);
            ClickAt(wreath);
            Assert.Equal((1, 0), (door.opened, wreath.currentSelectedOption));

            door.gameObject.SetActive(false);
            var star = Decor("Star");
            Engine.RunFrames(1);
            (wreath.gameObject.layer, star.gameObject.layer) = (2, 5);
            ClickAt(wreath);
            Assert.Equal((0, 1), (wreath.currentSelectedOption, star.currentSelectedOption));

            // A builder piece on top is passed over.
            star.tag = "BuilderPlaceable";
            // The click now reaches the wreath, taking it to 1 while the star stays at 1.
            ClickAt(wreath);
            Assert.Equal((1, 1), (wreath.currentSelectedOption, star.currentSelectedOption));
        }
    }
}
