/*
 * Covers three video paths. The first is the day card that a show-video-transition event opens in
 * the main scene. The second is the streamed video scene driven by AVProHelperCanvas and
 * VideoScene. The third is the clip scene run by VideoManager, with SRT captions and a progress
 * bar. Each path has a builder method that wires its objects and fields, often by name through Set
 * or reflection, and keeps the parts that tests inspect in fields. Tests then dispatch events,
 * call the public UI methods and tick game time. They check the active objects, media paths, saved
 * PlayerPrefs values, recorded events and the scene reached.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using RenderHeads.Media.AVProVideo;
using StandIn;
using SubtitltesTool;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Program.Tests
{
    public class VideoTests : AppTest
    {
        /// <summary>
        /// Two cues: the first from 1 to 3 s, the second from 4 to 6.5 s over two lines. Both the
        /// clip tests and the parser test read it.
        /// </summary>
        const string Srt = "1\n00:00:01,000 --> 00:00:03,000\nGood grief!\n\n2\n00:00:04,000 --> 00:00:06,500\nHappy holidays,\nCharlie.\n";

        /// <summary>
        /// Set by DayCard for the day-card tests.
        /// </summary>
        VideoTransitionCanvas canvas;
        GameTransitionModal modal;
        RectTransform overlay;

        /// <summary>The main scene's day card canvas on December 5 (days after the third are paid).</summary>
        void DayCard()
        {
            Hooks();
            DateModel.instance.setOverrides(2026, 12, 5, 12, 0, 0);
            Open(SceneNavigator.mainScene.sceneName);
            var data = ScriptableObject.CreateInstance<GameTransitionModalData>();
            // Twenty-five entries, one per day, indexed from 0. Day 4 is the only video-only
            // entry, and every game entry leads to the Memory scene.
            data.gameTransitionData = Enumerable.Range(1, 25).Select(d => new GameTransitionModalInfo
            {
                headerText = "Day " + d + " game", bodyText = "Play along", sceneName = "Memory",
                buttonOption = d == 4 ? GameTransitionButtonOption.JUST_VIDEO : GameTransitionButtonOption.PLAY_GAME
            }).ToArray();
            Engine.Build(() =>
            {
                canvas = Make<VideoTransitionCanvas>("Video Transition Canvas");
                canvas.gameObject.AddComponent<RectTransform>();
                // The overlay shows whether showing a day took the video or card path; it stays
                // hidden for a locked day.
                Set(canvas, "overlay", overlay = Make<Image>("Overlay", canvas).rectTransform);
                Set(canvas, "screenBlocker", Make<RectTransform>("Blocker", canvas).gameObject);
                // The upsell modal is a prefab, so a locked day shows it as a Clone instance that
                // is found by name.
                Set(canvas, "upsellModal", Engine.MakePrefab("Upsell Modal"));
                modal = Make<GameTransitionModal>("Game Transition Modal", canvas);
                foreach (string f in new[] { "nameText", "infoText", "dayText" }) Set(modal, f, Make<TextMeshProUGUI>(f, modal));
                Set(modal, "thumb", Make<Image>("Thumb", modal));
                Set(modal, "day25Image", Make<Image>("Day 25", modal));
                foreach (string f in new[] { "replayVideoButton", "justReplayVideoButton", "playActivityButton" }) Set(modal, f, Make<TextMeshProUGUI>(f, modal).gameObject);
                Set(modal, "gameInfo", data);
                Set(canvas, "gameTransitionModal", modal);
            });
            Engine.RunFrames(1);
        }

        /// <summary>
        /// Raises the event the canvas listens to, passing the 1-based day and whether the caller
        /// is the video scene.
        /// </summary>
        static void ShowDay(int day, bool inVideoScene = false)
            => EventManager.instance.DispatchEvent(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT, new ShowVideoTransitionModalEvent(day, inVideoScene));
        /// <summary>
        /// Reads the first TextMeshPro text in the named object; with these builders that object is
        /// itself the text.
        /// </summary>
        string Label(string button) => Get<GameObject>(modal, button).GetComponentInChildren<TextMeshProUGUI>().text;

        [Fact]
        public void AnUnvisitedDayPlaysItsVideoAndIsMarkedVisited()
        {
            DayCard();
            ShowDay(2);
            Assert.True(overlay.gameObject.activeSelf);
            Assert.True(ArriveAt("VideoScene"));
            // VisitedActivities is indexed from zero, so day 2 is entry 1, while the saved video
            // index keeps the day number 2.
            Assert.True(DateModel.instance.VisitedActivities[1]);
            Assert.Equal(2, PlayerPrefs.GetInt(SceneNavigator.CURRENT_VIDEO_INDEX_KEY));
        }

        [Fact]
        public void AVisitedDayOpensTheDayCardWithItsGameAndVideo()
        {
            DayCard();
            DateModel.instance.visitedActivity(2);
            ShowDay(2);
            Engine.Tick(2f);
            Assert.True(modal.gameObject.activeSelf);
            Assert.Equal("day 2", Get<TextMeshProUGUI>(modal, "dayText").text);
            Assert.Equal("Day 2 game", Get<TextMeshProUGUI>(modal, "nameText").text);
            // A visited game day offers both the game and the comic, and hides the video-only
            // replay button.
            Assert.Equal(("Play Game", "Play Comic"), (Label("playActivityButton"), Label("replayVideoButton")));
            Assert.False(Get<GameObject>(modal, "justReplayVideoButton").activeSelf);

            // Toggling again hides the card and its overlay once two seconds of game time have
            // passed.
            canvas.ToggleAnimation();
            Engine.Tick(2f);
            Assert.False(modal.gameObject.activeSelf);
            Assert.False(overlay.gameObject.activeSelf);

            modal.GoToGame();
            Assert.True(ArriveAt("Memory"));
        }

        [Fact]
        public void AVideoOnlyDayOffersOnlyTheReplayAndItsVideo()
        {
            DayCard();
            // Unlocks every day so that day 4 is not sent to the upsell, as day 5 is in the next
            // test.
            AccessControl.SetFullCalendarExperienceUnlock();
            DateModel.instance.visitedActivity(4);
            ShowDay(4);
            Assert.True(Get<GameObject>(modal, "justReplayVideoButton").activeSelf);
            Assert.False(Get<GameObject>(modal, "playActivityButton").activeSelf);
            modal.GoToVideo();
            Assert.True(ArriveAt("VideoScene"));
            Assert.Equal(4, PlayerPrefs.GetInt(SceneNavigator.CURRENT_VIDEO_INDEX_KEY));
        }

        [Fact]
        public void ALockedDayShowsTheUpsell()
        {
            DayCard();
            ShowDay(5);
            // A locked day changes nothing else: the overlay stays off and day 5, entry 4, is not
            // marked visited.
            Assert.NotNull(GameObject.Find("Upsell Modal(Clone)"));
            Assert.False(overlay.gameObject.activeSelf);
            Assert.False(DateModel.instance.VisitedActivities[4]);
        }

        [Fact]
        public void AfterItsVideoTheDayCardFadesInAndClosesTheMedia()
        {
            DayCard();
            Listen("CloseMedia");
            DateModel.instance.visitedActivity(1);
            // Coming from the video scene, the replay label reads Replay rather than Play. The
            // card fades in within 1.2 s, and CloseMedia is the only event raised.
            ShowDay(1, inVideoScene: true);
            Assert.Equal("Replay Comic", Label("replayVideoButton"));
            Engine.Tick(1.2f);
            Assert.Equal(1f, modal.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("CloseMedia", Events.Single().name);
        }

        /// <summary>
        /// Set by StreamedVideo for the streamed-video tests.
        /// </summary>
        AVProHelperCanvas helper;
        MediaPlayer player;
        Button returnButton;

        /// <summary>The streamed-video scene, opened on the given day.</summary>
        void StreamedVideo(int day)
        {
            Hooks();
            var data = ScriptableObject.CreateInstance<VideoSceneData>();
            // Twenty-six entries from 0, so a day number indexes the lists directly. Every WebM
            // link is empty, and the return scenes alternate by parity.
            var days = Enumerable.Range(0, 26).ToList();
            data.HLSLinks = days.Select(d => $"https://media.test/day{d}.m3u8").ToList();
            data.MP4Links = days.Select(d => $"https://media.test/day{d}.mp4").ToList();
            data.WebMLinks = days.Select(d => "").ToList();
            data.SRTLinks = days.Select(d => $"https://media.test/day{d}.srt").ToList();
            data.ReturnScenes = days.Select(d => d % 2 == 0 ? "Homebase" : "HomeInterior_Art").ToList();
            data.BackgroundColor = days.Select(d => Color.black).ToList();
            // Chooses the day before the scene is opened; the last test passes -1.
            VideoScene.PrepareVideoScene(day);
            Scene("VideoScene", () =>
            {
                helper = Make<AVProHelperCanvas>("AVPro Helper Canvas");
                helper._mediaPlayer = player = Make<MediaPlayer>("Media Player");
                // Type.GetField with only a name finds public fields only, so these fields must
                // stay public for the builder to reach them.
                foreach (string f in new[] { "GlobalUI", "PreparingVideo", "VideoLoaded", "VideoLoadedOverlay", "SubtitleBG", "SubtitleText" })
                    typeof(AVProHelperCanvas).GetField(f).SetValue(helper, Make<RectTransform>(f, helper).gameObject);
                helper.HLS_Check = Make<Text>("HLS", helper);
                helper.MP4_Check = Make<Text>("MP4", helper);
                helper.WebM_Check = Make<Text>("WebM", helper);
                helper.mainCamera = Make<Camera>("Main Camera");
                var scene = Make<VideoScene>("Video Scene");
                scene.aVProHelperCanvas = helper;
                scene.sceneData = data;
                scene.returnButton = returnButton = Make<Button>("Return", scene);
            });
            Open("VideoScene");
        }

        [Fact]
        public void TheVideoScenePlaysTheDayWithCaptionsAndEndsOnTheDayCard()
        {
            StreamedVideo(2);
            Listen(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT);
            // HLS is the default option, so day 2 loads its .m3u8 link along with the matching
            // .srt captions.
            Assert.Equal("https://media.test/day2.m3u8", player.MediaPath.Path);
            Assert.Equal("https://media.test/day2.srt", player.SubtitlesPath.Path);
            Assert.True(helper.VideoLoaded.activeSelf);
            Assert.False(helper.PreparingVideo.activeSelf);
            Assert.True(helper.HLS_Check.enabled);

            helper.ToggleSubtitles();
            Assert.True(helper.SubtitleText.activeSelf);
            helper.forceVideoPlayerPlay();
            Assert.False(helper.GlobalUI.activeSelf);

            // Finishing playback raises the day-card event for day 2, marked as coming from the
            // video scene, and brings the global UI back.
            player.Finish();
            var shown = (ShowVideoTransitionModalEvent)Events.Last().data;
            Assert.Equal((2, true), (shown.day, shown.inVideoScene));
            Assert.True(helper.GlobalUI.activeSelf);

            helper.restartVideo();
            Assert.True(player.IsPlaying);
            // Day 2 is even, so the return button leads to Homebase.
            Click(returnButton);
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void TheStreamingChoiceIsSavedAndAnEmptyWebMLinkOpensNothing()
        {
            StreamedVideo(3);
            // Switching to MP4 reloads the video: the preparing panel shows at once, and the
            // loaded panel after one frame.
            helper.ChangeStreamingOption("MP4");
            Assert.Equal("https://media.test/day3.mp4", player.MediaPath.Path);
            Assert.True(helper.MP4_Check.enabled && !helper.HLS_Check.enabled);
            Assert.True(helper.PreparingVideo.activeSelf);
            Engine.RunFrames(1);
            Assert.True(helper.VideoLoaded.activeSelf);

            // An empty WebM link is ignored: the stored choice stays MP4 and the media path is
            // unchanged.
            helper.ChangeStreamingOption("WebM");
            Assert.Equal("MP4", PlayerPrefs.GetString("VideoPreferredStreamingOption"));
            Assert.Equal("https://media.test/day3.mp4", player.MediaPath.Path);
            Click(returnButton);
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }

        [Fact]
        public void AStoredWebMChoiceWithAnEmptyLinkPlaysTheHLSLink()
        {
            // A stored WebM choice whose link is empty falls back to the HLS link when the scene
            // opens.
            PlayerPrefs.SetString("VideoPreferredStreamingOption", "WebM");
            StreamedVideo(3);
            Assert.Equal("https://media.test/day3.m3u8", player.MediaPath.Path);
            Assert.True(helper.VideoLoaded.activeSelf);
        }

        [Fact]
        public void WithoutADayTheVideoSceneShowsTheFirst()
        {
            // A negative day makes the scene play day 1.
            StreamedVideo(-1);
            Assert.Equal("https://media.test/day1.m3u8", player.MediaPath.Path);
        }

        VideoManager videos;
        VideoPlayer vp;
        SRTSubtitlePlayer captions;
        Text captionText;

        /// <summary>The video scene that plays an addressable clip with the Unity video player.</summary>
        void ClipVideo()
        {
            // The addressable catalog maps the video key to the clip and poster addresses that
            // VideoManager loads.
            Addressables.Catalog["video"] = new List<string> { "day1-clip", "day1-poster" };
            var srt = new TextAsset(Srt);
            Engine.Build(() =>
            {
                Make<Camera>("Main Camera").tag = "MainCamera";
                videos = Make<VideoManager>("Video Manager");
                videos.videoClipRefs = new[] { new AssetReference("day1-clip") };
                videos.posterSprite = new AssetReference("day1-poster");
                videos.vp = vp = Make<VideoPlayer>("Video Player");
                vp.targetTexture = new RenderTexture(16, 9, 0);
                videos.quadVideoPlayer = vp.gameObject;
                videos.PosterSpriteRenderer = Make<SpriteRenderer>("Poster Sprite");
                videos.posterImage = videos.PosterSpriteRenderer.gameObject;
                videos.LoadingCanvas = Make<Canvas>("Loading");
                videos.LoadingCanvasGroup = videos.LoadingCanvas.gameObject.AddComponent<CanvasGroup>();
                // The same public-field lookup as above, used for the canvases and the button
                // images.
                foreach (string f in new[] { "preVideoCanvas", "videoPlayerCanvasMobile", "videoPlayerCanvasDesktop", "postVideoCanvas" })
                    typeof(VideoManager).GetField(f).SetValue(videos, Make<Canvas>(f));
                videos.videoPlayerParent = Make<RectTransform>("Player UI").gameObject;
                videos.GlobalUIParent = Make<RectTransform>("Global UI").gameObject;
                videos.GlobalUIDesktopCanvasGroup = Make<CanvasGroup>("Desktop UI");
                videos.MobileUIDesktopCanvasGroup = Make<CanvasGroup>("Mobile UI");
                foreach (string f in new[] { "MobilePlayPauseButton", "DesktopPlayPauseButton", "MobileMuteButton", "DesktopMuteButton", "MobileCCButton", "DesktopCCButton" })
                    typeof(VideoManager).GetField(f).SetValue(videos, Make<Image>(f));
                videos.PauseSprite = new Sprite { name = "pause" };
                videos.PlaySprite = new Sprite { name = "play" };
                videos.DesktopCaptionContainer = Make<RectTransform>("Desktop Captions").gameObject;
                videos.MobileCaptionContainer = Make<RectTransform>("Mobile Captions").gameObject;
                // Caption containers start inactive and CaptionToggle shows them, which is why
                // captionText is looked up with includeInactive set to true.
                videos.DesktopCaptionContainer.SetActive(false);
                videos.MobileCaptionContainer.SetActive(false);
                videos.DesktopSRTPlayer = captions = Make<SRTSubtitlePlayer>("Desktop SRT", videos.DesktopCaptionContainer.transform);
                videos.MobileSRTPlayer = Make<SRTSubtitlePlayer>("Mobile SRT", videos.MobileCaptionContainer.transform);
                // Both caption players read the same Srt text through a TextComponentWrapper
                // holding a legacy Text.
                foreach (var p in new[] { captions, videos.MobileSRTPlayer })
                {
                    Set(p, "subtitleFile", srt);
                    var wrapper = Make<TextComponentWrapper>("Text", p);
                    wrapper.gameObject.AddComponent<Text>();
                    Set(p, "textComponent", wrapper);
                }
                captionText = captions.GetComponentInChildren<Text>(true);
            });
            // Runs three frames before handing control to the test.
            Engine.RunFrames(3);
        }

        [Fact]
        public void TheClipPlaysWithCaptionsPausesAndEndsOnThePostVideoCanvas()
        {
            ClipVideo();
            Assert.Equal("day1-poster", videos.PosterSpriteRenderer.sprite.name);
            // By 1.1 s the loading canvas is expected to be gone.
            Engine.Tick(1.1f);
            Assert.False(videos.LoadingCanvas.gameObject.activeSelf);

            videos.CaptionToggle();
            videos.PlayVideo(0);
            Engine.RunFrames(2);
            Assert.True(vp.isPlaying);
            // Worked timing: at about 1.5 s the first cue (1 to 3 s) shows. Two seconds later,
            // near 3.5 s, the gap between cues leaves the text empty.
            Engine.Tick(1.5f);
            Assert.Equal("Good grief!", captionText.text);
            Engine.Tick(2f);
            Assert.Equal("", captionText.text);

            videos.PlayPause();
            Assert.True(vp.isPaused);
            Assert.Equal("play", videos.DesktopPlayPauseButton.sprite.name);
            // Five paused seconds must not advance the clip. One more playing second brings it
            // near 4.5 s, inside the second cue.
            Engine.Tick(5f);
            videos.PlayPause();
            Engine.Tick(1f);
            Assert.Equal("Happy holidays,\nCharlie.", captionText.text);

            // Ten more seconds run past the end, switching to the post-video canvas and hiding the
            // player UI.
            Engine.Tick(10f);
            Assert.True(videos.postVideoCanvas.gameObject.activeSelf);
            Assert.False(videos.videoPlayerParent.activeSelf);
        }

        [Fact]
        public void SkipMuteAndReplay()
        {
            ClipVideo();
            videos.SkipToEnd();
            // Skipping lands 30 frames before the last frame and shows the post-video canvas;
            // replay returns to frame 0 with the player UI back.
            Assert.Equal((long)vp.frameCount - 30, vp.frame);
            Assert.True(videos.postVideoCanvas.gameObject.activeSelf);
            videos.MuteVideo();
            Assert.True(vp.GetDirectAudioMute(0));
            videos.PlayVideoAgain();
            Assert.Equal(0, vp.frame);
            Assert.True(videos.videoPlayerParent.activeSelf);
        }

        [Fact]
        public void TheProgressBarSeeksTheVideoAndItsCaptions()
        {
            ClipVideo();
            var bar = Make<ProgressBar>("Progress");
            bar.vp = vp;
            bar.progress = Make<Image>("Fill", bar);
            bar.progress.rectTransform.sizeDelta = new Vector2(200, 10);
            bar.SRTPlayer = captions;
            captions.Play(0);
            // The press is at x 50 on a fill 200 wide. The test expects frame 225 with captions at
            // 7.5 s, which means 30 frames per second, and a fill of 0.75 one frame later.
            bar.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(50, 0) });
            Assert.Equal(225, vp.frame);
            Assert.Equal(7.5f, captions.CurrentTime, 3);
            Engine.RunFrames(1);
            Assert.Equal(0.75f, bar.progress.fillAmount, 2);
        }

        [Fact]
        public void TheSrtParserReadsTimesAndMultiLineText()
        {
            // Converting to CRLF checks that Windows line endings parse the same way: two parts,
            // the second with id 2 and times 4 to 6.5 s, and its two lines joined by a plain
            // newline.
            var parts = (SubtitlePart[])new SRTParser().ParseString(Srt.Replace("\n", "\r\n"));
            Assert.Equal(2, parts.Length);
            Assert.Equal((4f, 6.5f, 2), (parts[1].StartTime, parts[1].EndTime, parts[1].Id));
            Assert.Equal("Happy holidays,\nCharlie.", parts[1].Text);
        }
    }
}
