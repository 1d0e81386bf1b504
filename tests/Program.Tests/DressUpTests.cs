/*
 * Drives the two-sided dress-up builders, the stocking decorator and Snoopy's dress-up, through
 * their trays in scenes built by hand. TwoSided sets up the shared builder framework plus a left
 * and a right tray filler over the given category names. Each test first registers the icons and
 * toggle atlases it needs, then opens the scene. Item opens a category and returns the tray button
 * for one item. The tests check which toggle sprite becomes active, which sounds play, what the
 * stocking saves to JSON and how Snoopy's head and arm sprites swap.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The two-sided dress-up builders: the stocking decorator and Snoopy's dress-up.</summary>
    public class DressUpTests : AppTest
    {
        /// <summary>
        /// Wraps named sprites in an atlas so that resource lookups by sprite name can find them.
        /// </summary>
        static SpriteAtlas Atlas(params string[] names) => new SpriteAtlas { sprites = names.Select(n => new Sprite { name = n }).ToList() };

        /// <summary>A builder scene with a left and a right tray filler over the given categories (icons in atlases).</summary>
        static void TwoSided<TManager, TTrays, TFiller>(string[] left, string[] right, out TManager manager, out BuilderInteractionManager im, System.Action<TFiller> setup, System.Func<string, string> template = null)
            where TManager : BuilderManager where TTrays : BuilderTrayHandler where TFiller : MonoBehaviour
        {
            Builders.Framework<TManager, BuilderInteractionManager, TTrays>(out manager, out im);
            var interaction = im;
            // The first pass builds the left filler with rightSide false, the second builds the
            // right filler with rightSide true.
            foreach (var (side, names) in new[] { (false, left), (true, right) })
            {
                var filler = Make<TFiller>(side ? "Right Tray" : "Left Tray");
                Set(filler, "rightSide", side);
                Set(filler, "interactionManager", interaction);
                Set(filler, "layoutParent", Make<RectTransform>("Categories", filler));
                Set(filler, "categoryButtonPrefab", Builders.CategoryButton());
                Set(filler, "itemMenuParent", Make<RectTransform>("Menus", filler));
                Set(filler, "itemMenuPrefab", Builders.ItemMenu());
                // Each category becomes a toggle with sprite indexes up to 3. Without a template
                // the sprite name is the category lowercased with spaces removed, so Stocking
                // Colors gives stockingcolors.
                Set(filler, "categoryButtonInfos", names.Select(n => new BuilderTrayHandler.CategoryButtonInfo
                { categoryName = n, itemType = BuilderTrayHandler.ItemType.Toggle, spriteNameTemplate = template?.Invoke(n) ?? n.ToLower().Replace(" ", ""), maxSpriteIndex = 3, resourcePath = "Icons/" + n, resourcePathIsSpriteSheet = true }).ToArray());
                setup(filler);
            }
        }

        /// <summary>
        /// Clicks the CAT_ button for the tray and returns the one menu button whose itemStr
        /// matches; Single throws if there is none or more than one.
        /// </summary>
        static Button Item(string tray, string item)
        {
            Click(GameObject.Find("CAT_" + tray).GetComponent<BuilderCategoryButton>().frame);
            return GameObject.Find(tray + "Menu").GetComponentsInChildren<TrayButton>().Single(b => b.itemStr == item).GetComponent<Button>();
        }

        [Fact]
        public void StockingTakesAMonogramAndACuffWhoseColourIsSavedWithItAndReopens()
        {
            // Each of these categories gets an atlas with a single icon named after it plus 1, for
            // example patterns1.
            foreach (string n in new[] { "Stocking Colors", "Patterns", "Trims", "Charms", "Bows", "Toys" })
                Engine.RegisterResource("Icons/" + n, Atlas(n.ToLower().Replace(" ", "") + "1"));
            Engine.RegisterResource("Icons/Monogram", Atlas("monogram_0", "monogram_C"));
            Engine.RegisterResource("Icons/Cuff Design", Atlas("cuffdesign2"));
            Engine.RegisterResource("Icons/Cuff Color", Atlas("cuffcolor1", "cuffcolor3"));
            Engine.RegisterResource("Images/Builders/StockingDecorator/Toggles/Monograms", Atlas("stocking2_monogram_C"));
            Engine.RegisterResource("Images/Builders/StockingDecorator/Toggles/cuffdesign2", Atlas("stocking2_cuff2_color1"));
            Engine.RegisterResource("Images/Builders/StockingDecorator/Toggles/cuff2", Atlas("stocking2_cuff2_color3"));
            // builderEditKey reads the stocking to edit from this key, so JsonFilename is
            // StockingData2 and saving writes StockingData2.json.
            PlayerPrefs.SetString("StockingToEdit", "StockingData2");
            StockingDecoratorBuilderManager stocking = null;
            BuilderInteractionManager im = null;
            Scene("StockingDecorator", () =>
            {
                TwoSided<StockingDecoratorBuilderManager, StockingDecoratorTrayHandler, StockingDecoratorTrayFiller>(
                    new[] { "Monogram", "Cuff Design", "Cuff Color", "Stocking Colors" }, new[] { "Patterns", "Trims", "Charms", "Bows" }, out stocking, out im,
                    f => f.TraySelectionAudioClip = Prefabs.Clip("tray"));
                stocking.builderInfo.builderEditKey = "StockingToEdit";
                stocking.TogglesOptions = new[] { "monograms", "cuff designs", "cuff colors" }.Select(n => Engine.MakePrefab(n, go => go.AddComponent<SpriteRenderer>())).ToList();
                stocking.TogglesHandler = stocking.gameObject.AddComponent<StockingDecoratorToggleHandler>();
                stocking.PlaceablesHandler = stocking.gameObject.AddComponent<TreeBuilderPlaceableHandler>();
                ((StockingDecoratorTrayHandler)im.trayHandler).TrayButtonPrefab = Builders.TrayButton();
            });
            Open("StockingDecorator");
            Assert.Equal("StockingData2", stocking.JsonFilename);

            // Picking monogram3 shows the sprite stocking2_monogram_C from the Monograms toggle
            // atlas.
            Click(Item("Monogram", "monogram3"));
            Assert.Equal("stocking2_monogram_C", stocking.CurrentActiveToggles["Monogram"].GetComponent<SpriteRenderer>().sprite.name);
            Click(Item("Cuff Design", "cuffdesign2"));
            Assert.Equal("stocking2_cuff2_color1", stocking.CurrentActiveToggles["Cuff Design"].GetComponent<SpriteRenderer>().sprite.name);
            // Choosing a cuff colour removes the Cuff Design toggle and adds a Cuff Color toggle
            // with the coloured cuff sprite.
            Click(Item("Cuff Color", "cuffcolor3"));
            Assert.False(stocking.CurrentActiveToggles.ContainsKey("Cuff Design"));
            Assert.Equal("stocking2_cuff2_color3", stocking.CurrentActiveToggles["Cuff Color"].GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(new[] { "tray", "tray", "tray" }, Builders.OneShots());
            // The save keeps the cuff sprite name in CustomStockingString and lists only Monogram
            // among its toggles.
            im.SaveButton();
            var saved = JsonUtility.FromJson<BuilderDataObject>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "StockingData2.json")));
            Assert.Equal("stocking2_cuff2_color3", saved.CustomStockingString);
            Assert.Equal(new[] { "Monogram" }, saved.toggles.Select(t => t.category));

            // Reopening loads the saved stocking back, with the same UI toggle names and monogram
            // sprite.
            Open("StockingDecorator");
            Assert.Equal(new[] { "monogram_C", "color3" }, stocking.GetToggleNamesForUI());
            Assert.Equal("stocking2_monogram_C", stocking.CurrentActiveToggles["Monogram"].GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void SnoopysHatsAndPropsSwapHisHeadAndArmsAndTrayButtonsCycleTheirSounds()
        {
            string[] left = { "Hats", "Tops", "Bottoms", "Scarves", "Footwear", "Glasses" }, right = { "Props", "Face", "Mustache", "Background", "Frame" };
            // Hats uses the template hat and every other category its lowercased name, so the
            // icons are hat1, tops1 and so on.
            string Template(string n) => n == "Hats" ? "hat" : n.ToLower();
            foreach (string n in left.Concat(right)) Engine.RegisterResource($"Icons/{n}/{Template(n)}1", new Sprite { name = Template(n) + "1" });
            Engine.RegisterResource("Images/Builders/SnoopyDressUp/Toggles/Hats", Atlas("hat1"));
            Engine.RegisterResource("Images/Builders/SnoopyDressUp/Toggles/Props", Atlas("prop1"));
            SnoopyDressUpBuilderManager snoopy = null;
            BuilderInteractionManager im = null;
            Scene("SnoopyDressup", () =>
            {
                TwoSided<SnoopyDressUpBuilderManager, SnoopyDressUpTrayHandler, SnoopyDressUpTrayFiller>(left, right, out snoopy, out im, f => { }, Template);
                snoopy.TogglesOptions = new[] { "hats", "props" }.Select(n => Engine.MakePrefab(n, go => go.AddComponent<SpriteRenderer>())).ToList();
                snoopy.TogglesHandler = snoopy.gameObject.AddComponent<SnoopyDressUpToggleHandler>();
                snoopy.PlaceablesHandler = snoopy.gameObject.AddComponent<TreeBuilderPlaceableHandler>();
                // Snoopy's renderers are private fields; the head goes into HeadRenderer and each
                // arm into the field named like its object.
                foreach (string part in new[] { "Head", "ArmRenderer_Left", "ArmRenderer_Right" })
                    Set(snoopy, part == "Head" ? "HeadRenderer" : part, Make<SpriteRenderer>(part, snoopy));
                // Each swap sprite is stored in the private field of the same name.
                foreach (string s in new[] { "Head01", "Head02", "LeftArm01", "LeftArm02", "RightArm01", "RightArm02" })
                    Set(snoopy, s, new Sprite { name = s });
                var trays = (SnoopyDressUpTrayHandler)im.trayHandler;
                trays.TrayButtonPrefab = Builders.TrayButton();
                trays.audioClips = new System.Collections.Generic.List<AudioClip> { Prefabs.Clip("rustle1"), Prefabs.Clip("rustle2") };
            });
            Open("SnoopyDressup");
            Click(Item("Hats", "hat1"));
            Assert.Equal("hat1", snoopy.CurrentActiveToggles["Hats"].GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("Head01", snoopy.HeadRenderer.sprite.name);
            // Clicking the same hat again leaves it active, and the two clicks play rustle1 and
            // then rustle2.
            Click(Item("Hats", "hat1"));
            Assert.Equal("hat1", snoopy.CurrentActiveToggles["Hats"].name);
            Assert.Equal(new[] { "rustle1", "rustle2" }, Builders.OneShots());

            // SelectOn with hat5 switches the head to Head02; prop19 switches both arms to their
            // 02 sprites and prop0 returns them to 01.
            snoopy.SelectOn("Hats", "hat5");
            Assert.Equal("Head02", snoopy.HeadRenderer.sprite.name);
            snoopy.SelectOn("Props", "prop19");
            Assert.Equal(new[] { "LeftArm02", "RightArm02" }, new[] { snoopy.ArmRenderer_Left.sprite.name, snoopy.ArmRenderer_Right.sprite.name });
            snoopy.SelectOn("Props", "prop0");
            Assert.Equal(new[] { "LeftArm01", "RightArm01" }, new[] { snoopy.ArmRenderer_Left.sprite.name, snoopy.ArmRenderer_Right.sprite.name });
        }
    }
}
