/*
 * Drives the snowman scenes by building each scene in code, opening it and acting on it as a
 * player would. One test checks that the selector still counts a slightly moving press as a tap.
 * One wires the framework builder with its trays, sound controller and share camera, then follows
 * a hat choice through to an exported picture. The last dresses the sprite-list snowman with its
 * arrow buttons, saves it through Storage and reopens the scene to read it back. Each scene's
 * setup lambda runs only when that scene is opened, so objects the asserts need are captured into
 * locals declared outside the lambdas.
 */
using System.IO;
using System.Linq;
using StandIn;
using StorageInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The snowman: the builder-framework version with its selector, sounds and share, and the
    /// older sprite-list dress-up saved through Storage.</summary>
    public class SnowmanTests : AppTest
    {
        /// <summary>
        /// The press lands on the collider at the world origin and the release comes 8 pixels to
        /// the right. The test expects the builder scene to load anyway, so a small drift between
        /// press and release must not count as a drag.
        /// </summary>
        [Fact]
        public void ATapThatMovesAFewPixelsStillPicksTheSnowman()
        {
            Scene("SnowmanSelect", () =>
            {
                Make<EventSystem>("EventSystem");
                Make<Camera>("Main Camera");
                Make<BoxCollider2D>("SnowmanBuilder").gameObject.AddComponent<SnowmanSelector>();
            });
            // The builder scene is registered empty because this test only needs it as a
            // destination.
            Scene("SnowmanBuilder");
            Open("SnowmanSelect");
            Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
            Input.Press(KeyCode.Mouse0);
            // A frame runs between press and release so the selector sees them in separate frames.
            Engine.RunFrames(1);
            Input.mousePosition += new Vector3(8, 0);
            Input.Release(KeyCode.Mouse0);
            Engine.RunFrames(1);
            Assert.True(ArriveAt("SnowmanBuilder"));
        }

        [Fact]
        public void SnowmanPickedInTheSelectorIsDressedFromItsTraysWithSoundsAndShared()
        {
            // Registering this sprite under the tray's resource path lets the assertion below read
            // its name back after the third hat button is clicked.
            Engine.RegisterResource("Images/Builders/Snowman/Toggles/snowman_hat2", new Sprite { name = "snowman_hat2" });
            SnowmanBuilderManager snowman = null;
            BuilderInteractionManager im = null;
            SnowmanBuilderShare share = null;
            Scene("SnowmanSelect", () =>
            {
                Make<EventSystem>("EventSystem");
                Make<Camera>("Main Camera");
                Make<BoxCollider2D>("SnowmanBuilder").gameObject.AddComponent<SnowmanSelector>();
            });
            Scene("SnowmanBuilder", () =>
            {
                Builders.Framework<SnowmanBuilderManager, BuilderInteractionManager, SnowmanBuilderTrayHandler>(out snowman, out im);
                // The only toggle option is a "hats" prefab with a SpriteRenderer, which is what
                // the hat assertions read.
                snowman.TogglesOptions = new[] { "hats" }.Select(n => Engine.MakePrefab(n, go => go.AddComponent<SpriteRenderer>())).ToList();
                snowman.PlaceablesHandler = snowman.gameObject.AddComponent<SnowmanBuilderPlaceableHandler>();
                // Both fields get the same toggle handler, so either reference reaches the one
                // component.
                snowman.TogglesHandler = snowman.handler = snowman.gameObject.AddComponent<SnowmanBuilderToggleHandler>();
                var filler = Make<SnowmanBuilderTrayFiller>("Trays");
                filler.interactionManager = im;
                filler.layoutParent = Make<RectTransform>("Categories", filler);
                filler.categoryButtonPrefab = Builders.CategoryButton();
                filler.itemMenuParent = Make<RectTransform>("Menus", filler);
                filler.itemMenuPrefab = Builders.ItemMenu();
                // There are six categories, each with maxSpriteIndex 2. Only Props is placeable
                // and the rest are toggles, so the Hats tray builds buttons that set a toggle.
                filler.categoryButtonInfos = new[] { "Hats", "Buttons", "Glasses", "Scarves", "Tops", "Props" }.Select(n => new BuilderTrayHandler.CategoryButtonInfo
                { categoryName = n, spriteNameTemplate = n.ToLower(), maxSpriteIndex = 2, itemType = n == "Props" ? BuilderTrayHandler.ItemType.Placeable : BuilderTrayHandler.ItemType.Toggle }).ToArray();
                var sounds = Make<SnowmanBuilderSoundController>("Sounds");
                Set(sounds, "openTraySfx", Prefabs.Clip("open"));
                // Two cycle clips let the test check the order they play in: the first item click
                // plays cycle1 and the second plays cycle2.
                Set(sounds, "leftTrayCycleSfx", new System.Collections.Generic.List<AudioClip> { Prefabs.Clip("cycle1"), Prefabs.Clip("cycle2") });
                share = Make<Camera>("Share Camera").gameObject.AddComponent<SnowmanBuilderShare>();
                share.cam = share.GetComponent<Camera>();
                share.previewImage = Make<RawImage>("Preview");
                share.ShareCanvas = new GameObject("Share");
                share.DesktopSaveButton = new GameObject("Desktop");
                share.MobileSaveButton = new GameObject("Mobile");
            });
            Open("SnowmanSelect");
            Builders.Tap(Vector3.zero);
            Assert.True(ArriveAt("SnowmanBuilder"));

            // Opening the Hats category plays the open clip and fills HatsMenu, whose content
            // children are the item buttons.
            Click(GameObject.Find("CAT_Hats").GetComponent<BuilderCategoryButton>().frame);
            var hats = GameObject.Find("HatsMenu").GetComponent<ItemScrollMenu>().ScrollingContent.content;
            // Child 2 maps to the registered snowman_hat2 sprite, which is shown on the active hat
            // toggle.
            Click(hats.GetChild(2).GetComponent<Button>());
            Assert.Equal("snowman_hat2", snowman.CurrentActiveToggles["Hats"].GetComponent<SpriteRenderer>().sprite.name);
            Click(hats.GetChild(1).GetComponent<Button>());
            // Child 1 has no registered sprite, so the assertion reads the toggle's name instead,
            // which comes out as "hats1".
            Assert.Equal("hats1", snowman.CurrentActiveToggles["Hats"].name);
            // The one-shots come in order: open for the category, then one cycle clip for each
            // item click.
            Assert.Equal(new[] { "open", "cycle1", "cycle2" }, Builders.OneShots());

            share.OpenShareCanvas();
            // The save path is queued before DesktopSaveImage runs, and the PNG written there is
            // 1080 pixels wide.
            string picked = SFB.StandaloneFileBrowser.NextSavePath = Path.Combine(Application.temporaryCachePath, "snowman.png");
            share.DesktopSaveImage();
            Assert.Equal(1080, Builders.Png(picked).width);
        }

        [Fact]
        public void SpriteListSnowmanCyclesClearsAndSurprisesAndIsSavedOnDisk()
        {
            Hooks();
            SnowmanBuilder builder = null;
            SnowmanBuilderButton hat = null, coat = null;
            Button surprise = null;
            Scene("SnowmanDressUp", () =>
            {
                builder = Make<SnowmanBuilder>("Snowman");
                foreach (string kind in new[] { "beard", "clothes", "coat", "extras", "eyewear", "gloves", "hat", "neckwear" })
                {
                    // Only beard, coat and hat have plural list names. For example, "hat" sets
                    // "hats" and "hatRenderer", while "gloves" sets "gloves" and "glovesRenderer".
                    // Each list holds three sprites named kind0 to kind2.
                    string list = kind == "beard" || kind == "coat" || kind == "hat" ? kind + "s" : kind;
                    Set(builder, list, Enumerable.Range(0, 3).Select(i => new Sprite { name = kind + i }).ToList());
                    Set(builder, kind + "Renderer", Make<SpriteRenderer>(kind, builder));
                }
                var group = Make<SnowmanBuilderButtonGroup>("Buttons");
                // Builds one arrow button under the group, wired to the builder and given
                // previous, next and clear buttons plus a selector object.
                SnowmanBuilderButton Button(SnowmanSpriteType type)
                {
                    var b = Make<SnowmanBuilderButton>(type.ToString(), group);
                    Set(b, "builder", builder);
                    Set(b, "buttonType", type);
                    foreach (string f in new[] { "previous", "next", "clear" }) Set(b, f, Make<Button>(f, b));
                    Set(b, "selector", new GameObject("Selector"));
                    return b;
                }
                hat = Button(SnowmanSpriteType.Hat);
                coat = Button(SnowmanSpriteType.Coat);
                // The group lists both buttons, so using one can hide the other's controls, as the
                // clear-button check below expects.
                Set(group, "buttons", new System.Collections.Generic.List<SnowmanBuilderButton> { hat, coat });
                surprise = Make<Button>("Surprise Me");
                Set(surprise.gameObject.AddComponent<SnowmanBuilderSurpriseMeButton>(), "builder", builder);
            });
            Open("SnowmanDressUp");
            SpriteRenderer Hat() => Get<SpriteRenderer>(builder, "hatRenderer");

            // From an empty coat, next shows index 0 (coat0). After a clear, previous wraps to the
            // last index (coat2).
            Click(Get<Button>(coat, "next"));
            Assert.Equal("coat0", Get<SpriteRenderer>(builder, "coatRenderer").sprite.name);
            Click(Get<Button>(coat, "clear"));
            Click(Get<Button>(coat, "previous"));
            Assert.Equal("coat2", Get<SpriteRenderer>(builder, "coatRenderer").sprite.name);
            Click(Get<Button>(coat, "clear"));
            Assert.Null(Get<SpriteRenderer>(builder, "coatRenderer").sprite);
            // Two nexts from an empty hat reach index 1 (hat1). Using the hat marks its selector
            // active and hides the coat's clear button.
            Click(Get<Button>(hat, "next"));
            Click(Get<Button>(hat, "next"));
            Assert.Equal("hat1", Hat().sprite.name);
            Assert.True(Get<GameObject>(hat, "selector").activeSelf);
            Assert.False(Get<Button>(coat, "clear").gameObject.activeSelf);
            // Previous from hat1 goes to hat0 and then wraps to hat2.
            Click(Get<Button>(hat, "previous"));
            Click(Get<Button>(hat, "previous"));
            Assert.Equal("hat2", Hat().sprite.name);
            builder.SaveSnowman();
            // The save keeps sprite indices, not names, in the "snowman" dictionary on disk, keyed
            // by part, so Hat holds "2".
            Assert.Equal("2", Storage.GetStringStringDictionary("snowman", LocationEventData.DISK)["Hat"]);

            // Reopening the scene after Surprise Me loads the saved state back: hat index 2 and an
            // empty coat.
            Click(surprise);
            Open("SnowmanDressUp");
            Assert.Equal("hat2", Hat().sprite.name);
            Assert.Null(Get<SpriteRenderer>(builder, "coatRenderer").sprite);
        }
    }
}
