/*
 * Drives a music player panel, with Start doing its setup only once. That setup finds a
 * MusicPlayer in the scene, wires the play, previous, next, loop and shuffle controls to it, and
 * subscribes to its load and track-change events. When music loads, the track list is rebuilt from
 * the player's clip names, each button showing a display name looked up in a table read from a
 * Resources text file. The current track's button then gets the selected sprite. After setup the
 * panel is hidden, and OnDestroy removes the event handlers.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class MusicPlayerUIElement : MonoBehaviour
    {
        MusicPlayer musicPlayer;
        public Button playButton, prevButton, nextButton;
        public Toggle loopToggle, shuffleToggle;
        public RectTransform musicTrackListContent;
        public GameObject[] selectors, tabs;
        public GameObject musicControls;
        public MusicPlayerUITrackButton trackButtonPrefab;
        public Sprite defaultSprite, selectedSprite;
        public Sprite playButtonSprite, pauseButtonSprite;

        private Image playButtonImage;
        private Dictionary<string, string> musicTrackNames;

        /// <summary>
        /// Start is public and can be called directly, so this flag keeps the connecting and hiding
        /// from running more than once.
        /// </summary>
        private bool startAlreadyCalled = false;

        public void Start()
        {
            if (startAlreadyCalled)
                return;

            MusicPlayer musicPlayer = GameObject.FindFirstObjectByType<MusicPlayer>();
            if (musicPlayer != null)
            {
                ConnectToMusicPlayer(musicPlayer);
            }
            // Shows the first tab, then hides the whole panel until something activates it.
            SelectTab(0);
            gameObject.SetActive(false);
            startAlreadyCalled = true;
        }

        private void OnDestroy()
        {
            if (musicPlayer != null)
            {
                musicPlayer.OnMusicLoaded -= UpdateTrackListButtons;
                musicPlayer.OnMusicTrackChanged -= HighLightTrackButton;
            }
        }

        /// <summary>
        /// Calling this twice adds every listener twice. The toggles are set after their listeners
        /// are added, so a toggle whose state differs from the player fires its handler and writes
        /// the value to PlayerPrefs.
        /// </summary>
        public void ConnectToMusicPlayer(MusicPlayer musicPlayer)
        {
            this.musicPlayer = musicPlayer;
            LoadMusicTrackNames();

            playButton.onClick.AddListener(TogglePlay);
            prevButton.onClick.AddListener(musicPlayer.Previous);
            nextButton.onClick.AddListener(musicPlayer.Next);
            loopToggle.onValueChanged.AddListener(OnLoopToggle);
            shuffleToggle.onValueChanged.AddListener(OnShuffleToggle);
            loopToggle.isOn = musicPlayer.loop;
            shuffleToggle.isOn = musicPlayer.shuffle;
            musicPlayer.OnMusicLoaded += UpdateTrackListButtons;
            musicPlayer.OnMusicTrackChanged += HighLightTrackButton;
            // Cached for TogglePlayButtonImage, which uses it without a null check.
            playButtonImage = playButton.GetComponent<Image>();
        }

        public void UpdateTrackListButtons()
        {
            UpdateMusicTrackListButtons();
            HighLightTrackButton();
        }

        public void UpdateMusicTrackListButtons()
        {
            HelperChildren.DestroyAllChildren(musicTrackListContent);
            int i = 0;
            foreach (string musicClipName in musicPlayer.musicClipNames)
            {
                // A per-iteration copy is captured so each lambda plays its own track; capturing i
                // would give every button the final count.
                int newTrackIndex = i;
                MusicPlayerUITrackButton newTrackButton = Instantiate(trackButtonPrefab, musicTrackListContent);
                // Throws if the name table is missing or lacks this clip name.
                newTrackButton.title.text = musicTrackNames[musicClipName];
                newTrackButton.button.onClick.AddListener(() => musicPlayer.LoadAndPlay(newTrackIndex));
                i++;
            }
        }

        /// <summary>
        /// Buttons are matched by their displayed title, not by position, so every button showing
        /// the current track's display name gets the selected sprite.
        /// </summary>
        public void HighLightTrackButton()
        {
            string trackName = musicPlayer.musicClipNames[musicPlayer.musicTrack];
            trackName = musicTrackNames[trackName];
            foreach (Transform track in musicTrackListContent)
            {
                MusicPlayerUITrackButton musicButton = track.GetComponent<MusicPlayerUITrackButton>();
                if (musicButton != null)
                {
                    musicButton.background.sprite = (musicButton.title.text == trackName) ? selectedSprite : defaultSprite;
                }
            }
        }

        public void TogglePlay()
        {
            musicPlayer.TogglePlay();
            TogglePlayButtonImage();
        }
        
        public void TogglePlayButtonImage()
        {
            // Read right after TogglePlay, so the pause sprite shows while the source plays and
            // the play sprite otherwise.
            playButtonImage.sprite = musicPlayer.musicSource.isPlaying ? pauseButtonSprite : playButtonSprite;
        }

        public void OnLoopToggle(bool isOn)
        {
            musicPlayer.loop = isOn;
            PlayerPrefs.SetInt("musicLoop", isOn ? 1 : 0);
        }

        public void OnShuffleToggle(bool isOn)
        {
            musicPlayer.shuffle = isOn;
            PlayerPrefs.SetInt("musicShuffle", isOn ? 1 : 0);
        }

        /// <summary>
        /// Activates the selector and tab at index tab and deactivates the rest; tabs needs at
        /// least as many entries as selectors. Tab 1 hides the playback controls and any other
        /// index shows them, e.g. tab 0 shows the first tab plus the controls.
        /// </summary>
        public void SelectTab(int tab)
        {
            for (int i = 0; i < selectors.Length; i++)
            {
                bool isSelected = (i == tab);
                selectors[i].SetActive(isSelected);
                tabs[i].SetActive(isSelected);
            }

            if (tab == 1)
            {
                musicControls.SetActive(false);
            }
            else
            {
                musicControls.SetActive(true);
            }
        }

        /// <summary>
        /// Splits each line at its last '|', using the trimmed text before it as the clip-name key
        /// and the text after as the display name. For example, "a|b|Song" gives key "a|b" and
        /// value "Song". Trim also strips the '\r' left by splitting CRLF text on '\n'. Lines
        /// without '|' are skipped, a repeated key makes Add throw, and a missing asset leaves the
        /// table null.
        /// </summary>
        private void LoadMusicTrackNames()
        {
            TextAsset textAsset = Resources.Load<TextAsset>("musicTrackNames");
            if (textAsset != null)
            {
                string[] lines = textAsset.text.Split('\n');
                musicTrackNames = new Dictionary<string, string>();
                foreach (string line in lines)
                {
                    int lastDivider = line.LastIndexOf('|');
                    if (lastDivider < 0)
                        continue;
                    string key = line.Substring(0, lastDivider).Trim();
                    string value = line.Substring(lastDivider + 1).Trim();
                    musicTrackNames.Add(key, value);
                }
            }
        }
    }
}
