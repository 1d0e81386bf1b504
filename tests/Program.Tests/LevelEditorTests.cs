/*
 * Drives the helicopter level editor through its UI on a scene built in code: a data manager
 * pointed at a temporary levels folder that already holds Old.txt with one TREE in set Old Set, a
 * modal for names and file picks, set controls, two probability windows, an object pool with ROCK
 * and TREE templates, and a ROCK palette tile. Menu actions run by setting the menu dropdown's
 * value, and each modal step ends with a Confirm click. The tests cover creating, saving and
 * reloading a file, copying a dragged object with Space, a rename onto a taken name, and saving
 * under a comma-decimal culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class LevelEditorTests : AppTest
    {
        HelicopterEditorUIManager ui;
        HelicopterEditorDataManager data;
        HelicopterEditorModal modal;
        LevelSetControls controls;
        HelicopterEditorObjectPanel rockTile;
        readonly string folder;

        public LevelEditorTests()
        {
            folder = Path.Combine(Application.temporaryCachePath, "SkiGameLevels");
            Directory.CreateDirectory(folder);
            // The level text format: a Set header line, an -LONs: line, then object entries such
            // as [TREE|10,5].
            File.WriteAllText(Path.Combine(folder, "Old.txt"), "Set: Old Set\n-LONs:\n[TREE|10,5]\n\n");
            Engine.Build(() =>
            {
                MainCamera();
                Make<EventSystem>("EventSystem");
                data = Make<HelicopterEditorDataManager>("Data");
                data.pathToLevels = folder;
                data.levelFileNames = new List<string>();
                modal = Make<HelicopterEditorModal>("Modal");
                modal.overlay = Make<Image>("Overlay", modal).gameObject;
                modal.modal = Make<Image>("Window", modal).gameObject;
                modal.titleField = Make<TextMeshProUGUI>("Title", modal);
                modal.subtitleField = Make<TextMeshProUGUI>("Subtitle", modal);
                modal.inputField = Make<TMP_InputField>("Input", modal);
                modal.inputField.placeholder = Make<TextMeshProUGUI>("Placeholder", modal.inputField);
                modal.dropDownField = Make<TMP_Dropdown>("Files", modal);
                modal.confirmButton = Make<Button>("Confirm", modal);
                modal.confirmButtonText = Make<TextMeshProUGUI>("Text", modal.confirmButton);
                modal.declineButton = Make<Button>("Decline", modal);
                modal.declineButtonText = Make<TextMeshProUGUI>("Text", modal.declineButton);
                controls = Make<LevelSetControls>("Set Controls");
                foreach (string box in new[] { "TitleBox", "LevelSetGroupUpperBox", "SetIndexBox", "LevelSetGroupLowerBox", "PlaceableObjectSection" }) Set(controls, box, Make<RectTransform>(box, controls).gameObject);
                foreach (string text in new[] { "TitleText", "SetIndexText", "stageOnlyButtonText", "probabilityButtonText", "levelObjectCountText" }) Set(controls, text, Make<TextMeshProUGUI>(text, controls));
                foreach (string button in new[] { "createSetButton", "saveSetButton", "clearSetButton", "deleteSetButton", "stageOnlyButton", "prevButton", "nextButton", "probabilityButton" }) Set(controls, button, Make<Button>(button, controls));
                controls.dirtyIndicator = Make<Image>("Dirty", controls);
                controls.LevelSetName = Make<TMP_InputField>("Set Name", controls);
                ui = Make<HelicopterEditorUIManager>("UI");
                ui.dataManager = data;
                ui.modal = modal;
                ui.levelSetControls = controls;
                ui.menuDropdown = Make<TMP_Dropdown>("Menu", ui);
                ui.setProbabilityWindow = Window("Set Probability");
                ui.objectProbabilityWindow = Window("Object Probability");

                var objects = Make<LevelObjectManager>("Level Objects");
                objects.levelEditorMode = true;
                objects.storageTransform = Make<Transform>("Storage");
                objects.poolSubstitutions = new LevelObjectManager.PoolSubstitution[0];
                // Each pool template carries a BoxCollider2D and an Obstacle, one for each key
                // placed in these tests: ROCK from the tile, TREE from Old.txt.
                objects.poolEntries = new[] { "ROCK", "TREE" }.Select(key => new LevelObjectManager.PoolEntry { name = key, pool = new LevelObjectPool { template = Engine.MakePrefab(key, go => { go.AddComponent<BoxCollider2D>(); go.AddComponent<Obstacle>(); }) } }).ToArray();
                var interaction = Make<HelicopterEditorInteractionManager>("Interaction");
                interaction.dataManager = data;
                interaction.uiManager = ui;
                interaction.levelObjectManager = objects;
                interaction.levelPlaneTransform = Make<Transform>("Level Plane");
                interaction.clickDistanceThreshold = 5f;
                // The tile sits under a Canvas; the tests make a press land on it by adding it to
                // the event system's pointer-over list.
                rockTile = Make<HelicopterEditorObjectPanel>("ROCK tile", Make<Canvas>("Panel"));
                rockTile.objectKey = "ROCK";
            });
            // Two frames let the built components run their start-up code before any test touches
            // the UI.
            Engine.RunFrames(2);
        }

        static ProbabilityWindow Window(string name)
        {
            var window = Make<ProbabilityWindow>(name);
            window.window = Make<RectTransform>("Window", window);
            // Windows start hidden; the first test expects the probability button to show the set
            // window.
            window.window.gameObject.SetActive(false);
            foreach (string slider in new[] { "easySlider", "medSlider", "hardSlider" }) Set(window, slider, Make<Slider>(slider, window));
            foreach (string text in new[] { "easyText", "medText", "hardText" }) Set(window, text, Make<TextMeshProUGUI>(text, window));
            return window;
        }

        void Confirm() => Click(modal.confirmButton);

        [Fact]
        public void ANewLevelFileGetsASetWithAPlacedObjectAndProbabilitiesSavedInTheLevelTextFormatAndLoadsBack()
        {
            Assert.Equal("Please create or load a file...", controls.TitleText.text);
            // Setting the dropdown value runs the action at once; the dropdown then returns to 0,
            // so the same action can be chosen again later.
            ui.menuDropdown.value = (int)HelicopterEditorUIManager.MenuActions.NewFile;
            Assert.True(modal.modal.activeSelf);
            Assert.Equal(0, ui.menuDropdown.value);
            modal.inputField.text = "Icy Run";
            Confirm();
            Assert.False(modal.modal.activeSelf);
            Assert.True(File.Exists(Path.Combine(folder, "Icy Run.txt")));
            Assert.Equal("Icy Run", data.currentFileName);

            Click(controls.createSetButton);
            controls.LevelSetName.text = "Frozen Pond";
            Click(controls.probabilityButton);
            Assert.True(ui.setProbabilityWindow.window.gameObject.activeSelf);
            // 0.5 shows as 50% and is saved as 50, beside 100 for the untouched medium and hard
            // sliders.
            ui.setProbabilityWindow.easySlider.value = 0.5f;
            Assert.Equal("50%", ui.setProbabilityWindow.easyText.text);
            Click(controls.stageOnlyButton);

            // The press happens with the pointer over the ROCK tile; the list is cleared before
            // the release so it lands in the level rather than on the UI, placing one rock.
            EventSystem.current.PointerOver.Add(rockTile.gameObject);
            Input.mousePosition = new Vector3(600, 400, 0);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            EventSystem.current.PointerOver.Clear();
            Input.mousePosition = new Vector3(640, 360, 0);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
            Assert.Equal("Object Count: 1", controls.levelObjectCountText.text);
            Assert.True(data.IsDirty);

            // Saving clears the dirty flag the placement set.
            ui.menuDropdown.value = (int)HelicopterEditorUIManager.MenuActions.SaveFile;
            Assert.False(data.IsDirty);
            string saved = File.ReadAllText(Path.Combine(folder, "Icy Run.txt"));
            Assert.Contains("Set: Frozen Pond", saved);
            Assert.Contains("[ROCK|", saved);
            Assert.Contains("-Freq: 50, 100, 100", saved);
            Assert.Contains("-StageOnly", saved);

            // Loading Old in between replaces the current data; loading Icy Run back then restores
            // the set name, easy frequency 0.5 from the saved 50, the stage-only flag and the one
            // ROCK.
            ui.menuDropdown.value = (int)HelicopterEditorUIManager.MenuActions.LoadFile;
            modal.dropDownField.value = modal.dropDownField.options.FindIndex(o => o.text == "Old");
            Confirm();
            Assert.Equal("Old Set", data.GetCurrentLevelSet().name);
            Assert.Equal("TREE", data.GetCurrentLevelSet().levelObjectNotations.Single().objectKey);
            ui.menuDropdown.value = (int)HelicopterEditorUIManager.MenuActions.LoadFile;
            modal.dropDownField.value = modal.dropDownField.options.FindIndex(o => o.text == "Icy Run");
            Confirm();
            LevelDataManager.LevelSet set = data.GetCurrentLevelSet();
            Assert.Equal("Frozen Pond", set.name);
            Assert.Equal(0.5f, set.frequencyEasy);
            Assert.True(set.stageOnly);
            Assert.Equal("ROCK", set.levelObjectNotations.Single().objectKey);
        }

        [Fact]
        public void SpaceWhileDraggingAPlacedObjectAddsOneCopy()
        {
            ui.menuDropdown.value = (int)HelicopterEditorUIManager.MenuActions.LoadFile;
            modal.dropDownField.value = modal.dropDownField.options.FindIndex(o => o.text == "Old");
            Confirm();
            // Each Frame call moves the pointer along y 360 to the given x before running a frame.
            void Frame(int x) { Input.mousePosition = new Vector3(x, 360, 0); Engine.Frame(); }
            // The same tile drag as in the first test adds a rock beside the TREE from Old.txt,
            // for a count of 2.
            EventSystem.current.PointerOver.Add(rockTile.gameObject);
            Input.Press(KeyCode.Mouse0);
            Frame(600);
            EventSystem.current.PointerOver.Clear();
            Frame(640);
            Input.Release(KeyCode.Mouse0);
            Frame(640);
            Assert.Equal("Object Count: 2", controls.levelObjectCountText.text);
            // Pressing again at 640 grabs the rock just placed; Space is held only for the frame
            // at 720 during the drag, and the count rises by exactly one.
            Input.Press(KeyCode.Mouse0);
            Frame(640);
            Frame(700);
            Input.Press(KeyCode.Space);
            Frame(720);
            Input.Release(KeyCode.Space);
            Frame(740);
            Input.Release(KeyCode.Mouse0);
            Frame(740);
            Assert.Equal("Object Count: 3", controls.levelObjectCountText.text);
        }

        [Fact]
        public void RenamingAFileToATakenNameKeepsBothFiles()
        {
            // Icy Run.txt exists and is empty, so any overwrite by the rename would show in its
            // contents.
            File.WriteAllText(Path.Combine(folder, "Icy Run.txt"), "");
            ui.menuDropdown.value = (int)HelicopterEditorUIManager.MenuActions.RenameFile;
            modal.dropDownField.value = modal.dropDownField.options.FindIndex(o => o.text == "Old");
            Confirm();
            // The first Confirm accepts the picked file; after two frames the name prompt is
            // filled and confirmed.
            Engine.RunFrames(2);
            modal.inputField.text = "Icy Run";
            Confirm();
            // Both files keep their contents: Old still lists TREE and Icy Run stays empty.
            Assert.Contains("TREE", File.ReadAllText(Path.Combine(folder, "Old.txt")));
            Assert.Equal("", File.ReadAllText(Path.Combine(folder, "Icy Run.txt")));
        }

        [Fact]
        public void PositionsSavedUnderACommaDecimalLocaleLoadBack()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, the same character the format uses between x and
            // y, so 10.5 and 5.25 check that positions round-trip whatever the culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The culture is restored in finally so a failed assertion does not leave later tests
            // running under de-DE.
            try
            {
                Assert.True(data.LoadFile("Old"));
                data.GetCurrentLevelSet().levelObjectNotations[0].position = new Vector2(10.5f, 5.25f);
                Assert.True(data.SaveCurrentFile());
                Assert.True(data.LoadFile("Old"));
                Assert.Equal(new Vector2(10.5f, 5.25f), data.GetCurrentLevelSet().levelObjectNotations.Single().position);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }
    }
}
