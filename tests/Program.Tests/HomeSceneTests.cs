/*
 * Drives the main scene and the Homebase room through their behaviours, checking how each reacts
 * to the overridden calendar day, to taps, to elapsed time and to stored state. Every test builds
 * its scene objects inside Engine.Build or a Scene callback, then advances time with
 * Engine.RunFrames or Engine.Tick before it asserts. The tests share state across builds:
 * DateModel.instance overrides, PlayerPrefs keys and the Homebase.json file under
 * persistentDataPath. Several tests build the same scene twice to check that a saved choice is
 * restored on the next visit. Shared builders (Tree, Zoom, Gift, Clip, EggRoom, MakeWalker,
 * Prompt) wire the serialized fields each test needs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Advent.Core;
using DG.Tweening;
using FTRuntime;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each test starts from the AppTest base, and the constructor calls Hooks before any scene is
    /// built.
    /// </summary>
    public class HomeSceneTests : AppTest
    {
        public HomeSceneTests() => Hooks();

        /// <summary>
        /// Fixes the clock to the given day of the month at the given hour, noon by default, with
        /// minutes and seconds zeroed. Later calls replace earlier ones, so a test can move the day
        /// forward between builds.
        /// </summary>
        static void Day(int day, int hour = 12) => DateModel.instance.setOverrides(2026, 12, day, hour, 0, 0);
        /// <summary>
        /// Reads the easter-egg save file the Homebase objects write. Tests compare it as exact
        /// JSON text, so key order and spacing in the expected strings matter.
        /// </summary>
        static string SavedState => File.ReadAllText(Path.Combine(Application.persistentDataPath, "Homebase.json"));
        /// <summary>
        /// Opacity of the component's own SpriteRenderer. It is used where a fade or a restored
        /// state shows up only in alpha.
        /// </summary>
        static float Alpha(Component c) => c.GetComponent<SpriteRenderer>().color.a;

        // ---------- baubles ----------
        static readonly Sprite Today = new Sprite { name = "today" }, Past = new Sprite { name = "past" }, Locked = new Sprite { name = "locked" };

        /// <summary>The main scene's tree: baubles for days 0 (homebase), 2, 3, 4 and 99 (meet the gang), their manager, the locked-day popup and the gang's modal.</summary>
        static BaubleManager Tree() => Engine.Build(() =>
        {
            // Set up first so the baubles, which are tapped later, have world input to receive
            // taps.
            WorldInput();
            var gang = Make<MeetTheGangCanvas>("Meet The Gang");
            (gang.desktopModal, gang.mobileModal, gang.overlay) = (new GameObject("Desktop"), new GameObject("Mobile"), new GameObject("Overlay"));
            // The scroll rect is parented under the gang canvas, unlike the three modal objects
            // beside it, which stay free-standing.
            gang.desktopScrollRect = Make<ScrollRect>("Scroll", gang);
            (gang.desktopLeftButton, gang.desktopRightButton) = (new GameObject("Left"), new GameObject("Right"));
            var manager = Make<BaubleManager>("Baubles");
            manager.DesktopBaubleButtonIcon = Make<Image>("Bauble Button");
            (manager.BaublesCurrentlyOnSprite, manager.BaublesCurrentlyOffSprite) = (new Sprite { name = "on" }, new Sprite { name = "off" });
            // The order of the day list fixes the order of manager.baubles, which the first test's
            // sprite assertion depends on.
            manager.baubles = new[] { 0, 2, 3, 4, 99 }.Select(day =>
            {
                var b = Make<BoxCollider2D>("Bauble " + day).gameObject;
                // Spaces the baubles apart so a tap lands on one collider: days 0, 2, 3 and 4 sit
                // at x 0, 4, 6 and 8, and day 99 at 9 * 2 = 18.
                b.transform.position = new Vector3(day % 10 * 2, 0, 0);
                // Kept inactive while its components are added, so Unity defers their Awake and
                // OnEnable until SetActive(true) below, when every field is already assigned.
                b.SetActive(false);
                var bauble = b.AddComponent<Bauble>();
                bauble.day = day;
                bauble.baubleBG = b.AddComponent<SpriteRenderer>();
                // The day label is parented under the bauble itself.
                bauble.dayText = Make<TextMeshPro>("Day", bauble);
                (bauble.currentSprite, bauble.activeSprite, bauble.disabledSprite) = (Today, Past, Locked);
                (bauble.homebaseSprite, bauble.infoPopupSprite) = (new Sprite { name = "home" }, new Sprite { name = "guide" });
                // Every bauble shares the "ting" clip, while the audio handler below gets a
                // per-day "bells" clip, so the first test can tell the two one-shots apart.
                bauble.baubleSFX = Prefabs.Clip("ting");
                bauble.MTGCanvas = gang;
                // Day 99 gets no navigation component; tapping it is expected to open the gang
                // modal instead of changing scene.
                if (day != 99) b.AddComponent<SceneNavigationComponent>().sceneToNavigateTo = "Homebase";
                b.AddComponent<BaubleAudioEventHandler>().m_Clip = Prefabs.Clip("bells " + day);
                // Activating here runs the deferred Awake and OnEnable with all fields in place.
                b.SetActive(true);
                return bauble;
            }).ToList();
            // The locked-day popup is built next to the manager rather than under it. The first
            // test finds it with FindObjectOfType.
            var popup = Make<BaubleLockedPopupManager>("Locked Popup");
            var prompts = ScriptableObject.CreateInstance<DailyPromptData>();
            // Prompt entries are built for days 1 to 25 in order, so day d's text is "Prompt d"
            // and its sprite is named "day d".
            prompts.dailyPrompts = Enumerable.Range(1, 25).Select(d => new DailyPromptDayInfo(new Sprite { name = "day " + d }, "Prompt " + d)).ToList();
            Set(popup, "data", prompts);
            // The CanvasGroup is added to the popup's own GameObject, which is why the test can
            // read the popup's alpha with GetComponent<CanvasGroup>().
            Set(popup, "container", popup.gameObject.AddComponent<CanvasGroup>());
            Set(popup, "icon", Make<Image>("Icon", popup));
            Set(popup, "text", Make<TextMeshProUGUI>("Text", popup));
            Set(popup, "baubleText", Make<TextMeshProUGUI>("Day", popup));
            return manager;
        });

        /// <summary>
        /// Looks up a bauble by its day number rather than by its index. It throws if no bauble has
        /// that day.
        /// </summary>
        static Bauble Bauble(BaubleManager m, int day) => m.baubles.First(b => b.day == day);

        [Fact]
        public void AnOpenDaysBaubleOpensItsDayALockedOneShowsWhatIsComingAndTheHomeBaubleGoesHome()
        {
            // With day 3 as today, day 2 is past, day 3 is current and day 4 is locked.
            Day(3);
            // Opening the main scene by name puts the navigator in that scene, so the later
            // home-bauble tap counts as a scene change.
            Open(SceneNavigator.mainScene.sceneName);
            // Records dispatches of the video-modal event into Events, so the test can count how
            // many day-opens happened.
            Listen(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT);
            var tree = Tree();
            // One frame lets each bauble run its start-up and pick its sprite for the overridden
            // day.
            Engine.RunFrames(1);
            // Expected sprites, in build order: day 0 shows the homebase sprite, day 2 past, day 3
            // today, day 4 locked, and day 99 the guide sprite.
            Assert.Equal(new[] { "home", "past", "today", "locked", "guide" }, tree.baubles.Select(b => b.baubleBG.sprite.name));
            Assert.Equal("4", Bauble(tree, 4).dayText.text);

            // Tapping a past day should dispatch exactly one open event, for day 2 and not from
            // inside the video scene.
            Tap(Bauble(tree, 2));
            var opened = Assert.IsType<ShowVideoTransitionModalEvent>(Assert.Single(Events).data);
            Assert.Equal((2, false), (opened.day, opened.inVideoScene));
            // Both sounds are expected, in this order: the day's bells first, then the shared
            // ting.
            Assert.Equal(new[] { "bells 2", "ting" }, SFXPlayer.instance.GetComponent<AudioSource>().OneShots.Select(c => c.name));

            var popup = Object.FindObjectOfType<BaubleLockedPopupManager>();
            // The popup starts fully transparent, so the later alpha of 1 shows the locked tap
            // opened it.
            Assert.Equal(0f, popup.GetComponent<CanvasGroup>().alpha);
            Tap(Bauble(tree, 4));
            // The 0.6 seconds lets the popup finish fading in before its alpha is checked.
            Engine.Tick(0.6f);
            // Still one event: a locked day must not dispatch an open event of its own.
            Assert.Single(Events);
            // The popup shows the locked day's prompt, taken from the prompt list at index 4 - 1,
            // and its number as text.
            Assert.Equal((1f, "Prompt 4", "4"), (popup.GetComponent<CanvasGroup>().alpha, Get<TextMeshProUGUI>(popup, "text").text, Get<TextMeshProUGUI>(popup, "baubleText").text));
            // Closed before the next taps so the open popup does not stand in the way of the
            // remaining baubles.
            popup.ToggleModal(false);

            Tap(Bauble(tree, 99));
            // The gang modal's desktop variant is checked. The test never sets the device type
            // itself.
            Assert.True(Bauble(tree, 99).MTGCanvas.desktopModal.activeSelf);
            Tap(Bauble(tree, 0));
            // The day 0 bauble navigates to the scene named in its SceneNavigationComponent.
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void TheBaubleButtonHidesTheBaublesAndTheChoiceIsKeptForTheNextVisit()
        {
            // Day 3 is used so that all five baubles are active and visible before the toggle.
            Day(3);
            var tree = Tree();
            Engine.RunFrames(1);
            // Baubles are expected to sit at half scale after the first frame.
            Assert.Equal(0.5f, Bauble(tree, 2).transform.localScale.x);
            tree.ToggleBaublesShownPreference();
            // Half a second lets the hide fade finish before activeSelf is checked.
            Engine.Tick(0.5f);
            Assert.All(tree.baubles, b => Assert.False(b.gameObject.activeSelf));
            // Hiding swaps the button icon to the "off" sprite and stores 0 under the
            // "baubles_shown" key, which the rebuilt tree below reads back.
            Assert.Equal(("off", 0), (tree.DesktopBaubleButtonIcon.sprite.name, PlayerPrefs.GetInt("baubles_shown")));

            // A second tree in the same test stands in for the next visit. PlayerPrefs carries the
            // hidden choice across.
            tree = Tree();
            Engine.Tick(0.1f);
            // Within 0.1 seconds the rebuilt tree is already hidden, so the stored preference is
            // applied at start-up rather than by a fade.
            Assert.All(tree.baubles, b => Assert.False(b.gameObject.activeSelf));
            tree.ToggleBaublesShownPreference();
            Engine.Tick(0.5f);
            // Showing again must bring back both the active state and full alpha, so a fade that
            // stopped partway would fail here.
            Assert.All(tree.baubles, b => Assert.True(b.gameObject.activeSelf && b.baubleBG.color.a == 1f));
        }

        /// <summary>The main scene's camera with its parallax layers and zoom, the zoom button, a bauble tree and the objects that hide on zoom.</summary>
        static CameraZoom Zoom() => Engine.Build(() =>
        {
            // The tree is built inside the same Build callback, so the camera and the baubles
            // start together.
            var tree = Tree();
            var cam = Camera.main;
            // The parallax helper and the zoom sit on the main camera, so zooming changes
            // Camera.main directly.
            var paralax = cam.gameObject.AddComponent<ParalaxHelper>();
            (paralax.level1, paralax.level2, paralax.level3, paralax.level4) = (new GameObject("L1"), new GameObject("L2"), new GameObject("L3"), new GameObject("L4"));
            var zoom = cam.gameObject.AddComponent<CameraZoom>();
            (zoom.paralax, zoom.baubleManager, zoom.zoomMultipler) = (paralax, tree, new Vector3(0.1f, 0.2f, 0.3f));
            // Index 0 is the menu and index 1 the upsell button. The theory below checks them
            // separately by index.
            zoom.ObjectsToHideOnZoom = new List<GameObject> { new GameObject("Menu"), new GameObject("UpsellButton") };
            var button = Make<ZoomButton>("Zoom Button");
            // The zoom button's icon and its two sprites are wired by field name. The test reads
            // the icon back to see which sprite is showing.
            Set(button, "icon", Make<Image>("Icon", button));
            Set(button, "zoomInIcon", new Sprite { name = "zoom in" });
            Set(button, "zoomOutIcon", new Sprite { name = "zoom out" });
            return zoom;
        });

        [Theory]
        [InlineData(DeviceType.Desktop, false)]
        [InlineData(DeviceType.Handheld, true)]
        public void ZoomingInHidesTheMenuAndBaublesAndZoomingOutBringsThemBackTheUpsellOnlyForLockedHandhelds(DeviceType device, bool upsellBack)
        {
            // The day is fixed at 3 so the bauble tree starts in a known shown state.
            Day(3);
            // Set before the build so start-up code sees the chosen device.
            SystemInfo.deviceType = device;
            var zoom = Zoom();
            Engine.RunFrames(1);
            var icon = Get<Image>(Object.FindObjectOfType<ZoomButton>(), "icon");
            // Zooming in hides the listed objects and the baubles at once, before any time passes.
            zoom.Zoom();
            Assert.All(zoom.ObjectsToHideOnZoom, g => Assert.False(g.activeSelf));
            Assert.All(zoom.baubleManager.baubles, b => Assert.False(b.gameObject.activeSelf));
            Assert.Equal("zoom out", icon.sprite.name);
            // 1.1 seconds lets the zoom tween finish before the camera size and the sky multiplier
            // are checked.
            Engine.Tick(1.1f);
            Assert.Equal(2.39f, Camera.main.orthographicSize, 3);
            Assert.Equal(0.1f, zoom.paralax.skymultiplier, 3);
            // Toggling baubles while zoomed in must leave the stored preference untouched, so the
            // key stays absent.
            zoom.baubleManager.ToggleBaublesShownPreference();
            Assert.False(PlayerPrefs.HasKey("baubles_shown"));

            zoom.Zoom();
            Engine.Tick(1.1f);
            // Zooming back out is expected to restore an orthographic size of 5.4 and a sky
            // multiplier of 0.48.
            Assert.Equal(5.4f, Camera.main.orthographicSize, 3);
            Assert.Equal(0.48f, zoom.paralax.skymultiplier, 3);
            Assert.True(zoom.ObjectsToHideOnZoom[0].activeSelf);
            // The menu always comes back, but the upsell button comes back only in the Handheld
            // row of the inline data.
            Assert.Equal(upsellBack, zoom.ObjectsToHideOnZoom[1].activeSelf);
            // The baubles return after zoom-out even though the preference was toggled while
            // zoomed in.
            Assert.All(zoom.baubleManager.baubles, b => Assert.True(b.gameObject.activeSelf));
            Assert.Equal("zoom in", icon.sprite.name);
        }

        [Fact]
        public void TheCalendarsDayHelperOpensItsDayAndTheCardAndLinkObjectsOpenTheirPages()
        {
            // Started before the helper is clicked so that the helper's event is the only one
            // recorded.
            Listen(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT);
            var (card, link) = Engine.Build(() =>
            {
                WorldInput();
                var c = Make<BoxCollider2D>("Card Shop");
                // The card-shop object needs no fields; the link object is moved to x 3 so the two
                // colliders do not overlap.
                c.gameObject.AddComponent<OpenCAC>();
                var l = Make<BoxCollider2D>("Book Link");
                l.transform.position = new Vector3(3, 0, 0);
                Set(l.gameObject.AddComponent<OpenURLInBrowser>(), "url", "https://books.example/advent");
                return (c, l);
            });
            // The helper and its calendar item are made outside Build. One frame then passes
            // before the helper is clicked.
            var helper = Make<PeanutsActivityCalendarHelper>("Day 6 Helper");
            var item = Make<ActivityCalendarItem>("Day 6");
            item.day = 6;
            Set(helper, "item", item);
            Engine.RunFrames(1);
            helper.OnClick();
            // The helper opens the day of its item, 6, through the same video-modal event the
            // baubles use.
            Assert.Equal(6, Assert.IsType<ShowVideoTransitionModalEvent>(Assert.Single(Events).data).day);

            // The first card tap happens with no "OauthToken" key, so it opens the bare
            // create-a-card address.
            Tap(card);
            Tap(link);
            // Once a token is stored, the card tap appends an r query parameter that carries the
            // token in the form spelled out in the assertion.
            PlayerPrefs.SetString("OauthToken", "tok>?~x>?");
            Tap(card);
            // Engine.OpenedUrls lists the three opens in tap order: card, link, then card with the
            // token.
            Assert.Equal(new[] { LoginConfig.CreateACardURL, "https://books.example/advent", LoginConfig.CreateACardURL + "?r=dG9rPj9-eD4_" }, Engine.OpenedUrls);
        }

        // ---------- calendar-gated gifts ----------
        /// <summary>Day 5's gift: a wrapped box with a present inside, its sparkles and, when swf is set, an unwrapping clip that reveals a toggle.</summary>
        static HomebaseHideUntilDay Gift(bool swf = false) => Engine.Build(() =>
        {
            // WorldInput returns the data manager that the gift saves through. The swf branch
            // reuses it for the toggle list.
            var data = WorldInput();
            var gift = Make<BoxCollider2D>("Gift 5").gameObject.AddComponent<HomebaseHideUntilDay>();
            // The gift stays hidden before day 5 and shows wrapped from day 5.
            gift.hideUntilDay = 5;
            gift.GiftBox = Make<SpriteRenderer>("Box", gift).gameObject;
            gift.Inside = new[] { Make<SpriteRenderer>("Sled", gift).gameObject };
            // The present inside carries an Animator and an unwrap egg. The first gift test checks
            // the Animator for a "Transition" trigger after the tap.
            gift.Inside[0].AddComponent<Animator>();
            gift.Inside[0].AddComponent<EasterEggPlayAnimatorUnwrap>();
            var sparkle = Make<RevealSparkle>("Sparkles", gift);
            sparkle.SparkleParticles = sparkle.gameObject.AddComponent<ParticleSystem>();
            sparkle.Blank = Make<SpriteRenderer>("Blank", sparkle);
            // The gift and its sparkle share one particle system.
            gift.SparkleParticles = sparkle.SparkleParticles;
            gift.myAudioSource = gift.gameObject.AddComponent<AudioSource>();
            gift.shimmerSound = Prefabs.Clip("shimmer");
            // Empty arrays, not null, mark a gift with no unwrap clip and no toggles. The swf
            // branch below replaces both.
            gift.SWFClip = new GameObject[0];
            gift.ToggleObjects = new GameObject[0];
            Set(gift, "dataManager", data);
            if (swf)
            {
                // The unwrap clip is parented under the gift.
                gift.SWFClip = new[] { Clip("Unwrap Clip", gift) };
                var lights = Make<SpriteRenderer>("Lights").gameObject.AddComponent<EasterEggToggle>();
                // The lights are registered as a saved toggle, so revealing them writes a "Lights"
                // entry to Homebase.json.
                data.Toggles = new List<GameObject> { lights.gameObject };
                gift.ToggleObjects = new[] { lights.gameObject };
            }
            return gift;
        });

        /// <summary>A one-second looping Flash clip, as the scene's clips are set.</summary>
        internal static GameObject Clip(string name, Component parent = null)
        {
            // Twenty-four frames; the clip's controller is set to loop.
            var clip = Make<SwfClip>(name, parent);
            clip.frameCount = 24;
            clip.gameObject.AddComponent<SwfClipController>().loopMode = SwfClipController.LoopModes.Loop;
            return clip.gameObject;
        }

        [Fact]
        public void ATappedGiftUnwrapsOnceAndStaysOpenOnTheNextVisit()
        {
            // Day 4 is one day before the gift's hideUntilDay of 5, so the gift must stay
            // inactive.
            Day(4);
            var gift = Gift();
            Engine.RunFrames(1);
            Assert.False(gift.gameObject.activeSelf);

            Day(5);
            // Rebuilt on day 5. DateModel keeps the override across builds.
            gift = Gift();
            Engine.RunFrames(1);
            Assert.True(gift.Wrapped && gift.GiftBox.activeSelf);
            Assert.False(gift.Inside[0].activeSelf);
            // One tap reveals the inside, fires its "Transition" trigger, plays one shimmer, and
            // disables the collider so a second tap cannot unwrap again.
            Tap(gift);
            Assert.True(gift.Inside[0].activeSelf);
            Assert.Contains("Transition", gift.Inside[0].GetComponent<Animator>().Triggers);
            Assert.Single(gift.myAudioSource.OneShots);
            Assert.False(gift.GetComponent<BoxCollider2D>().enabled);
            // 1.6 seconds lets the box finish disappearing and the present's fade in reach full
            // alpha.
            Engine.Tick(1.6f);
            Assert.False(gift.GiftBox.activeSelf);
            Assert.Equal(1f, Alpha(gift.Inside[0].transform));
            // Opening is recorded for day 5 in DateModel, which the third build reads.
            Assert.True(DateModel.instance.HasPresentBeenOpened(5));

            gift = Gift();
            // Making the inside clear before start-up proves that the restore itself sets alpha to
            // 1, rather than the colour simply being left unchanged.
            gift.Inside[0].GetComponent<SpriteRenderer>().color = Color.clear;
            Engine.RunFrames(1);
            // On the revisit the gift starts unwrapped: no box, inside visible, collider still
            // off.
            Assert.False(gift.Wrapped || gift.GiftBox.activeSelf);
            Assert.True(gift.Inside[0].activeSelf);
            Assert.Equal(1f, Alpha(gift.Inside[0].transform));
            Assert.False(gift.GetComponent<BoxCollider2D>().enabled);
        }

        [Fact]
        public void AGiftsUnwrappingClipPlaysOnceThenRevealsAndSavesWhatItHolds()
        {
            // Day 6 is past the gift's day 5, so the gift shows wrapped.
            Day(6);
            var gift = Gift(swf: true);
            Engine.RunFrames(1);
            var clip = gift.SWFClip[0].GetComponent<SwfClipController>();
            // The unwrap clip starts inactive and plays only after the tap.
            Assert.False(clip.gameObject.activeSelf);
            Tap(gift);
            // The box is hidden the moment the clip starts.
            Assert.True(clip.isPlaying && !gift.GiftBox.activeSelf);
            // 1.1 seconds is just past the clip's length. The clip is expected to stop and hide
            // even though its controller is set to loop.
            Engine.Tick(1.1f);
            Assert.False(clip.gameObject.activeSelf || clip.isPlaying);
            Assert.True(gift.Inside[0].activeSelf);
            // Revealing after the clip saves the lights toggle as on, the only saved entry, with
            // value 1.
            Assert.Equal("{\"items\":[{\"key\":\"Lights\",\"value\":1}]}", SavedState);
            Assert.True(gift.ToggleObjects[0].GetComponent<EasterEggToggle>().isActive);
        }

        // ---------- tap-to-play easter eggs ----------
        [Fact]
        public void AToggleEggFadesInOrOutOnATapAndItsStateIsRestored()
        {
            // A local builder so the same room can be built twice. The toggle list is assigned
            // before EasterEggToggle is added, so the component's start-up sees the list.
            void Room()
            {
                var star = Make<BoxCollider2D>("Star").gameObject;
                star.AddComponent<SpriteRenderer>().color = Color.white;
                WorldInput().Toggles = new List<GameObject> { star };
                star.AddComponent<EasterEggToggle>();
            }
            Engine.Build(Room);
            Engine.RunFrames(1);
            var star = Object.FindObjectOfType<EasterEggToggle>();
            // The star is built white, but an unsaved toggle starts hidden at alpha 0.
            Assert.Equal(0f, Alpha(star));
            Tap(star);
            // One second lets the fade in finish.
            Engine.Tick(1f);
            Assert.Equal((true, 1f), (star.isActive, Alpha(star)));
            // The saved key is the GameObject's name, "Star".
            Assert.Equal("{\"items\":[{\"key\":\"Star\",\"value\":1}]}", SavedState);

            // Building again leaves the first star in place, so two toggles now exist.
            Engine.Build(Room);
            Engine.RunFrames(1);
            // Takes the last toggle found and expects it to be the rebuilt star, restored as on at
            // full alpha from the saved file.
            star = Object.FindObjectsOfType<EasterEggToggle>().Last();
            Assert.Equal((true, 1f), (star.isActive, Alpha(star)));
        }

        /// <summary>A room of easter eggs on the eggs' layer, each at its own place: toggles, a cycle of two pieces and tap-to-play ones.</summary>
        static void EggRoom()
        {
            // Registers the click sound under the resource path the eggs load.
            Engine.RegisterResource("UI/Click_1_18_10", Prefabs.Clip("click"));
            var data = WorldInput();
            // Each egg gets a collider, layer 5 and x = 2 * slot, so Lights, Fire, Snowglobe,
            // Garland, Pillows, Clock and Cat sit at x 0 to 12 and each tap hits one egg.
            T Egg<T>(string name, int x) where T : Component
            {
                var c = Make<BoxCollider2D>(name);
                (c.gameObject.layer, c.transform.position) = (5, new Vector3(x * 2, 0, 0));
                return c.gameObject.AddComponent<T>();
            }
            var lights = Egg<HomebaseTwinkleLights>("Lights", 0);
            (lights.staticLightsOff, lights.staticLightsOn, lights.animatedLights) = (new GameObject("Off"), new GameObject("On"), new GameObject("Twinkle"));
            var fire = Egg<FireplaceFlicker>("Fire", 1);
            (fire.flames, fire.glow, fire.highlights) = (Make<SpriteRenderer>("Flames"), Make<SpriteRenderer>("Glow"), Make<SpriteRenderer>("Highlights"));
            fire.embers = Make<ParticleSystem>("Embers");
            Egg<Animator>("Snowglobe", 2).gameObject.AddComponent<EasterEggToggleAnimator>();
            var group = Egg<EasterEggToggleGroup>("Garland", 3);
            // Three bulbs are parented under the garland; the group test checks every
            // SpriteRenderer under it.
            for (int i = 0; i < 3; i++) Make<SpriteRenderer>("Bulb " + i, group);
            group.gameObject.AddComponent<AudioSource>();
            var pillows = Egg<EasterEggCycleMultiple>("Pillows", 4);
            // Two pillow pieces with three options each, named "pillow piece.option".
            pillows.MultiDecor = Enumerable.Range(0, 2).Select(i => new EasterEggCycleMultiple.Decor
            {
                decorSprite = Make<SpriteRenderer>("Pillow " + i),
                decorOptions = Enumerable.Range(0, 3).Select(o => new Sprite { name = $"pillow {i}.{o}" }).ToList()
            }).ToList();
            // The order of the toggle list sets the order of keys in the saved JSON that the egg
            // test compares.
            data.Toggles = new List<GameObject> { lights.gameObject, fire.gameObject, GameObject.Find("Snowglobe"), group.gameObject };
            data.Cycles = new List<GameObject> { pillows.gameObject };
            Egg<Animator>("Clock", 5).gameObject.AddComponent<EasterEggClock>();
            (Object.FindObjectOfType<EasterEggClock>().hourHand, Object.FindObjectOfType<EasterEggClock>().minuteHand) = (new GameObject("Hour"), new GameObject("Minute"));
            Egg<Animator>("Cat", 6).gameObject.AddComponent<EasterEggPlayAnimator>();
        }

        [Fact]
        public void EasterEggsChangeOnATapAndTheirSavedStatesComeBackOnTheNextVisit()
        {
            // Registers EggRoom as the Homebase scene, so each Open("Homebase") builds the room
            // afresh.
            Scene("Homebase", EggRoom);
            Open("Homebase");
            var lights = Object.FindObjectOfType<HomebaseTwinkleLights>();
            var fire = Object.FindObjectOfType<FireplaceFlicker>();
            var group = Object.FindObjectOfType<EasterEggToggleGroup>();
            var pillows = Object.FindObjectOfType<EasterEggCycleMultiple>();
            // Before any tap, the lights show their static off object.
            Assert.True(lights.staticLightsOff.activeSelf);
            Tap(lights);
            // Two taps on the lights leave the twinkling object active and the static-on object
            // off. The save file records this as value 2.
            Tap(lights);
            Assert.True(lights.animatedLights.activeSelf && !lights.staticLightsOn.activeSelf);
            Tap(fire);
            // Two taps leave the fire active.
            Tap(fire);
            Assert.True(fire.isActive);
            Engine.Tick(1f);
            // After one second the flames reach full alpha and embers emit at 20 per second. The
            // glow is checked only within a range, 0.6 to 1.
            Assert.Equal((1f, 20f), (fire.flames.color.a, fire.embers.emission.rateOverTime));
            Assert.InRange(fire.glow.color.a, 0.6f, 1f);
            Tap(Object.FindObjectOfType<EasterEggToggleAnimator>());
            Tap(group);
            // One second lets the garland's bulbs fade fully in.
            Engine.Tick(1f);
            Assert.All(group.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(1f, r.color.a));
            Tap(pillows);
            Tap(pillows);
            Tap(pillows);
            // Four taps leave both pillows on their second option. The save file stores this as
            // value 202.
            Tap(pillows);
            Assert.Equal(new[] { "pillow 0.1", "pillow 1.1" }, pillows.MultiDecor.Select(d => d.decorSprite.sprite.name));
            // Entries follow the order of the toggle list, with the cycles after, and each key is
            // the GameObject name.
            Assert.Equal("{\"items\":[{\"key\":\"Lights\",\"value\":2},{\"key\":\"Fire\",\"value\":1},{\"key\":\"Snowglobe\",\"value\":1},{\"key\":\"Garland\",\"value\":1},{\"key\":\"Pillows\",\"value\":202}]}", SavedState);

            // Opening the scene again builds new objects that must pick up every saved state
            // during start-up.
            Open("Homebase");
            Assert.True(Object.FindObjectOfType<HomebaseTwinkleLights>().animatedLights.activeSelf);
            Assert.Equal(1f, Object.FindObjectOfType<FireplaceFlicker>().flames.color.a);
            // The snowglobe's restored state is read from its Animator's "NewState" integer.
            Assert.Equal(1, GameObject.Find("Snowglobe").GetComponent<Animator>().GetInteger("NewState"));
            Assert.Equal(new[] { "pillow 0.1", "pillow 1.1" }, Object.FindObjectOfType<EasterEggCycleMultiple>().MultiDecor.Select(d => d.decorSprite.sprite.name));
        }

        [Fact]
        public void DecorChangingAllAtOnceWrapsThePiecesWithFewerOptions()
        {
            var pillows = Engine.Build(() =>
            {
                Engine.RegisterResource("UI/Click_1_18_10", Prefabs.Clip("click"));
                var p = Make<BoxCollider2D>("Pillows").gameObject.AddComponent<EasterEggCycleMultiple>();
                p.ChangeAllAtOnce = true;
                // Three pieces with 3, 2 and 4 options, so each one wraps at a different tap
                // count.
                p.MultiDecor = new[] { 3, 2, 4 }.Select((n, i) => new EasterEggCycleMultiple.Decor
                {
                    decorSprite = Make<SpriteRenderer>("Pillow " + i),
                    decorOptions = Enumerable.Range(0, n).Select(o => new Sprite { name = $"pillow {i}.{o}" }).ToList()
                }).ToList();
                WorldInput().Cycles = new List<GameObject> { p.gameObject };
                return p;
            });
            Engine.RunFrames(1);
            // With ChangeAllAtOnce every tap advances every piece, so after 3 taps each index is 3
            // mod its option count: 3 % 3 = 0, 3 % 2 = 1 and 3 % 4 = 3.
            for (int i = 0; i < 3; i++) Tap(pillows);
            Assert.Equal(new[] { "pillow 0.0", "pillow 1.1", "pillow 2.3" }, pillows.MultiDecor.Select(d => d.decorSprite.sprite.name));
        }

        [Fact]
        public void AGroupSavedAsShownComesBackVisible()
        {
            // The save file is written before the build, so the group's start-up finds "Garland"
            // stored as 1.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Homebase.json"), "{\"items\":[{\"key\":\"Garland\",\"value\":1}]}");
            var group = Engine.Build(() =>
            {
                var g = Make<BoxCollider2D>("Garland").gameObject.AddComponent<EasterEggToggleGroup>();
                // The bulb starts clear, so an alpha of 1 after one frame can only come from the
                // restore.
                Make<SpriteRenderer>("Bulb", g).color = Color.clear;
                WorldInput().Toggles = new List<GameObject> { g.gameObject };
                return g;
            });
            Engine.RunFrames(1);
            Assert.Equal(1f, group.GetComponentInChildren<SpriteRenderer>().color.a);
        }

        [Fact]
        public void TapToPlayEggsPlayTheirAnimationAndTheClockSpinsBackToTheTime()
        {
            // Day 10 at 3 o'clock.
            Day(10, 3);
            Engine.Build(EggRoom);
            Engine.RunFrames(1);
            var clock = Object.FindObjectOfType<EasterEggClock>();
            // Three hours turns the hand 90 degrees clockwise, which Unity's counter-clockwise z
            // angle reports as 360 - 90 = 270.
            Assert.Equal(360f - 90f, clock.hourHand.transform.eulerAngles.z, 1);
            Tap(clock);
            Engine.Tick(0.5f);
            // Half a second after the tap the hand is expected at 90 degrees, partway through its
            // spin.
            Assert.Equal(90f, clock.hourHand.transform.eulerAngles.z, 0);
            Engine.Tick(1.7f);
            // After 2.2 seconds in all, the hand is back at the 270 degrees of the current time.
            Assert.Equal(270f, clock.hourHand.transform.eulerAngles.z, 1);
            Assert.Contains("Transition", clock.GetComponent<Animator>().Triggers);
            // Taps the cat through its transform. A single tap must fire the animator's
            // "Transition" trigger.
            Tap(GameObject.Find("Cat").transform);
            Assert.Contains("Transition", GameObject.Find("Cat").GetComponent<Animator>().Triggers);
        }

        [Fact]
        public void ShufflingTheDecorAsksFirstThenSavesARandomPickForEachCycle()
        {
            var shuffle = Engine.Build(() =>
            {
                EggRoom();
                var r = Make<RandomDecor>("Shuffle");
                // The shuffle is wired to the room's data manager, so its picks are saved into the
                // same file.
                Set(r, "dataManager", Object.FindObjectOfType<InteractiveObjectDataManager>());
                Set(r, "confirmModal", Make<ConfirmModal>("Confirm"));
                return r;
            });
            Engine.RunFrames(1);
            // The first call only asks: the file must still be absent until the modal's confirm
            // callback runs.
            shuffle.ConfirmShuffle();
            var modal = Get<ConfirmModal>(shuffle, "confirmModal");
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Homebase.json")));
            modal.onConfirm();
            // The pattern allows any pick from 1 to 3 in each outer digit with a 0 between, so a
            // random shuffle still matches. The pillows are the only saved entry.
            Assert.Matches("{\"items\":\\[{\"key\":\"Pillows\",\"value\":[1-3]0[1-3]}]}", SavedState);
            shuffle.ConfirmShuffle();
            // After one confirmed shuffle, the next request is expected to set skipModal.
            Assert.True(Get<bool>(shuffle, "skipModal"));
        }

        // ---------- walkers ----------
        static Walker MakeWalker(string name, bool sequenced = false)
        {
            // Deactivated while configured so Walker's start-up sees the values below instead of
            // defaults.
            var w = Make<SpriteRenderer>(name).gameObject;
            w.AddComponent<Animator>();
            w.SetActive(false);
            var walker = w.AddComponent<Walker>();
            (walker.EndPosition, walker.Duration, walker.loopPauseRange, walker.numberOfWalkerStates, walker.Sequencing) = (new Vector3(4, 0, 0), 1f, new Vector2(0.5f, 0.5f), 2, sequenced);
            w.SetActive(true);
            return walker;
        }

        [Fact]
        public void AWalkerCrossesPausesTurnsAndWalksBackAsAnotherCharacter()
        {
            var walker = MakeWalker("Skater");
            var renderer = walker.GetComponent<SpriteRenderer>();
            // Halfway through the one-second walk the walker is at x 2, halfway to 4.
            Engine.Tick(0.5f);
            Assert.Equal(2f, walker.transform.position.x, 1);
            // At 1.05 seconds the walk is done: it sits at x 4, flipped, not playing, with two
            // SwitchWalker triggers fired.
            Engine.Tick(0.55f);
            Assert.Equal(4f, walker.transform.position.x, 3);
            Assert.True(renderer.flipX && !walker.IsPlaying());
            Assert.Equal(new[] { "SwitchWalker", "SwitchWalker" }, walker.myAnimator.Triggers);
            // At 1.45 seconds it is still inside the 0.5-second pause that started at 1.0.
            Engine.Tick(0.4f);
            Assert.Equal(4f, walker.transform.position.x, 3);
            // At 2.65 seconds the return walk, from 1.5 to 2.5, has ended at x 0, unflipped, with
            // one more trigger.
            Engine.Tick(1.2f);
            Assert.Equal(0f, walker.transform.position.x, 3);
            Assert.False(renderer.flipX);
            Assert.Equal(3, walker.myAnimator.Triggers.Count);
        }

        [Fact]
        public void SequencedWalkersWaitAndTheSequencerSendsOneOutAtATime()
        {
            var sequencer = Engine.Build(() =>
            {
                var s = Make<WalkerSequencer>("Riders");
                // Both riders are sequenced, so neither walks on its own and the sequencer picks
                // one.
                s.WalkingPeople = new List<Walker> { MakeWalker("Rider 1", true), MakeWalker("Rider 2", true) };
                s.WalkingPeople.ForEach(w => w.myWalkerSequencer = s);
                return s;
            });
            // At 0.5 seconds exactly one rider is mid-walk.
            Engine.Tick(0.5f);
            Assert.Single(sequencer.WalkingPeople, w => w.IsPlaying());
            // At 1.1 seconds that one-second walk has ended and no rider walks during the pause.
            Engine.Tick(0.6f);
            Assert.DoesNotContain(sequencer.WalkingPeople, w => w.IsPlaying());
            // At 1.7 seconds, after the 0.5-second pause, one rider walks again.
            Engine.Tick(0.6f);
            Assert.Single(sequencer.WalkingPeople, w => w.IsPlaying());
        }

        // ---------- helpers ----------
        [Theory]
        [InlineData(DeviceType.Desktop, 1500, 1000)]
        [InlineData(DeviceType.Handheld, 2400, 1000)]
        public void ScreenAndPlatformHelpersPickWhatTheDeviceShows(DeviceType device, int width, int height)
        {
            // Desktop uses 1500x1000, an aspect of 1.5; Handheld uses 2400x1000, an aspect of 2.4.
            SystemInfo.deviceType = device;
            (Screen.width, Screen.height) = (width, height);
            bool handheld = device == DeviceType.Handheld;
            var (hide, mobileOnly, place, swap) = Engine.Build(() =>
            {
                // The keyboard hint is set to hide on desktop, so it stays active only on
                // handheld.
                var h = Make<HideByPlatform>("Hide On Desktop");
                h.goToAdjust = new List<GameObject> { new GameObject("Keyboard Hint") };
                h.platformToHideOn = HideByPlatform.PlatformHide.Desktop;
                var m = Make<HideOnStartOnDesktop>("Touch Hint");
                var p = Make<AdjustPositionByAspectRatio>("Sign");
                (p.defaultPosition, p.adjustedPosition, p.autoRepositionIfScreenResolutionChanges) = (new Vector3(5, 0, 0), new Vector3(2, 0, 0), true);
                var e = Make<EnableGameObjectByAspectRatio>("Frame");
                (e.enableWhenLessThanThreshold, e.enableWhenGreaterThanThreshold) = (new GameObject("Narrow Frame"), new GameObject("Wide Frame"));
                return (h, m, p, e);
            });
            Engine.RunFrames(1);
            Assert.Equal(handheld, hide.goToAdjust[0].activeSelf);
            // The touch hint hides on desktop at start.
            Assert.Equal(handheld, mobileOnly.gameObject.activeSelf);
            // Exactly 1.5 takes the adjusted position; only wider screens keep the default.
            Assert.Equal(handheld ? 5f : 2f, place.transform.position.x);
            // Only the 2.4 aspect turns on the wide frame.
            Assert.Equal(handheld, swap.enableWhenGreaterThanThreshold.activeSelf);
            (Screen.width, Screen.height) = (1000, 1000);
            // After a square 1.0 aspect, one frame must reposition the sign to x 2 and turn on the
            // narrow frame on both devices.
            Engine.Frame();
            Assert.Equal(2f, place.transform.position.x);
            Assert.True(swap.enableWhenLessThanThreshold.activeSelf);
        }

        [Fact]
        public void TheSledsTakeTurnsOneClipAtATimeWithAPauseBetween()
        {
            var sleds = Engine.Build(() =>
            {
                var s = Make<SledFlashSequencer>("Sleds");
                // A fixed 0.5-second pause between clips, each clip one second long.
                s.loopPauseRange = new Vector2(0.5f, 0.5f);
                for (int i = 0; i < 3; i++) Clip("Sled " + i, s);
                return s;
            });
            var clips = sleds.GetComponentsInChildren<SwfClipController>();
            // At 0.55 seconds, just past the first pause, exactly one sled is playing.
            Engine.Tick(0.55f);
            Assert.Single(clips, c => c.isPlaying);
            // At 1.55 seconds that clip has ended and the next sled waits out its pause.
            Engine.Tick(1f);
            Assert.DoesNotContain(clips, c => c.isPlaying);
            // At 2.05 seconds the next sled plays, again only one at a time.
            Engine.Tick(0.5f);
            Assert.Single(clips, c => c.isPlaying);
            Engine.Tick(1f);
            Assert.DoesNotContain(clips, c => c.isPlaying);
            // Disabling for a second and enabling again must restart the cycle, so one sled plays
            // 0.55 seconds after re-enable.
            sleds.gameObject.SetActive(false);
            Engine.Tick(1f);
            sleds.gameObject.SetActive(true);
            Engine.Tick(0.55f);
            Assert.Single(clips, c => c.isPlaying);
        }

        [Fact]
        public void TheLoadingSoundPlaysWhenTheSceneChanges()
        {
            // Starts in the main scene so going to Homebase is a scene change.
            Open(SceneNavigator.mainScene.sceneName);
            var loading = Make<LoadingSFX>("Loading Sound");
            Set(loading, "sfx", Prefabs.Clip("whoosh"));
            SceneNavigator.GoToHomebase();
            // Exactly one one-shot, the loading clip, must reach the shared SFX player.
            Assert.Equal("whoosh", SFXPlayer.instance.GetComponent<AudioSource>().OneShots.Single().name);
        }

        // ---------- decor by day ----------
        [Theory]
        [InlineData(3, false)]
        [InlineData(4, true)]
        public void DecorShowsFromItsDayOrOnceThatDaysActivityWasVisited(int day, bool visited)
        {
            // Day 3 runs with day 4's activity unvisited; day 4 runs with it visited, per the
            // inline data.
            Day(day);
            if (visited) DateModel.instance.visitedActivity(4);
            var (hidden, shownUntil, tallies, tint) = Engine.Build(() =>
            {
                var h = Make<MainsceneHideUntilDay>("Door Wreath");
                // Every object here uses day 4 as its threshold.
                h.hideUntilDay = 4;
                var s = Make<HomebaseHideUntilDayNoWrapping>("Snowman");
                s.hideUntilDay = 4;
                // With showUntilDayReached set, the snowman shows before day 4 and hides from then
                // on.
                s.showUntilDayReached = true;
                s.Inside = new[] { new GameObject("Hat") };
                var c = Make<HomebaseCalendar>("Calendar");
                // Five tally marks. The expected active count equals the day number, 3 or 4.
                c.Tallymarks = Enumerable.Range(1, 5).Select(i => new GameObject("Tally " + i)).ToArray();
                var t = Make<SpriteRenderer>("Sign").gameObject.AddComponent<TintUntilDay>();
                t.tintUntilDay = 4;
                // The sign starts black so the switch to white shows the tint was lifted.
                t.GetComponent<SpriteRenderer>().color = Color.black;
                return (h, s, c, t);
            });
            Engine.RunFrames(1);
            // The wreath appears only in the visited row of the inline data.
            Assert.Equal(visited, hidden.gameObject.activeSelf);
            Assert.Equal(day < 4, shownUntil.gameObject.activeSelf);
            Assert.Equal(day, tallies.Tallymarks.Count(t => t.activeSelf));
            Assert.Equal(visited, tint.dayReached);
            // The tint is lifted to white only when its day counts as reached.
            Assert.Equal(visited ? Color.white : Color.black, tint.GetComponent<SpriteRenderer>().color);
        }

        // ---------- day and night ----------
        [Fact]
        public void TheSceneIsTintedAndTheSunTurnedByTheTimeOfDay()
        {
            // Day 10 at 18:00, three quarters of the way through the day.
            Day(10, 18);
            var cycle = Engine.Build(() =>
            {
                var c = Make<DayNightCycle>("Day Night");
                // Real time is used, so the cycle follows the overridden clock.
                c.useRealTime = true;
                c.backgroundGradient = new Gradient();
                // A black-to-white gradient makes the background's red channel equal the fraction
                // of the day.
                c.backgroundGradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
                c.backgroundArray = new List<SpriteRenderer> { Make<SpriteRenderer>("Hills") };
                c.SunMoon = new GameObject("Sun and Moon");
                (c.Sun, c.Moon) = (new GameObject("Sun"), new GameObject("Moon"));
                c.Sun.transform.SetParent(c.SunMoon.transform);
                var moon = Make<DateModelMoonPhases>("Moon Sprite");
                moon.gameObject.AddComponent<SpriteRenderer>();
                moon.MoonSprites = Enumerable.Range(0, 8).Select(i => new Sprite { name = "phase " + i }).ToList();
                var sunset = Make<AutoSetSunsetSlider>("Sunset");
                sunset.mSlider = sunset.gameObject.AddComponent<Slider>();
                return c;
            });
            Engine.RunFrames(1);
            // 18 / 24 = 0.75 on the gradient gives a red of 0.75.
            Assert.Equal(0.75f, cycle.backgroundArray[0].color.r, 3);
            // The sun-and-moon pivot turns 0.75 * 360 = 270 degrees.
            Assert.Equal(270f, cycle.SunMoon.transform.eulerAngles.z, 1);
            // The sun is a child of the pivot with no rotation of its own, so its world z must
            // read 0.
            Assert.Equal(0f, cycle.Sun.transform.eulerAngles.z, 1);
            // The sunset slider takes the same 0.75 fraction.
            Assert.Equal(0.75f, Object.FindObjectOfType<AutoSetSunsetSlider>().mSlider.value, 3);
            // 10 December 2026, 18:00, is 0.063 of a cycle past new moon: 0.5 of the 8 frames rounds to frame 1.
            Assert.Equal("phase 1", Object.FindObjectOfType<DateModelMoonPhases>().GetComponent<SpriteRenderer>().sprite.name);
        }

        // ---------- daily prompt ----------
        static DailyPromptCanvas Prompt() => Engine.Build(() =>
        {
            var data = ScriptableObject.CreateInstance<DailyPromptData>();
            data.dailyPrompts = Enumerable.Range(1, 25).Select(d => new DailyPromptDayInfo(new Sprite { name = "day " + d }, "Prompt " + d)).ToList();
            var go = new GameObject("Daily Prompt");
            // Kept inactive while its private fields are wired, so the canvas's start-up logic
            // runs only when activated below.
            go.SetActive(false);
            var p = go.AddComponent<DailyPromptCanvas>();
            Set(p, "dailyPromptData", data);
            Set(p, "dailyPromptModal", new GameObject("Modal"));
            Set(p, "overlay", new GameObject("Overlay"));
            Set(p, "todayDate", Make<TextMeshProUGUI>("Date", p));
            Set(p, "text", Make<TextMeshProUGUI>("Text", p));
            Set(p, "image", Make<Image>("Image", p));
            Set(p, "button", new GameObject("Play"));
            Set(p, "lockedText", new GameObject("Locked"));
            // The upsell prefab is what LearnMoreUpsell instantiates, found later as
            // "Upsell(Clone)".
            Set(p, "UpsellPrefab", Engine.MakePrefab("Upsell"));
            go.SetActive(true);
            return p;
        });

        [Fact]
        public void TodaysPromptShowsOnceADayAfterOnboardingAndIsLockedPastTheFreeDays()
        {
            // Without the onboarding flags, the prompt must not show even on an open day.
            Day(3);
            var prompt = Prompt();
            Assert.False(Get<GameObject>(prompt, "dailyPromptModal").activeSelf);

            // Both onboarding flags set to 1 unlock the prompt.
            PlayerPrefs.SetInt("GENERAL_ONBOARDING", 1);
            PlayerPrefs.SetInt("DAY_1_ONBOARDING", 1);
            prompt = Prompt();
            Assert.True(Get<GameObject>(prompt, "dailyPromptModal").activeSelf && Get<GameObject>(prompt, "overlay").activeSelf);
            // Day 3 shows the date with an ordinal suffix, the third prompt's text and the "day 3"
            // sprite.
            Assert.Equal(("December 3rd", "Prompt 3", "day 3"), (Get<TextMeshProUGUI>(prompt, "todayDate").text, Get<TextMeshProUGUI>(prompt, "text").text, Get<Image>(prompt, "image").sprite.name));
            Assert.True(Get<GameObject>(prompt, "button").activeSelf);
            // A third build on the same day must not show it again.
            Assert.False(Get<GameObject>(Prompt(), "dailyPromptModal").activeSelf);

            Day(4);
            prompt = Prompt();
            Assert.Equal("December 4th", Get<TextMeshProUGUI>(prompt, "todayDate").text);
            // Day 4 shows locked text instead of the play button, so the free days end at day 3.
            Assert.True(Get<GameObject>(prompt, "lockedText").activeSelf);
            Assert.False(Get<GameObject>(prompt, "button").activeSelf);
            prompt.LearnMoreUpsell();
            // Learning more spawns the upsell prefab and closes the prompt's modal.
            Assert.NotNull(GameObject.Find("Upsell(Clone)"));
            Assert.False(Get<GameObject>(prompt, "dailyPromptModal").activeSelf);

            Day(5);
            // Once the day's activity has been visited, the prompt stays closed.
            DateModel.instance.visitedActivity(5);
            Assert.False(Get<GameObject>(Prompt(), "dailyPromptModal").activeSelf);
        }

        // ---------- countdown ----------
        [Fact]
        public void BeforeTheStartDateTheCountdownShowsTheDaysLeftAndGoesAtTheStart()
        {
            // The clock is set three days before the first of the following month.
            DateModel.instance.setOverrides(2026, 11, 28, 9, 0, 0);
            var countdown = Engine.Build(() =>
            {
                var c = Make<PanelCountdown>("Countdown");
                Set(c, "countdownValue", Make<TextMeshProUGUI>("Value", c));
                return c;
            });
            // The count reads 3 right after the build, with no frames run.
            Assert.Equal("3", Get<TextMeshProUGUI>(countdown, "countdownValue").text);
            Assert.True(countdown.gameObject.activeSelf);
            // Moving the clock to the start alone is not enough; the day-change event must be
            // dispatched for the countdown to hide.
            DateModel.instance.setOverrides(2026, 12, 1, 0, 0, 0);
            EventManager.instance.DispatchEvent(DateModel.DAYCHANGEEVENTKEY);
            Assert.False(countdown.gameObject.activeSelf);
        }
    }
}
