using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

namespace Advent.Core
{

    /// <summary>
    /// A simple script to create a configurable resolution option in a UI drop down menu.
    /// Populates a TMP Drop down component provided with options based on the screen resolutions supported by the display.
    /// </summary>
    public class ResolutionSettings : MonoBehaviour
    {
        public TMP_Dropdown dropdown;
        public TMP_Dropdown fullscreenDropdown;
        public TextMeshProUGUI screenModeTitle;
        public TextMeshProUGUI screenModeText;

        /// <summary>
        /// Entries are compared as strings made by GetAspectRatio, so each must use the form it
        /// returns, e.g. "16:10" and not "8:5".
        /// </summary>
        public static string[] supportedAspectRatios = { "4:3", "5:4", "8:5", "16:9", "16:10", "21:9" };
        public static int minWidthResolution = 800;
        List<Resolution> supportedResolutions;
        List<TMP_Dropdown.OptionData> dropdownData;
        Resolution currentPickedRes;
        float currentAR;
        bool isFullScreen;
        
        /// <summary>
        /// Sets the currently selected resolution to the passed value.
        /// Adds a listener to the <see cref="TMP_Dropdown.onValueChanged"/> event to update the resolution when changed.
        /// </summary>
        void Awake()
        {
            // Starts from the live screen state so the dropdowns begin on the mode and size
            // already in use.
            isFullScreen = Screen.fullScreen;
            currentPickedRes.width = Screen.width;
            currentPickedRes.height = Screen.height;
            supportedResolutions = pickAcceptableResList();
            updateDropdownList(supportedResolutions);
            
            // The listeners are added after the first fill, so setting dropdown.value during that
            // fill does not call SelectNewResolution.
            dropdown.onValueChanged.AddListener(SelectNewResolution);
            fullscreenDropdown.onValueChanged.AddListener(SelectNewScreeMode);
            
            // Index 0 of the screen mode dropdown means fullscreen and any other index means
            // windowed, as in SelectNewScreeMode. Changing the value here can fire the listener
            // added above.
            if (isFullScreen)
            {
                fullscreenDropdown.value = 0;
                return;
            }
            fullscreenDropdown.value = 1;
        }
        
        /// Stick any resolution that fits in the supported format into a list.
        /// Reports the highest resolution corresponding to the ratio and all identical resolutions from this given aspect ratio as preferred.
        /// Gets a list of the resolutions with all unsupported formats.
        public static List<Resolution> pickAcceptableResList()
        {
            List<Resolution> list = new List<Resolution>();
            // Refresh rates are dropped so that one width and height offered at several rates
            // becomes a single entry through Distinct.
            Resolution[] distinctSortedResolutions = Screen.resolutions
                                                                 .Select(resolution => new Resolution { width = resolution.width, height = resolution.height }) // Normalize refreshRateRatio
                                                                 .Distinct()
                                                                 .ToArray()
                                                                 .Where((resolution) => resolution.width >= minWidthResolution).ToArray();
            // Takes the last entry as the largest, which relies on Screen.resolutions being listed
            // from smallest to largest.
            Resolution largestResolution = distinctSortedResolutions[distinctSortedResolutions.Length - 1];
            string largestResAspectRatioStr = GetAspectRatio(largestResolution.width, largestResolution.height);

            foreach (Resolution res in distinctSortedResolutions)
            {

                string aspectRatioStr = GetAspectRatio(res.width, res.height);
                // A resolution is kept if its ratio is listed in supportedAspectRatios or matches
                // the ratio of the largest resolution, so the display's own shape is always
                // offered.
                if (largestResAspectRatioStr == aspectRatioStr || System.Array.IndexOf(supportedAspectRatios, aspectRatioStr) != -1)
                {
                    list.Add(res);
                }
            }
            // Reversed so index 0 is the largest size. fullscreenResUpdate and the index 1
            // fallbacks depend on this order.
            list.Reverse();
            return list;
        }

        /// Iterate all the supported resolutions into the dropdown data in an accessible format.
        /// Set the current resolution value in the drop down options.
        private void updateDropdownList(List<Resolution> supported)
        {
            dropdown.ClearOptions();

            // Stays 0, the largest size, when the current size is not in the list.
            int indexOfInitResDrop = 0;
            dropdownData = new List<TMP_Dropdown.OptionData>();
            for (int i = 0; i < supported.Count; i++)
            {

                dropdownData.Add(new TMP_Dropdown.OptionData { text = string.Format("{0}x{1}", supported[i].width, supported[i].height) });

                if (currentPickedRes.width == supported[i].width && currentPickedRes.height == supported[i].height)
                { 
                    indexOfInitResDrop = i; 
                }
            }

            dropdown.AddOptions(dropdownData);
            // Assigning value fires onValueChanged when the value changes.
            dropdown.value = indexOfInitResDrop;
        }

        private void fullscreenResUpdate()
        {
            // Fullscreen always takes index 0, the largest acceptable resolution.
            SelectNewResolution(0);
        }

