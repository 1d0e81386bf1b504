/*
 * Tests the music player and the sound-effect paths. The constructor sets the mixer's
 * scripted-volume parameter to 1, fills the Music catalog with four clips in scrambled order,
 * registers a music player prefab built by MusicPrefab, and limits the SFX player's interruptable
 * pool to 2. OpenPlayer clicks the scene's music button so the player is made and its playlist
 * loads. Press clicks a button and then gives the chosen clip two frames to load. The click-sound
 * tests inspect one-shots on the SFX player's shared source and the clips playing on its pooled
 * sources.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class AudioTests : AppTest
    {
        /// <summary>
        /// This is the mixer parameter that the fades move. It starts at 1 in the constructor, so a
        /// fade-out has a full range to cover.
        /// </summary>
        const string Fade = "MusicPlayerScriptedVolumeControl";
        readonly AudioMixer mixer = new AudioMixer();
        readonly Sprite selected = new Sprite(), play = new Sprite(), pause = new Sprite();
        /// <summary>
        /// Clips with a length of 0.5 s; the no-overlap test clicks at 0, 0.3 and 0.6 s so that its
        /// clicks fall on both sides of the end of ding.
        /// </summary>
        readonly AudioClip ding = new AudioClip { name = "ding", length = 0.5f };

        public AudioTests()
        {
            mixer.SetFloat(Fade, 1);
            // The catalog order is scrambled on purpose. The player is expected to sort the clips,
            // so 01_DeckTheHalls plays first and the track titles are listed in 01 to 04 order.
            Addressables.Catalog["Music"] = new List<string> { "03_SilentNight", "01_DeckTheHalls", "04_WeWishYouAMerryChristmas", "02_JingleBells" };
            Engine.RegisterResource("Prefabs/Music Player", Engine.MakePrefab("Music Player", MusicPrefab));
            // The pool size is set on the loaded SFX Player resource. The interruptable test later
            // sees the pool grow to three sources once a third sound needs one.
            Set(Resources.Load<SFXPlayer>("Prefabs/SFX Player"), "interruptableSFXPoolSize", 2);
        }

        /// <summary>
        /// Fills the prefab with a MusicPlayer and its UI, wiring every field they read: the mixer,
        /// a label that points at the Music catalog entry, the overlay, the transport buttons, the
        /// loop and shuffle toggles, the sprites, and a track-button prefab that the UI copies
        /// under musicTrackListContent for each track.
        /// </summary>
        void MusicPrefab(GameObject go)
        {
            var player = go.AddComponent<MusicPlayer>();
            player.musicSource = go.GetComponent<AudioSource>();
            player.audioMixer = mixer;
            Set(player, "musicAddressableLabel", new AssetLabelReference { labelString = "Music" });
            player.overlay = new GameObject("Overlay");
            player.overlay.transform.SetParent(go.transform);
            var ui = Make<MusicPlayerUIElement>("UI", player);
            player.musicPlayerUI = ui.gameObject;
            ui.playButton = Make<Button>("Play", ui);
            ui.playButton.gameObject.AddComponent<Image>();
            ui.prevButton = Make<Button>("Previous", ui);
            ui.nextButton = Make<Button>("Next", ui);
            ui.loopToggle = Make<Toggle>("Loop", ui);
            ui.shuffleToggle = Make<Toggle>("Shuffle", ui);
            ui.musicTrackListContent = Make<RectTransform>("Tracks", ui);
            ui.selectors = new[] { new GameObject("Selector 0"), new GameObject("Selector 1") };
            ui.tabs = new[] { new GameObject("Tab 0"), new GameObject("Tab 1") };
            ui.musicControls = new GameObject("Controls");
            ui.selectedSprite = selected;
            ui.defaultSprite = new Sprite();
            ui.playButtonSprite = play;
            ui.pauseButtonSprite = pause;
            // Each track button gets a Button to pick the track, a background Image whose sprite
            // switches to selectedSprite for the playing track, and a title text.
            ui.trackButtonPrefab = Engine.MakePrefab("Track", t =>
            {
                var b = t.AddComponent<MusicPlayerUITrackButton>();
                b.button = t.AddComponent<Button>();
                b.background = t.AddComponent<Image>();
                b.title = Make<TextMeshProUGUI>("Title", b);
            }).GetComponent<MusicPlayerUITrackButton>();
        }

        /// <summary>The scene's music button, clicked: the player is made from its prefab and its playlist loads.</summary>
        static (MusicPlayer player, MusicPlayerUIElement ui) OpenPlayer()
        {
            // Three frames give the player time to be made from its prefab and to load its
            // playlist before the returned pair is read.
            var button = Engine.Build(() => Make<Button>("Music Button"));
            button.onClick.AddListener(button.gameObject.AddComponent<MusicPlayerButton>().onClick);
            Click(button);
            Engine.RunFrames(3);
            return (MusicPlayer.instance, MusicPlayer.instance.musicPlayerUI.GetComponent<MusicPlayerUIElement>());
        }

        /// <summary>Clicks and lets the chosen clip load.</summary>
        static void Press(Button button) { Click(button); Engine.RunFrames(2); }
        /// <summary>
        /// Returns the playing clip's name, or null while paused or stopped, so a test can compare
        /// track names directly.
        /// </summary>
        static string Playing(MusicPlayer p) => p.musicSource.isPlaying ? p.musicSource.clip.name : null;
        static List<MusicPlayerUITrackButton> Tracks(MusicPlayerUIElement ui) => ui.musicTrackListContent.GetComponentsInChildren<MusicPlayerUITrackButton>().ToList();

        [Fact]
        public void MusicButtonOpensThePlayerThatListsThePlaylistPlaysItAndSkips()
        {
            var (player, ui) = OpenPlayer();

            Assert.True(ui.gameObject.activeSelf);
            Assert.True(player.overlay.activeSelf);
            Assert.Equal(new[] { "Deck the Halls", "Jingle Bells", "Silent Night", "We Wish You a Merry Christmas" }, Tracks(ui).Select(t => t.title.text));
            Assert.Equal("01_DeckTheHalls", Playing(player));
            Assert.Same(selected, Tracks(ui)[0].background.sprite);

            Press(ui.nextButton);
            Assert.Equal("02_JingleBells", Playing(player));
            Assert.Same(selected, Tracks(ui)[1].background.sprite);
            // Starting at track 1, one Click and one Press step back twice: first to track 0, then
            // wrapping to the last track, 04.
            Click(ui.prevButton);
            Press(ui.prevButton);
            Assert.Equal("04_WeWishYouAMerryChristmas", Playing(player));

            // The play button toggles pause. While paused, the button shows the play sprite and
            // nothing plays; the second click resumes the same track and shows the pause sprite.
            Click(ui.playButton);
            Assert.True(player.isPaused);
            Assert.Same(play, ui.playButton.GetComponent<Image>().sprite);
            Assert.Null(Playing(player));
            Click(ui.playButton);
            Assert.Equal("04_WeWishYouAMerryChristmas", Playing(player));
            Assert.Same(pause, ui.playButton.GetComponent<Image>().sprite);

            // Clicking the third listed track, index 2 in sorted order, plays Silent Night.
            Press(Tracks(ui)[2].button);
            Assert.Equal("03_SilentNight", Playing(player));
        }

        [Fact]
        public void AFinishedTrackGivesWayToTheNextAndTheLastToTheFirstUnlessPaused()
        {
            var (player, ui) = OpenPlayer();
            // Three nexts reach the last track. Each 1 s tick followed by two frames ends the
            // current track and loads the next, so playback wraps from the last track to track 0
            // and then moves on to track 1.
            for (int i = 0; i < 3; i++) Press(ui.nextButton);
            Assert.Equal("04_WeWishYouAMerryChristmas", Playing(player));
            Engine.Tick(1f);
            Engine.RunFrames(2);
            Assert.Equal("01_DeckTheHalls", Playing(player));
            Assert.Equal(0, player.musicTrack);
            Engine.Tick(1f);
            Engine.RunFrames(2);
            Assert.Equal("02_JingleBells", Playing(player));

            // Once paused on track 1, a 2 s tick neither advances the track index nor resumes
            // playback.
            Click(ui.playButton);
            Engine.Tick(2f);
            Assert.Equal(1, player.musicTrack);
            Assert.Null(Playing(player));
        }

        [Fact]
        public void LoopAndShuffleAreSavedAndRestoredAndLoopRepeatsTheTrack()
        {
            // A saved shuffle value of 1 is restored on open into both the player and its toggle,
            // while loop stays off. With shuffle on, each next is expected to change the track.
            PlayerPrefs.SetInt("musicShuffle", 1);
            var (player, ui) = OpenPlayer();
            Assert.True(player.shuffle && ui.shuffleToggle.isOn);
            Assert.False(player.loop || ui.loopToggle.isOn);
            for (int i = 0; i < 3; i++)
            {
                string before = Playing(player);
                Press(ui.nextButton);
                Assert.NotEqual(before, Playing(player));
            }

            // OnPointerClick(null) flips each toggle, and the new states are saved as musicLoop 1
            // and musicShuffle 0.
            ui.loopToggle.OnPointerClick(null);
            ui.shuffleToggle.OnPointerClick(null);
            Assert.Equal(1, PlayerPrefs.GetInt("musicLoop"));
            Assert.Equal(0, PlayerPrefs.GetInt("musicShuffle"));
            string track = Playing(player);
            // With loop on, a next, a finished clip and a previous all keep the same track
            // playing.
            Press(ui.nextButton);
            Assert.Equal(track, Playing(player));
            Engine.Tick(1.2f);
            Engine.RunFrames(2);
            Assert.Equal(track, Playing(player));
            Press(ui.prevButton);
            Assert.Equal(track, Playing(player));
        }

        [Fact]
        public void MusicFadesOutAndInOnTheMixersScriptedVolume()
        {
            OpenPlayer();
            // A 1 s fade-out leaves the parameter near 0.5 halfway through and at exactly 0 after
            // 1.1 s. A 0.5 s fade-in then returns it to 1 within 0.6 s.
            MusicPlayer.FadeOutMusicPlayerVolume(1f);
            Engine.Tick(0.5f);
            mixer.GetFloat(Fade, out float half);
            Assert.InRange(half, 0.4f, 0.6f);
            Engine.Tick(0.6f);
            mixer.GetFloat(Fade, out float off);
            Assert.Equal(0f, off);
            MusicPlayer.FadeInMusicPlayerVolume(0.5f);
            Engine.Tick(0.6f);
            mixer.GetFloat(Fade, out float on);
            Assert.Equal(1f, on);
        }

        [Fact]
        public void AFadeThatMakesThePlayerLetsItsPlaylistLoadAndPlay()
        {
            // No player exists before this fade. The fade is expected to make one, whose playlist
            // then loads and starts from the first track.
            MusicPlayer.FadeOutMusicPlayerVolume(0.1f);
            Engine.RunFrames(3);
            Assert.Equal("01_DeckTheHalls", Playing(MusicPlayer.instance));
        }

        [Fact]
        public void LogoutStopsTheMusicAndClosesThePanelAndLoginResumes()
        {
            var (player, ui) = OpenPlayer();
            // Logout hides the panel and the overlay and stops the music. Two seconds later
            // nothing has started on its own, and a login restarts playback from the first track.
            EventManager.instance.DispatchEvent("onLogoutSuccessful");
            Assert.False(ui.gameObject.activeSelf || player.overlay.activeSelf);
            Assert.Null(Playing(player));
            Engine.Tick(2f);
            Assert.Null(Playing(player));
            EventManager.instance.DispatchEvent("onLoginSuccessful");
            Assert.Equal("01_DeckTheHalls", Playing(player));
        }

        /// <summary>
        /// Adds an OnClickSound with the given clip and play mode to a new button. The Click
        /// overload below clicks that button.
        /// </summary>
        static OnClickSound ClickSound(string name, AudioClip clip, OnClickSound.OnClickEventType type)
        {
            var sound = Make<Button>(name).gameObject.AddComponent<OnClickSound>();
            sound.m_Clip = clip;
            sound.OnClickType = type;
            return sound;
        }
        static void Click(OnClickSound sound) => Click(sound.GetComponent<Button>());
        /// <summary>
        /// SfxSource is the shared source for one-shots. Pool holds every other AudioSource under
        /// the SFX player, which are the sources used for interruptable sounds.
        /// </summary>
        static AudioSource SfxSource => Get<AudioSource>(SFXPlayer.instance, "sfxSource");
        static List<AudioSource> Pool => SFXPlayer.instance.transform.GetComponentsInChildren<AudioSource>().Where(s => s != SfxSource).ToList();

        [Fact]
        public void ClickAndEasterEggSoundsPlayAsOneShotsOnTheSfxPlayer()
        {
            // This button has a resource path and no clip, so its ding has to come from
            // Sounds/Ding. A PlayMySound bell listens on the same click.
            Engine.RegisterResource("Sounds/Ding", ding);
            var bell = new AudioClip { name = "bell" };
            var (sound, eggSound) = Engine.Build(() =>
            {
                var s = ClickSound("Button", null, OnClickSound.OnClickEventType.OnClick);
                s.ClipResourceFilePath = "Sounds/Ding";
                var mine = s.gameObject.AddComponent<PlayMySound>();
                mine.mySound = bell;
                s.GetComponent<Button>().onClick.AddListener(mine.playSound);
                var egg = Make<PlayMySoundOnClick>("Egg");
                egg.mySound = ding;
                return (s, egg);
            });
            Engine.RunFrames(1);
            Click(sound);
            eggSound.playEE();
            // The expected order is the bell, then the button's ding, then the easter egg's ding;
            // all three are one-shots on the shared source.
            Assert.Equal(new[] { "bell", "ding", "ding" }, SfxSource.OneShots.Select(c => c.name));
        }

        [Fact]
        public void NoOverlapSoundsWaitForTheirClipToEnd()
        {
            var sound = Engine.Build(() => ClickSound("Button", ding, OnClickSound.OnClickEventType.OnClickNoOverlap));
            Engine.RunFrames(1);
            // Because ding lasts 0.5 s, the click at 0.3 s is dropped and the click at 0.6 s
            // plays, which gives two one-shots.
            Click(sound);
            Engine.Tick(0.3f);
            Click(sound);
            Assert.Single(SfxSource.OneShots);
            Engine.Tick(0.3f);
            Click(sound);
            Assert.Equal(2, SfxSource.OneShots.Count);
        }

        [Fact]
        public void InterruptableSoundsRestartOnTheirOwnPooledSource()
        {
            var (a, b) = Engine.Build(() => (ClickSound("A", ding, OnClickSound.OnClickEventType.OnClickInterruptable),
                                              ClickSound("B", ding, OnClickSound.OnClickEventType.OnClickInterruptable)));
            Engine.RunFrames(1);
            // After one frame the pool holds two sources, matching the size set in the
            // constructor.
            Assert.Equal(2, Pool.Count);
            // Clicking a twice, 0.3 s apart, restarts it on the same source, so only one source
            // plays. Then b and a direct chime each need a source of their own, three play at
            // once, and the pool has grown past 2.
            Click(a);
            Engine.Tick(0.3f);
            Click(a);
            Engine.Tick(0.3f);
            Assert.Single(Pool, s => s.isPlaying);
            Click(b);
            SFXPlayer.instance.PlaySFXInterruptable(new AudioClip { name = "chime" });
            Assert.Equal(3, Pool.Count(s => s.isPlaying));
            Assert.Contains(Pool, s => s.clip.name == "chime");

            // After 1.2 s every clip has ended. Playing a, b and ding again reuses the three
            // existing sources, so the pool stays at 3.
            Engine.Tick(1.2f);
            Assert.DoesNotContain(Pool, s => s.isPlaying);
            Click(a);
            Click(b);
            SFXPlayer.instance.PlaySFXInterruptable(ding);
            Assert.Equal(3, Pool.Count(s => s.isPlaying));
            Assert.Equal(3, Pool.Count);
        }
    }
}
