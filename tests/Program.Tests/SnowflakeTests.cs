/*
 * Builds the snowflake builder scene with two drawing wedges at 0° and 180°, a line drawer and
 * eight weight buttons, then drives it with simulated clicks, drags and pointer moves. The
 * constructor opens this scene, so every test starts inside it. Tests check that each stroke is
 * copied into every wedge, the chosen weight, freehand point sampling, undo and redo, a confirmed
 * clear, and the JSON and PNG files named Snowflake1 in persistentDataPath. The last two tests
 * build a separate "SnowflakeMaker" scene to check how placed pieces keep their order, reload and
 * are shared.
 */
using System.IO;
using System.Linq;
using Advent.Core;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The snowflake maker: mirrored strokes in every wedge, their history, files and displays.</summary>
    public class SnowflakeTests : AppTest
    {
        SnowflakeLineDrawer drawer;
        SnowflakeLineWeightSelectorGroup weights;
        /// <summary>
        /// Gives the path of the Snowflake1 file with the given extension, the same name the drawer
        /// is told to load.
        /// </summary>
        string Saved(string ext) => Path.Combine(Application.persistentDataPath, "Snowflake1." + ext);

        /// <summary>The drawing wedges (6x6 areas) at the given angles.</summary>
        static System.Collections.Generic.List<GameObject> Wedges(params float[] angles) => angles.Select(angle =>
        {
            var wedge = Make<BoxCollider2D>("Wedge");
            // Each wedge is a tagged 6×6 BoxCollider2D turned about z by its angle.
            wedge.tag = "SnowflakeWedge";
            wedge.size = new Vector2(6, 6);
            wedge.transform.localRotation = Quaternion.Euler(0, 0, angle);
            return wedge.gameObject;
        }).ToList();

        public SnowflakeTests()
        {
            Scene("SnowflakeBuilder", () =>
            {
                Make<EventSystem>("EventSystem");
                Make<Camera>("Main Camera").tag = "MainCamera";
                drawer = Make<SnowflakeLineDrawer>("Drawer");
                drawer.snowflakeDataFilenameToLoad = "Snowflake1";
                drawer.canvas = Make<Canvas>("Canvas");
                drawer.snowflakeCanvas = Make<Canvas>("Snowflake Canvas");
                drawer.snowflakeRenderTextureCamera = Make<Camera>("Snowflake Camera");
                // Wedges half a turn apart: a stroke in one appears rotated 180° in the other.
                drawer.wedgeParents = Wedges(0f, 180f);
                // One canvas wedge is made for each drawing wedge, in the same order.
                drawer.canvasWedgeParents = drawer.wedgeParents.Select(w => new GameObject("Canvas Wedge")).ToList();
                drawer.mainMouseProxy = new GameObject("Mouse Proxy");
                drawer.snowflakeLinePrefab = Engine.MakePrefab("SnowflakeLine", go =>
                {
                    var line = go.AddComponent<SnowflakeLine>();
                    line.mouseLocationProxy = new GameObject("Proxy");
                    // Passing false keeps the proxy's local transform when it is parented under
                    // the line.
                    line.mouseLocationProxy.transform.SetParent(go.transform, false);
                });
                drawer.confirmModal = Make<ConfirmModal>("Clear Modal");
                drawer.drawLineSfx = Make<AudioSource>("Draw");
                drawer.resetSfx = Make<AudioSource>("Reset");
                weights = Make<SnowflakeLineWeightSelectorGroup>("Weights");
                weights.lineDrawer = drawer;
                weights.selectSfx = Make<AudioSource>("Select");
                // Each of the eight fields gets a button with a Button frame and a "Selected"
                // image, assigned to the field of the same name.
                foreach (string f in new[] { "thinLine", "mediumLine", "thickLine", "thickerLine", "freehandThinLine", "freehandMediumLine", "freehandThickLine", "freehandThickerLine" })
                {
                    var b = Make<BuilderCategoryButton>(f, weights);
                    b.frame = b.gameObject.AddComponent<Button>();
                    b.selected = Make<Image>("Selected", b);
                    Set(weights, f, b);
                }
            });
            Open("SnowflakeBuilder");
        }

        /// <summary>
        /// Searches the whole hierarchy under the wedge, so lines nested deeper are counted too.
        /// </summary>
        SnowflakeLine[] Lines(int wedge) => drawer.wedgeParents[wedge].GetComponentsInChildren<SnowflakeLine>();

        [Fact]
        public void StrokeIsDrawnInEveryWedgeAtTheChosenWeightAndSavedAsJsonAndPng()
        {
            Click(weights.mediumLine.frame);
            Assert.True(weights.mediumLine.selected.gameObject.activeSelf);
            Assert.False(weights.thinLine.selected.gameObject.activeSelf);
            // Drags from (1, 1) to (2, 0) with the medium weight, which the test expects to give a
            // start width of 9.
            Builders.Drag(new Vector3(1, 1), new Vector3(2, 0));

            var a = Assert.Single(Lines(0)).line;
            var b = Assert.Single(Lines(1)).line;
            Assert.Equal(9f, a.GetWidth(0));
            Assert.Equal(2, a.points3.Count);
            // Both wedges hold the same local points; the difference in world position comes only
            // from the wedges' rotation.
            Assert.True(a.points3.Zip(b.points3).All(p => p.First == p.Second), string.Join(" ", a.points3.Concat(b.points3)));
            var ends = drawer.wedgeParents.Select(w => w.transform.TransformPoint(w.GetComponentInChildren<SnowflakeLine>().line.points3[1])).ToArray();
            // In world space the end (2, 0) in the 0° wedge becomes (-2, 0) in the 180° wedge.
            Assert.True(ends.Any(e => e == new Vector3(2, 0)) && ends.Any(e => e == new Vector3(-2, 0)));
            Assert.True(drawer.drawLineSfx.isPlaying);

            drawer.SaveSnowflake();
            var data = JsonUtility.FromJson<SnowflakeDataObject>(File.ReadAllText(Saved("json")));
            // Saving writes one line entry per wedge, with wedge ids 0 and 1, plus a
            // 512-pixel-wide PNG.
            Assert.Equal(new[] { 0, 1 }, data.lines.Select(l => l.wedgeId));
            Assert.Equal(512, Builders.Png(Saved("png")).width);
        }

        [Fact]
        public void FreehandAddsAPointEachTimeThePointerMovesFarEnough()
        {
            Click(weights.freehandThickLine.frame);
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 0));
            Input.Press(KeyCode.Mouse0);
            // The pointer is moved once per frame to x = 0.5, 1.5 and 3 while the button is held.
            // The extra two frames let the last move register before release.
            foreach (float x in new[] { 0.5f, 1.5f, 3f })
            {
                Engine.RunFrames(1);
                Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, 0));
            }
            Engine.RunFrames(2);
            Input.Release(KeyCode.Mouse0);
            Engine.RunFrames(1);
            // Four points in all from the start and the three moves; the thick freehand weight
            // gives a width of 14.
            Assert.Equal(4, Lines(0)[0].line.points3.Count);
            Assert.Equal(14f, Lines(0)[0].line.GetWidth(0));
        }

        [Fact]
        public void UndoRedoAndConfirmedClearWorkOnWholeStrokes()
        {
            Builders.Drag(new Vector3(1, 1), new Vector3(2, 0));
            Builders.Drag(new Vector3(-1, 1), new Vector3(0, 2));
            drawer.Undo();
            // The frame lets the destroyed line objects go away before counting. Undo removed the
            // second stroke from both wedges.
            Engine.RunFrames(1);
            Assert.Single(Lines(0));
            Assert.Single(Lines(1));
            drawer.Redo();
            Assert.Equal(2, Lines(0).Length);
            // A second Redo with nothing left to redo leaves the count at 2.
            drawer.Redo();
            Assert.Equal(2, Lines(0).Length);

            drawer.confirmModal.showModal();
            drawer.confirmModal.onConfirm();
            Engine.RunFrames(1);
            Assert.Empty(Lines(0));
            Assert.True(drawer.resetSfx.isPlaying);
            // Undo after a confirmed clear does not bring the lines back.
            drawer.Undo();
            Assert.Empty(Lines(1));
        }

        [Fact]
        public void ChosenSnowflakeOpensForEditingAndItsPngShowsOnHomebaseParticlesAndGallery()
        {
            Builders.Drag(new Vector3(1, 1), new Vector3(2, 0));
            drawer.SaveSnowflake();
            // The static texture is cleared so the later Assert.Same compares against a texture
            // set after this point.
            SnowflakeLineDrawer.grabTexture = null;
            // This player prefs key picks which saved snowflake the reopened builder loads; the
            // reloaded line still has its two points.
            PlayerPrefs.SetString("SnowflakeToEdit", "Snowflake1");
            Open("SnowflakeBuilder");
            Assert.Equal(2, Lines(0)[0].line.points3.Count);
            // A second copy of the PNG, named Snowflake.png, is put in the same folder before the
            // displays are built.
            File.Copy(Saved("png"), Path.Combine(Application.persistentDataPath, "Snowflake.png"));

            SnowflakeHomebase home = null;
            SnowflakeMakerParticleSet particles = null;
            GalleryDisplaySnowflake shown = null;
            Engine.Build(() =>
            {
                home = Make<SnowflakeHomebase>("Home Snowflake");
                home.Snowflake = Make<SpriteRenderer>("Flake").gameObject;
                home.SnowflakeFilename = "Snowflake1";
                particles = Make<SnowflakeMakerParticleSet>("Particles");
                particles.myParticles = particles.gameObject.AddComponent<ParticleSystemRenderer>();
                shown = Make<SpriteRenderer>("Gallery Snowflake").gameObject.AddComponent<GalleryDisplaySnowflake>();
                shown.snowflakeFilename = "Snowflake1";
            });
            // One frame lets the home display, the particles and the gallery load the saved image.
            Engine.RunFrames(1);
            Assert.Equal(512, home.Snowflake.GetComponent<SpriteRenderer>().sprite.texture.width);
            Assert.Same(SnowflakeLineDrawer.grabTexture, particles.myParticles.material.GetTexture("_MainTex"));
            Assert.Equal(512, shown.GetComponent<SpriteRenderer>().sprite.texture.width);
        }

        [Fact]
        public void OlderMakerReloadKeepsEachPiecesOrder()
        {
            SnowflakeMakerManager maker = null;
            Scene("SnowflakeMaker", () =>
            {
                maker = Make<SnowflakeMakerManager>("Maker");
                maker.PlaceablesOptions = new System.Collections.Generic.List<GameObject> { Engine.MakePrefab("star", go => go.AddComponent<SpriteRenderer>()) };
                maker.PlaceablesParents = Wedges(0f, 60f);
            });
            Open("SnowflakeMaker");
            maker.AddPlaceable("star", 0, 0, 0);
            maker.AddPlaceable("star", 1, 0, 0);
            // Reads the sorting order of each piece in the first wedge, to compare before saving
            // and after reloading.
            int[] Orders() => maker.PlaceablesParents[0].GetComponentsInChildren<SpriteRenderer>().Select(r => r.sortingOrder).ToArray();
            int[] saved = Orders();
            maker.SaveToFile();
            Open("SnowflakeMaker");
            Assert.Equal(saved, Orders());
        }

        [Fact]
        public void OlderMakerPlacesThePickedPieceInEveryWedgeSavesReloadsAndSharesIt()
        {
            SnowflakeMakerManager maker = null;
            SnowflakeMakerInteractionManager im = null;
            SnowflakeMakerShare share = null;
            var button = Builders.TrayButton();
            Scene("SnowflakeMaker", () =>
            {
                Make<EventSystem>("EventSystem");
                var cam = Make<Camera>("Main Camera");
                cam.tag = "MainCamera";
                var mask = Make<BoxCollider2D>("Mask");
                // This tagged 6×6 collider is the area where taps may place pieces.
                mask.tag = "BuilderInteractableArea";
                mask.size = new Vector2(6, 6);
                maker = Make<SnowflakeMakerManager>("Maker");
                maker.PlaceablesOptions = new System.Collections.Generic.List<GameObject> { Engine.MakePrefab("star", go => go.AddComponent<SpriteRenderer>()) };
                maker.PlaceablesParents = Wedges(0f, 60f);
                im = Make<SnowflakeMakerInteractionManager>("Interaction");
                im.snowflakeMakerManager = maker;
                im.BuilderCam = cam.gameObject.AddComponent<ScrollingSceneCamera>();
                // The scrolling camera is disabled so it does not move the view while the test
                // taps.
                im.BuilderCam.enabled = false;
                im.EditModePanel = new GameObject("Edit");
                share = Make<Camera>("Share Camera").gameObject.AddComponent<SnowflakeMakerShare>();
                share.cam = share.GetComponent<Camera>();
                share.previewImage = Make<RawImage>("Preview");
                share.ShareCanvas = new GameObject("Share");
                share.snowflakeCanvas = Make<Canvas>("Snowflake Canvas");
                share.DesktopSaveButton = new GameObject("Desktop");
                share.MobileSaveButton = new GameObject("Mobile");
            });
            Open("SnowflakeMaker");
            var tb = Object.Instantiate(button);
            // Picks the star from a copy of a tray button, so the next tap places it.
            im.OrnamentIconClicked("star", tb);
            Builders.Tap(new Vector3(1, 0));
            var pieces = maker.PlaceablesParents.Select(w => w.transform.GetChild(0)).ToArray();
            // The piece has the same local position in both wedges; the 0° wedge puts one copy at
            // world (1, 0).
            Assert.True(pieces[1].localPosition == pieces[0].localPosition);
            Assert.Contains(pieces, p => p.position == new Vector3(1, 0));
            im.SaveButton();

            Open("SnowflakeMaker");
            // After reopening, every wedge's first child is named "star", showing the saved pieces
            // were reloaded.
            Assert.All(maker.PlaceablesParents, w => Assert.Equal("star", w.transform.GetChild(0).name));
            share.OpenShareCanvas();
            // Sets the path the save dialog will return, so the desktop save writes the 1080-pixel
            // PNG there.
            string picked = SFB.StandaloneFileBrowser.NextSavePath = Path.Combine(Application.temporaryCachePath, "flake.png");
            share.DesktopSaveImage();
            Assert.Equal(1080, Builders.Png(picked).width);
            // After saving, the snowflake canvas is back in screen-space overlay mode.
            Assert.Equal(RenderMode.ScreenSpaceOverlay, share.snowflakeCanvas.renderMode);
        }
    }
}