        private void windowedResUpdate()
        {
            // Falls back to the second-largest resolution, or the only one when a single size is
            // offered, when no windowed size has been saved.
            int fallbackIndex = supportedResolutions.Count > 1 ? 1 : 0;
            int windowedWidth = PlayerPrefs.GetInt("Windowed_size_width", supportedResolutions[fallbackIndex].width);
            int windowedHeight = PlayerPrefs.GetInt("Windowed_size_height", supportedResolutions[fallbackIndex].height);
            
            for (int i = 0; i < supportedResolutions.Count; i++)
            {
                if (supportedResolutions[i].width == windowedWidth && supportedResolutions[i].height == windowedHeight)
                {
                    SelectNewResolution(i);
                    return;
                }
            }
            // A saved size that is no longer offered falls back to the same fallback index.
            SelectNewResolution(fallbackIndex);
        }

        /// <summary>
        /// Sets the current saved resolution match the given option.
        /// </summary>
        /// <param name="option">The index for the new saved resolution.</param>
        public void SelectNewResolution(int option)
        {
            // Indexes outside the list are ignored.
            if (option < 0 || option >= supportedResolutions.Count) { return;}

            currentPickedRes = supportedResolutions[option];

            // Only windowed picks are saved, so a fullscreen pick never overwrites the stored
            // window size.
            if (!isFullScreen) {
                PlayerPrefs.SetInt("Windowed_size_width", currentPickedRes.width);
                PlayerPrefs.SetInt("Windowed_size_height", currentPickedRes.height);
            }

            // Requests a refresh rate of 60 along with the size.
            Screen.SetResolution(currentPickedRes.width,
                currentPickedRes.height,
                isFullScreen,  60);
        }
        
        /// <summary>
        /// Sets the screen mode to fullscreen.
        /// </summary>
        public void ToggleFullScreen()
        {
            // Does nothing when already fullscreen, so picking the same mode again does not reset
            // the resolution.
            if(!isFullScreen)
            {
                isFullScreen = true;
                Screen.fullScreen = true;
                supportedResolutions = pickAcceptableResList();
                fullscreenResUpdate();
                // The dropdown is refilled after the new size is applied, so its selection matches
                // currentPickedRes.
                updateDropdownList(supportedResolutions);
            }
        }

        /// <summary>
        /// Sets the screen mode to windowed.
        /// </summary>
        public void ToggleWindowed()
        {
            if (isFullScreen)
            {
                isFullScreen = false;
                Screen.fullScreen = false;
                supportedResolutions = pickAcceptableResList();
                windowedResUpdate();
                // Refilled after windowedResUpdate so the selection shows the restored window
                // size.
                updateDropdownList(supportedResolutions);
            }
        }

        public void SelectNewScreeMode(int option)
        {
            if (option == 0)
            {
                ToggleFullScreen();
                if (screenModeTitle != null)
                {
                    screenModeTitle.text = "Fullscreen Mode";
                }
                if (screenModeText != null)
                {
                    screenModeText.text = "The application is currently in fullscreen mode for an immersive experience. Switch to windowed mode by selecting that option above.";
                }
            }
            else
            {
                ToggleWindowed();
                if (screenModeTitle != null)
                {
                    screenModeTitle.text = "Windowed Mode";
                }
                if (screenModeText != null)
                {
                    screenModeText.text = "The application is currently in windowed mode, allowing you to move the application. Switch to fullscreen mode by selecting that option above.";
                }
            }
        }

        /// <summary>
        /// Example: 1920x1080 has a gcd of 120, giving "16:9"; 1680x1050 has a gcd of 210, giving
        /// 8:5, which is reported as "16:10".
        /// </summary>
        public static string GetAspectRatio(int width, int height)
        {
            int gcd = greatestCommonDenominator(width, height);
            int x = width / gcd;
            int y = height / gcd;
            // special case for 1680x1050 (i.e. 16:10)
            if (x == 8 && y == 5)
            {
                x = 16;
                y = 10;
            }
            return (x + ":" + y);
        }

        private static int greatestCommonDenominator(int a, int b)
        {
            // Euclid's algorithm, which returns the greatest common divisor. Example: (1920, 1080)
            // reduces through 840, 240 and 120 and returns 120.
            return (a == 0) ? b : greatestCommonDenominator(b % a, a);
        }

        private static int lowestCommonDenominator(int a, int b)
        {
            // The least common multiple. a * b is computed in int before the division.
            return a * b / greatestCommonDenominator(a, b);
        }

        public void Refresh()
        {
            supportedResolutions = pickAcceptableResList();
            // In fullscreen the current size is kept. In windowed mode the saved window size is
            // restored.
            if(!isFullScreen)
                windowedResUpdate();

            updateDropdownList(supportedResolutions);
        }
        
        public void OnEnable()
        {
            // Rebuilt on every enable so the list follows the display in use.
            supportedResolutions = pickAcceptableResList();
            updateDropdownList(supportedResolutions);
        }
    }
}
