/*
 * Turns exported book layout JSON into stored pages, then builds Unity UI objects for those pages
 * on a canvas in the scene. ImportSpread and ImportMultiSpread parse JSON with JsonUtility into
 * the small serializable wrapper classes at the end of the file. AddSpreadToDataModel turns each
 * element array into a BookPageModel with its Page element first, and records every font name it
 * meets in the fonts list. GenerateElements then walks the pages list and alternates pages between
 * a left and a right root. It creates a RectTransform per element and a TextMeshPro component per
 * text element. The text is rebuilt from per-run rich-text fragments, measured against the
 * element's dominant run attributes. ClearPages removes what generation created under those two
 * roots.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;

namespace Advent.Core.Books
{
    /// <summary>
    /// Holds the imported pages together with font and image listings. The import methods fill
    /// pages and fonts, and GenerateElements reads them along with the editor fields below.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "BookDataModel", menuName = "ScriptableObjects/Book Views/Book Data Model")]
    public class BookDataModel : ScriptableObject
    {
        public string bookID;
        /// <summary>
        /// When set, an instance of this prefab is created as a child of every generated text
        /// object.
        /// </summary>
        public Image debugHighlighterPrefab;

        // A book can have (almost) arbitrary pages in it
        [NonReorderable]
        public List<BookPageModel> pages = new List<BookPageModel>();

        // A listing of all the extra fonts loaded in the book
        [NonReorderable]
        public List<FontListings> fonts = new List<FontListings>();

        // A listing of all the images loaded in the book
        [NonReorderable]
        public List<Sprite> images = new List<Sprite>();

        // For the editor
        public string generationCanvasName;
        /// <summary>
        /// This and the next name are looked up under the generation canvas with Transform.Find to
        /// get the left and right parents for generated pages.
        /// </summary>
        public string leftPagePositionName;
        public string rightPagePositionName;
        /// <summary>
        /// Multiplies every element's width, height and x/y position during generation; for
        /// example, 0.5 turns a 200x100 element at (40, 60) into 100x50 at (20, 30).
        /// </summary>
        public float elementScaleFactor = 1f;
        /// <summary>
        /// Selects the single-page JSON shape in ImportMultiSpread and drops the _left/_right
        /// suffix from page IDs and generated page names.
        /// </summary>
        public bool singleSpreadBook = false;

        /// <summary>
        /// Parses one JSON object with left and right element arrays and appends two pages in that
        /// order. The path is used only to derive page IDs, and a null parse result leaves the
        /// model unchanged.
        /// </summary>
        public void ImportSpread(string json, string path = null)
        {
            SpreadInfo info = JsonUtility.FromJson<SpreadInfo>(json);
            if (info == null) return;

            AddSpreadToDataModel(new UniversalPageElement[][] { info.left, info.right }, path);
        }

        public void ImportMultiSpread(string json)
        {
            // JsonUtility cannot parse a top-level JSON array, so the incoming array is wrapped in
            // an object whose "spreads" field matches the list classes; "[{..},{..}]" becomes
            // {"spreads":[{..},{..}]}.
            string pathedJSON = "{\"spreads\":" + json + "}";
            if (!singleSpreadBook)
            {
                MultiSpreadList list = JsonUtility.FromJson<MultiSpreadList>(pathedJSON);
                if (list == null) return;

                foreach (SpreadInfo info in list.spreads)
                {
                    // No path is passed here, so these pages get no pageID, and GenerateElements
                    // later names them Page_{count}.
                    AddSpreadToDataModel(new UniversalPageElement[][] { info.left, info.right });
                }
            }
            else
            {
                // Each entry in this shape carries a single page array, so each one adds one page
                // instead of two.
                SinglePageMultiSpreadList list = JsonUtility.FromJson<SinglePageMultiSpreadList>(pathedJSON);
                if (list == null) return;

                foreach (SinglePageSpreadInfo info in list.spreads)
                {
                    AddSpreadToDataModel(new UniversalPageElement[][] { info.page }, null);
                }
            }
        }

        /// <summary>
        /// Appends one BookPageModel per array, in order. Count records the array's position, so
        /// index 0 is named left and index 1 right.
        /// </summary>
        private void AddSpreadToDataModel(UniversalPageElement[][] spreadElementLists, string path = null)
        {
            int count = 0;
            foreach (UniversalPageElement[] spreadList in spreadElementLists)
            {
                foreach (UniversalPageElement element in spreadList)
                { 
                    // Element types must be set before the FindIndex and the font scan below,
                    // because both of them test elementType.
                    element.SetElementTypeFromSpreadData();
                }

                // Ensure Page is the first element
                int pageElementIdx = System.Array.FindIndex(spreadList, (x) => x.elementType == PageElementType.Page);
                // Swaps the Page element into slot 0 in place, which also reorders the caller's
                // array. If it is already first, the swap changes nothing. GenerateElements
                // depends on the container coming first so that later elements can be parented to
                // it.
                UniversalPageElement tmp = spreadList[0];
                spreadList[0] = spreadList[pageElementIdx];
                spreadList[pageElementIdx] = tmp;

                // Create a new page for this spread
                BookPageModel pageModel = new BookPageModel();
                // Added after the swap, so the stored list keeps the Page-first order.
                pageModel.elements.AddRange(spreadList);

                pages.Add(pageModel);

                // Find fonts
                foreach (UniversalPageElement element in spreadList)
                {
                    if (element.elementType == PageElementType.Text)
                    {
                        if (element.font != null)
                        {
                            // Names are compared after ToUpper, so "Serif" and "SERIF" give one
                            // listing, and the first spelling seen becomes both name and tagName.
                            // The font asset field stays unset here.
                            if (fonts.FindIndex(x => x.name.ToUpper() == element.font.ToUpper()) == -1)
                            {
                                fonts.Add(new FontListings() { name = element.font, tagName = element.font });
                            }
                        }

                        // Run faces are listed as well, so a font used only inside part of a text
                        // still gets an entry.
                        foreach (TextRun run in element.runs)
                        {
                            if (run.textAttrs.face != null)
                            {
                                if (fonts.FindIndex(x => x.name.ToUpper() == run.textAttrs.face.ToUpper()) == -1)
                                {
                                    fonts.Add(new FontListings() { name = run.textAttrs.face, tagName = run.textAttrs.face });
                                }
                            }
                        }
                    }
                }

                // Set page ID from any sufficiently long number in filename
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // Example: a path ending in "spread_0012_v2.json" gives the file name
                    // "spread_0012_v2" and the longest digit run "0012". The first array becomes
                    // "Spread_0012_left" and the second "Spread_0012_right", and leading zeros are
                    // kept because the digits stay a string.
                    string pageNumber = findLongestNumber(Path.GetFileNameWithoutExtension(path));
                    string baseName = "Spread_" + (!string.IsNullOrEmpty(pageNumber) ? pageNumber : "");
                    pageModel.pageID = baseName + (singleSpreadBook ? "" : ((count == 0 ? "_left" : "_right")));
                }

                // Advances whether or not a path was given, so left/right naming always follows
                // array position.
                count++;
            }
        }

        /// <summary>
        /// Scans the characters while building the current run of digits. At each non-digit, that
        /// run replaces the longest one only if strictly longer, so on a tie the earlier run wins.
        /// The final comparison catches a run that ends the string. "a12b345" gives "345", "7x8"
        /// gives "7", and input with no digits gives "". char.IsDigit also accepts non-ASCII
        /// decimal digits.
        /// </summary>
        public static string findLongestNumber(string input)
        {
            string longestString = "";
            string currentString = "";

            foreach (char c in input)
            {
                if (char.IsDigit(c))
                {
                    currentString += c;
                }
                else
                {
                    if (currentString.Length > longestString.Length)
                    {
                        longestString = currentString;
                    }
                    currentString = "";
                }
            }

            return currentString.Length > longestString.Length ? currentString : longestString;
        }

        /// <summary>
        /// Deletes every child of the left and right position roots. It returns silently if the
        /// canvas or either root cannot be found.
        /// </summary>
        public void ClearPages()
        {
            // Find the generation canvas
            Canvas generationCanvas = null;
            // The first canvas returned becomes the fallback. A canvas whose name equals
            // generationCanvasName replaces it and ends the search, so when nothing matches,
            // whichever canvas came first in the returned array is used.
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                if (generationCanvas == null)
                {
                    generationCanvas = canvas;
                }

                if (canvas.gameObject.name == generationCanvasName)
                {
                    generationCanvas = canvas;
                    break;
                }
            }
            if (generationCanvas == null) return;

            // Name the positions
            Transform leftPositionRoot = generationCanvas.transform.Find(leftPagePositionName);
            Transform rightPositionRoot = generationCanvas.transform.Find(rightPagePositionName);
            if (leftPositionRoot == null || rightPositionRoot == null) return;

            // Delete existing...
            List<GameObject> listToDestroy = new List<GameObject>();
            foreach (Transform child in leftPositionRoot.transform)
            {
                listToDestroy.Add(child.gameObject);
            }
            foreach (Transform child in rightPositionRoot.transform)
            {
                listToDestroy.Add(child.gameObject);
            }

            for (int i = 0; i < listToDestroy.Count; i++)
            {
                DestroyImmediate(listToDestroy[i]);
            }
        }

        /// <summary>
        /// Creates a GameObject for every element of every page, parents pages alternately under
        /// the left and right roots, and finally deactivates each page container.
        /// </summary>
        public void GenerateElements()
        {
            // Find the generation canvas
            Canvas generationCanvas = null;
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                if (generationCanvas == null)
                {
                    generationCanvas = canvas;
                }

                if (canvas.gameObject.name == generationCanvasName)
                {
                    generationCanvas = canvas;
                    break;
                }
            }
            if (generationCanvas == null) return;

            // If position names are valid, set alternating spreads in book to their respective positions
            Transform leftPositionRoot = generationCanvas.transform;
            Transform rightPositionRoot = generationCanvas.transform;
            {
                Transform _left = generationCanvas.transform.Find(leftPagePositionName);
                Transform _right = generationCanvas.transform.Find(rightPagePositionName);

                if (_left) leftPositionRoot = _left;
                if (_right) rightPositionRoot = _right;
            }

            int count = 0;
            // Toggle starts true, so page 0 goes left, page 1 right, page 2 left, and so on. This
            // alternation also happens for single-spread books, where only the names drop the
            // suffix.
            bool toggle = true;
            List<GameObject> createdElements = new List<GameObject>();
            foreach (BookPageModel page in pages)
            {
                // ASSUPTION: The first element is the page container

                // Ensure Page is the first element
                List<UniversalPageElement> elementsInThisPage = page.elements;
                int pageElementIdx = elementsInThisPage.FindIndex(x => x.elementType == PageElementType.Page);
                // Repeats the Page-first swap on the stored list in place, so a list reordered
                // after import still starts with its container.
                UniversalPageElement swapElement = elementsInThisPage[0];
                elementsInThisPage[0] = elementsInThisPage[pageElementIdx];
                elementsInThisPage[pageElementIdx] = swapElement;

                // Create it
                RectTransform containerRectTransform = null;

                foreach (UniversalPageElement pageElement in page.elements)
                {
                    // Every element, including the Page itself, gets its own object with a
                    // RectTransform. It starts under the current side root.
                    GameObject gameObject = new GameObject("Page Element", typeof(RectTransform));

                    //
                    // Containment
                    //
                    RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
                    rectTransform.SetParent(toggle ? leftPositionRoot : rightPositionRoot);

                    rectTransform.sizeDelta = new Vector2(pageElement.width, pageElement.height) * elementScaleFactor;
                    // Anchors and pivot sit at the top-left corner (0,1), so the x/y positions set
                    // later are offsets from the parent's top-left corner.
                    rectTransform.anchorMax = rectTransform.anchorMin = rectTransform.pivot = new Vector2(0, 1);
                    rectTransform.anchoredPosition = Vector2.zero;
                    rectTransform.localScale = Vector3.one;

                    //
                    // Each page element
                    //
                    if (pageElement.elementType == PageElementType.Page)
                    {
                        BookPage bookPage = gameObject.AddComponent<BookPage>();
                        bookPage.pageID = page.pageID;
                        bookPage.rectTransform = rectTransform;

                        // Uses pageID when present; otherwise, for example, count 3 with toggle
                        // false gives "Page_3_right", or "Page_3" in a single-spread book.
                        gameObject.name = !string.IsNullOrEmpty(page.pageID) ? 
                                            page.pageID : 
                                            string.Format("Page_{0}{1}", count, (singleSpreadBook ? "" : (toggle ? "_left" : "_right")));

                        // Remembered so that the Text and Image elements that follow on this page
                        // are reparented under it.
                        containerRectTransform = rectTransform;

                        createdElements.Add(containerRectTransform.gameObject);
                    }
                    else
                    {
                        // Only Text and Image elements are reparented and moved to their x/y
                        // position. Any other non-Page type stays at the side root at zero offset.
                        if (pageElement.elementType == PageElementType.Text ||
                            pageElement.elementType == PageElementType.Image)
                        {
                            // If no Page element had come before this one, the container is still
                            // null and the element stays on the side root.
                            if (containerRectTransform != null) rectTransform.SetParent(containerRectTransform);
                            rectTransform.anchoredPosition = new Vector2(pageElement.x, pageElement.y) * elementScaleFactor;
                            rectTransform.localScale = Vector3.one;
                        }

                        if (pageElement.elementType == PageElementType.Text)
                        {
                            gameObject.name = string.Format("Text");

                            TextMeshProUGUI tmp = gameObject.AddComponent<TextMeshProUGUI>();

                            // First pass uses the element-level fields. When runs exist, the text
                            // and most of these settings are replaced further down.
                            tmp.text = ProcessText(pageElement.text);
                            tmp.fontSize = pageElement.size;
                            tmp.alignment = GetAlignment(pageElement.alignment);
                            tmp.font = GetFont(pageElement.font);
                            tmp.wordWrappingRatios = 0;
                            // Size is divided by textScaleHack and scale is then set to it, so per
                            // axis the on-screen footprint stays the same. For example, 200x100
                            // with a hack of 2 becomes 100x50 drawn at scale 2.
                            rectTransform.sizeDelta /= pageElement.textScaleHack;
                            rectTransform.localScale = pageElement.textScaleHack;

                            if (debugHighlighterPrefab)
                            {
                                Instantiate(debugHighlighterPrefab, gameObject.transform);
                            }

                            // Flags are OR-ed into fontStyle, so bold and italic can both apply.
                            if (pageElement.bold)
                            {
                                tmp.fontStyle |= FontStyles.Bold;
                            }
                            if (pageElement.italic)
                            {
                                tmp.fontStyle |= FontStyles.Italic;
                            }

                            // Do character-level detection of things
                            if (pageElement.runs != null && pageElement.runs.Length != 0)
                            {
                                // Most common size

                                float? mostCommonSize = GetMostCommonFloatInRuns_CharWeighted(pageElement, "size");
                                // The size that covers the most non-whitespace characters
                                // overrides the element's own size. This writes back into the
                                // stored page data, and GenerateStringFromTextRun later measures
                                // each run against these dominant values, so runs that match them
                                // get no extra tags.
                                if (mostCommonSize.HasValue)
                                {
                                    pageElement.size = mostCommonSize.Value;
                                    tmp.fontSize = pageElement.size;
                                }

                                // Face is chosen by the same character weighting. GetFont falls
                                // back to the TMP default asset when no listing with an asset
                                // matches.
                                string mostCommonFace = GetMostCommonStringInRuns_CharWeighted(pageElement, "face");
                                if (!string.IsNullOrEmpty(mostCommonFace))
                                {
                                    pageElement.font = mostCommonFace;
                                    tmp.font = GetFont(pageElement.font);
                                }

                                // Most common color
                                string mostCommonColor = GetMostCommonStringInRuns(pageElement, "fillColor");
                                // Color counts runs rather than characters. When the string does
                                // not parse, the TMP color is left alone, but pageElement.color is
                                // still replaced, so runs with other colors still get color tags.
                                if (!string.IsNullOrEmpty(mostCommonColor))
                                {
                                    pageElement.color = mostCommonColor;
                                    Color color;
                                    if (ColorUtility.TryParseHtmlString(pageElement.color, out color))
                                    {
                                        tmp.color = color;
                                    }
                                }

                                // If there's 100% solitariness of italic being on
                                // Know that, because of the way InDesign handles it, we can only tell this indirectly
                                // If we get any even 1 unit we have it in effect, so skip empty runs when checking
                                bool? italic;
                                // Italic is set element-wide only when every non-whitespace run
                                // agrees and the value is true. In any other case the element flag
                                // is left as it was and runs are tagged one by one.
                                if (GetIdenticalFieldInRuns(pageElement, "italic", out italic) && italic.HasValue && italic.Value)
                                {
                                    pageElement.italic = true;
                                    tmp.fontStyle |= FontStyles.Italic;
                                }

                                // 100% solitariness of bold being ON
                                bool? bold;
                                if (GetIdenticalFieldInRuns(pageElement, "bold", out bold) && bold.HasValue && bold.Value)
                                {
                                    pageElement.bold = true;
                                    tmp.fontStyle |= FontStyles.Bold;
                                }

                                // Most common "alignment"
                                string mostCommonAlignment = GetMostCommonStringInRuns_CharWeighted(pageElement, "alignment");
                                if (!string.IsNullOrEmpty(mostCommonAlignment))
                                {
                                    pageElement.alignment = mostCommonAlignment;
                                    tmp.alignment = GetAlignment(mostCommonAlignment);
                                }

                                // Most common "lineSpacing"

                                // Find the most common line spacing
                                float mostCommonLineSpacing = FindMostCommonLineSpacing(pageElement);
                                // Converts the dominant run spacing and expresses it as a
                                // percentage of the font size; if the conversion gives 30 and
                                // fontSize is 20, the result is 150. It is stored on both the
                                // element and TMP, and serves as the baseline that run fragments
                                // are compared against.
                                float elementLineSpacingInSpacingUnits = SpacingToPixels(mostCommonLineSpacing) * 100f / tmp.fontSize;

                                pageElement.lineSpacing = tmp.lineSpacing = elementLineSpacingInSpacingUnits;

                                // Kerning switched off in every non-empty run
                                bool? autoKern;
                                // Kerning is only switched off, and only when all non-empty runs
                                // have autoKern false. Otherwise the TMP default stays.
                                if (GetIdenticalFieldInRuns(pageElement, "autoKern", out autoKern) && autoKern.HasValue && !autoKern.Value)
                                {
                                    tmp.enableKerning = autoKern.Value;
                                }

                                // Construct
                                tmp.text = string.Empty;
                                // These three trackers carry which align, line-height and cspace
                                // tag is open from one run to the next. Starting at the element's
                                // own values, and 0 for char spacing, means no such tag is open
                                // yet.
                                float lastCharSpacing = 0f;
                                float lastLineSpacing = pageElement.lineSpacing;
                                TextAlignmentOptions lastAlignment = GetAlignment(pageElement.alignment);
                                foreach (TextRun run in pageElement.runs)
                                {
                                    tmp.text += GenerateStringFromTextRun(pageElement, run, ref lastCharSpacing, ref lastLineSpacing, ref lastAlignment);
                                }
                            }
                        }
                        else if (pageElement.elementType == PageElementType.Image)
                        {
                            // The object is named after the element's name so images can be told
                            // apart in the hierarchy.
                            gameObject.name = "Image (" + pageElement.name + ")";

                            Image image = gameObject.AddComponent<Image>();
                        }
                    }
                }

                // Both advance once per page, not once per element.
                count++;
                toggle = !toggle;
            }

            // Only page containers are in this list. Deactivating them also hides their text and
            // image children, which stay active themselves.
            foreach (GameObject obj in createdElements)
            {
                obj.SetActive(false);
            }

            Debug.Log("Page Generation Complete!");
        }

        //
        // Given a run and a key, check if any non empty run in them is different from the other ones
        // If so, return null, to indicate that the value is different
        // If not, return the found value in all the runs, because there are no different ones
        //
        private string CheckForDistinctStringInRuns(UniversalPageElement elementData, string key)
        {
            string retVal = "";
            foreach (var run in elementData.runs)
            {
                // Fields are read by reflection using the key, so the key must exactly match a
                // public field name on the textAttrs type. The cast must also match that field's
                // type, otherwise the cast throws.
                string str = (string)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                if (retVal == "") retVal = str;
                else
                {
                    if (retVal != str)
                    {
                        // Different!
                        return null;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The first run's value is kept, and any run that differs makes the method return null. If
        /// all runs agree, that value is returned, and no runs at all also gives null. Values are
        /// compared exactly, with no tolerance.
        /// </summary>
        private float? CheckForDistinctFloatInRuns(UniversalPageElement elementData, string key)
        {
            float? retVal = null;
            foreach (var run in elementData.runs)
            {
                float str = (float)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                if (retVal == null) retVal = str;
                else
                {
                    if (retVal != str)
                    {
                        // Different!
                        return null;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Counts how many runs carry each value, then keeps the value with the highest count.
        /// Sizes 12, 12, 14 give 12. On a tie, whichever key the dictionary enumerates first is
        /// kept, and an empty run list gives null.
        /// </summary>
        private float? GetMostCommonFloatInRuns(UniversalPageElement elementData, string key)
        {
            Dictionary<float, int> _commonFloats = new Dictionary<float, int>();
            foreach (var run in elementData.runs)
            {
                float str = (float)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                if (_commonFloats.ContainsKey(str))
                {
                    ++_commonFloats[str];
                }
                else
                {
                    _commonFloats[str] = 1;
                }
            }

            //
            // Find the most common
            //
            float? retVal = null;
            foreach (float str in _commonFloats.Keys)
            {
                if (retVal == null)
                {
                    retVal = str;
                }
                else
                {
                    if (_commonFloats[str] > _commonFloats[(float)retVal])
                    {
                        retVal = str;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same run counting for string fields. A run whose field is null would be used as a
        /// dictionary key, and Dictionary throws ArgumentNullException for null keys.
        /// </summary>
        private string GetMostCommonStringInRuns(UniversalPageElement elementData, string key)
        {
            Dictionary<string, int> _commonStrings = new Dictionary<string, int>();
            foreach (var run in elementData.runs)
            {
                string str = (string)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                if (_commonStrings.ContainsKey(str))
                {
                    ++_commonStrings[str];
                }
                else
                {
                    _commonStrings[str] = 1;
                }
            }

            //
            // Find the most common
            //
            string retVal = null;
            foreach (string str in _commonStrings.Keys)
            {
                if (retVal == null)
                {
                    retVal = str;
                }
                else
                {
                    if (_commonStrings[str] > _commonStrings[retVal])
                    {
                        retVal = str;
                    }
                }
            }

            return retVal;
        }

        // Count characters, and use them to weigh which is the most common
        private float? GetMostCommonFloatInRuns_CharWeighted(UniversalPageElement elementData, string key)
        {
            // Runs "Hello" at 12 and " a b c" at 14 weigh 5 and 3, so 12 wins even though each
            // appears in one run. A whitespace-only run adds an entry with weight 0, and if every
            // weight is 0 the first enumerated key is returned.
            Dictionary<float, int> _commonFloats = new Dictionary<float, int>();
            foreach (var run in elementData.runs)
            {
                float str = (float)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                if (_commonFloats.ContainsKey(str))
                {
                    // Every run weighs its non-whitespace character count.
                    _commonFloats[str] += run.characters.Count(c => !char.IsWhiteSpace(c));
                }
                else
                {
                    _commonFloats[str] = run.characters.Count(c => !char.IsWhiteSpace(c));
                }
            }

            //
            // Find the most common
            //
            float? retVal = null;
            foreach (float str in _commonFloats.Keys)
            {
                if (retVal == null)
                {
                    retVal = str;
                }
                else
                {
                    if (_commonFloats[str] > _commonFloats[(float)retVal])
                    {
                        retVal = str;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// String form of the character-weighted count, used for face and alignment. Ties keep the
        /// key enumerated first.
        /// </summary>
        private string GetMostCommonStringInRuns_CharWeighted(UniversalPageElement elementData, string key)
        {
            Dictionary<string, int> _commonStrings = new Dictionary<string, int>();
            foreach (var run in elementData.runs)
            {
                string str = (string)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                if (_commonStrings.ContainsKey(str))
                {
                    _commonStrings[str] += run.characters.Count(c => !char.IsWhiteSpace(c));
                }
                else
                {
                    _commonStrings[str] = run.characters.Count(c => !char.IsWhiteSpace(c));
                }
            }

            //
            // Find the most common
            //
            string retVal = null;
            foreach (string str in _commonStrings.Keys)
            {
                if (retVal == null)
                {
                    retVal = str;
                }
                else
                {
                    if (_commonStrings[str] > _commonStrings[retVal])
                    {
                        retVal = str;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Skips whitespace-only runs. It returns null when no run is left, the shared value when
        /// all agree, and false as soon as one run differs, so false can mean either a mismatch or
        /// that all runs are false.
        /// </summary>
        private bool? GetIdenticalBoolInNonEmptyRuns(UniversalPageElement elementData, string key)
        {
            bool? retVal = null;
            foreach (var run in elementData.runs)
            {
                if (!string.IsNullOrWhiteSpace(run.characters))
                {
                    bool str = (bool)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                    if (retVal == null) retVal = str;
                    if (retVal != str)
                    {
                        // Different!
                        return false;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The first run not skipped sets detectedValue. The first mismatch by T's Equals clears it
        /// and returns false. True is also returned when every run was skipped, with detectedValue
        /// still null, which is why callers check HasValue as well as the result.
        /// </summary>
        private bool GetIdenticalFieldInRuns<T>(UniversalPageElement elementData, string key, out T? detectedValue, bool skipEmptyRuns = true) where T : struct
        {
            detectedValue = null;
            foreach (var run in elementData.runs)
            {
                if (skipEmptyRuns && string.IsNullOrWhiteSpace(run.characters))
                {
                    continue;
                }

                T currentRun = (T)run.textAttrs.GetType().GetField(key).GetValue(run.textAttrs);
                if (detectedValue == null)
                {
                    detectedValue = currentRun;
                }

                if (!detectedValue.Value.Equals(currentRun))
                {
                    detectedValue = null;
                    return false;
                }
            }

            return true;
        }

        //
        // Lines also don't do partials, in that the next lower line spacing wins for lines, as opposed to char spacing
        // ^^ for all intents and purposes, just treat it as the same
        //
        // So, we just go with the most common line spacing in this case
        //
        private float FindMostCommonLineSpacing(UniversalPageElement elementData)
        {
            Dictionary<float, int> lineSpacingDict = new Dictionary<float, int>();

            // Find the most common lineSpacing by counting all of them
            foreach (TextRun run in elementData.runs)
            {
                // Weight counts every character except '\r', spaces included, unlike the other
                // weighted helpers, which ignore all whitespace.
                float loopLineSpacingInPixels = run.textAttrs.lineSpacing;
                int charWeight = run.characters.Count(x => x != '\r');
                
                if (!lineSpacingDict.ContainsKey(loopLineSpacingInPixels))
                {
                    lineSpacingDict[loopLineSpacingInPixels] = charWeight;
                    continue;
                }

                lineSpacingDict[loopLineSpacingInPixels] += charWeight;
            }

            // First() throws on an empty dictionary. The only caller reaches this after checking
            // that runs is non-empty. The strict > keeps the earlier key on a tie.
            float mostCommonlineSpacing = lineSpacingDict.Keys.First();
            foreach (float _lineSpacing in lineSpacingDict.Keys)
            {
                if (lineSpacingDict[_lineSpacing] > lineSpacingDict[mostCommonlineSpacing])
                {
                    mostCommonlineSpacing = _lineSpacing;
                }
            }

            return mostCommonlineSpacing;
        }

        private float SpacingToPixels(float spacing)
        {
            // Divides by a fixed factor. The line-height conversions below all go through this
            // method, so they stay consistent with each other.
            return spacing / 0.083645836f;
        }

        /// <summary>
        /// Builds the rich-text fragment for one run. It wraps inline tags for attributes that
        /// differ from the element's dominant ones, then prepends align, line-height and cspace
        /// open or close tags based on the ref trackers, which it updates for the next run. Because
        /// each step prepends, cspace ends up leftmost, then line-height, then align, then the run
        /// text.
        /// </summary>
        private string GenerateStringFromTextRun(
            UniversalPageElement elementData,
            TextRun run,
            ref float lastCharSpacing,
            ref float lastLineSpacing,
            ref TextAlignmentOptions lastAlignment)
        {
            // Replace CR with LF
            string str = ProcessText(run.characters);

            // Trim removes only spaces and no-break spaces, so a run of "\n" or " \n " counts as a
            // marker but "\n\n" does not. Markers return early and never touch the alignment,
            // line-height or cspace trackers.
            bool isMarker = str.Trim(new char[] { ' ', '\u00A0' }) == "\n";
            if (isMarker)
            {
                // Because marker spacing might follow their own line spacing rules, including it will break things badly
                // Skip it if it's close enough to the element LS

                // Use the run line spacing for these cases...
                float runLineSpacingInPixels = run.textAttrs.lineSpacing;
                float markerLineSpacingInSpacingUnits = SpacingToPixels(runLineSpacingInPixels) * 100f / elementData.size;
                // A marker stays a bare newline when its spacing is zero or within 0.001 of the
                // element spacing. Otherwise it becomes an explicit px line-height that adds
                // ascent, descent and the converted spacing, scaled by textScaleHack.y.
                if (runLineSpacingInPixels != 0 && Mathf.Abs(markerLineSpacingInSpacingUnits - elementData.lineSpacing) > 0.001f)
                {
                    float extraLineSpacing = (run.textAttrs.ascent + run.textAttrs.descent + SpacingToPixels(runLineSpacingInPixels)) * elementData.textScaleHack.y;
                    str = $"<line-height={extraLineSpacing}px>\n</line-height>"; // ignore alignment here, because an empty line doesn't really care
                }

                return str;
            }

            // It is not a marker, mess with formatting
            if (!string.IsNullOrWhiteSpace(str))
            {
                // Inline tags apply only to runs with visible text. Bold and italic are added only
                // when the element is not already bold or italic, since the element-wide fontStyle
                // covers those. Wrapping order puts b innermost, then i, size, font, color, and
                // sup or sub outermost.
                if (run.textAttrs.bold && !elementData.bold)
                {
                    str = "<b>" + str + "</b>";
                }

                if (run.textAttrs.italic && !elementData.italic)
                {
                    str = "<i>" + str + "</i>";
                }

                if (run.textAttrs.size != elementData.size)
                {
                    str = string.Format("<size={0}>{1}</size>", run.textAttrs.size, str);
                }

                if (run.textAttrs.face != elementData.font)
                {
                    // The tag uses the listing's tagName when a listing with an asset matches, and
                    // the raw face name otherwise.
                    string fontFamilyName = GetFontTagname(run.textAttrs.face);
                    str = "<font=\"" + fontFamilyName + "\">" + str + "</font>";
                }

                if (run.textAttrs.fillColor != elementData.color)
                {
                    str = "<color=" + run.textAttrs.fillColor + ">" + str + "</color>";
                }

                // Detect superscript or subscript
                if (run.textAttrs.characterPosition == "superscript")
                {
                    str = "<sup>" + str + "</sup>";
                }
                if (run.textAttrs.characterPosition == "subscript")
                {
                    str = "<sub>" + str + "</sub>";
                }
            }

            //
            // Alignment, lineSpacing, and charSpacing
            //

            TextAlignmentOptions elementAlignment = GetAlignment(elementData.alignment);
            // Alignments are compared after mapping to the TMP enum, so "justify" and any unknown
            // string count as equal, because both map to TopJustified.
            TextAlignmentOptions runAlignment = GetAlignment(run.textAttrs.alignment);
            string runAlignmentStr = GetAlignmentStringForTag(run.textAttrs.alignment);

            //
            // Base, recessed, complex cases
            //
            if (lastAlignment != elementAlignment && runAlignment != lastAlignment && runAlignment != elementAlignment)
            {
                // Closing a partial partial partial?
                // Close the last one, open a new one
                str = $"</align><align={runAlignmentStr}>" + str;
                lastAlignment = runAlignment;
            }

            // Basic second and third cases
            if (lastAlignment != elementAlignment && runAlignment == elementAlignment)
            {
                // Closing a partial to return to normal
                str = $"</align>" + str;
                lastAlignment = elementAlignment;
            }
            if (lastAlignment == elementAlignment && runAlignment != elementAlignment)
            {
                // Opening a partial
                str = $"<align={runAlignmentStr}>" + str;
                lastAlignment = runAlignment;
            }

            //
            // Line spc
            //
            float elementLineSpacing = elementData.lineSpacing;
            // Run spacing is put into the same percentage-of-size units as elementData.lineSpacing
            // so the two can be compared.
            float runLineSpacingInSpacingUnits = SpacingToPixels(run.textAttrs.lineSpacing) * 100f / elementData.size;

            // The tag value takes ascent plus descent minus the converted spacing, scaled by
            // textScaleHack.y, and is written without the px unit used for markers.
            float extraLineHeight = (run.textAttrs.ascent + run.textAttrs.descent - SpacingToPixels(run.textAttrs.lineSpacing)) * elementData.textScaleHack.y;

            //
            // Base, recessed, complex cases
            //
            if (lastLineSpacing != elementLineSpacing && 
                !Equal(lastLineSpacing, runLineSpacingInSpacingUnits) && 
                !Equal(runLineSpacingInSpacingUnits, elementLineSpacing))
            {
                // Closing a partial partial partial?
                // Close the last one, open a new one
                str = $"</line-height><line-height={extraLineHeight}>{str}";
                lastLineSpacing = runLineSpacingInSpacingUnits;
            }

            // Basic second and third cases
            if (lastLineSpacing != elementLineSpacing && runLineSpacingInSpacingUnits == elementLineSpacing)
            {
                // Closing a partial to return to normal
                str = $"</line-height>" + str;
                lastLineSpacing = elementLineSpacing;
            }
            if (lastLineSpacing == elementLineSpacing && !Equal(runLineSpacingInSpacingUnits, elementLineSpacing))
            {
                // Opening a partial
                str = $"<line-height={extraLineHeight}>{str}";
                lastLineSpacing = runLineSpacingInSpacingUnits;
            }

            //
            // Char spc
            //

            //
            // Basic cases
            //
            if (lastCharSpacing != 0 && run.textAttrs.characterSpacing != lastCharSpacing && run.textAttrs.characterSpacing != 0)
            {
                // Closing a partial partial partial?
                // Close the last one, open a new one
                str = $"</cspace><cspace={run.textAttrs.characterSpacing}>{str}";
                lastCharSpacing = run.textAttrs.characterSpacing;
            }

            if (lastCharSpacing != 0 && run.textAttrs.characterSpacing == 0)
            {
                // Closing a partial to return to normal
                str = $"</cspace>" + str;
                lastCharSpacing = 0;
            }

            if (lastCharSpacing == 0 && run.textAttrs.characterSpacing != 0)
            {
                // Opening a partial
                str = $"<cspace={run.textAttrs.characterSpacing}>{str}";
                lastCharSpacing = run.textAttrs.characterSpacing;
            }

            return str;
        }

        private bool Equal(float a, float b)
        {
            // Absolute tolerance of 0.001, so 150.0004 and 150 count as equal.
            return Mathf.Abs(a - b) < 0.001f;
        }

        private TextAlignmentOptions GetAlignment(string alignment)
        {
            // A null or unmatched string falls to the default, TopJustified. "center" maps to
            // Center, which is also vertically centered, while the other options are top-aligned.
            switch (alignment)
            {
                case "center":
                    return TextAlignmentOptions.Center;
                case "left":
                    return TextAlignmentOptions.TopLeft;
                case "right":
                    return TextAlignmentOptions.TopRight;
                case "justify":
                    return TextAlignmentOptions.TopJustified;
                default:
                    return TextAlignmentOptions.TopJustified;
            }
        }

        private string GetAlignmentStringForTag(string alignment)
        {
            // "justify" and every unmatched value produce "justified" for the align tag.
            switch (alignment)
            {
                case "center":
                    return "center";
                case "left":
                    return "left";
                case "right":
                    return "right";
                default:
                    return "justified";
            }

        }

        private TMP_FontAsset GetFont(string fontName)
        {
            // Lookup is case-insensitive. A listing with a matching name but no asset is passed
            // over and the search continues. Null, whitespace or unmatched names give
            // TMP_Settings.defaultFontAsset.
            if (!string.IsNullOrWhiteSpace(fontName))
            {
                foreach (var font in fonts)
                {
                    if (font.name.ToUpper() == fontName.ToUpper())
                    {
                        if (font.font != null)
                        {
                            return font.font;
                        }
                    }
                }
            }

            return TMP_Settings.defaultFontAsset;
        }

        private string GetFontTagname(string fontName)
        {
            // Same lookup as GetFont but returns the listing's tagName, falling back to the name
            // it was given.
            if (!string.IsNullOrWhiteSpace(fontName))
            {
                foreach (var font in fonts)
                {
                    if (font.name.ToUpper() == fontName.ToUpper())
                    {
                        if (font.font != null)
                        {
                            return font.tagName;
                        }
                    }
                }
            }

            return fontName;
        }

        // Replace CR with LF
        private string ProcessText(string text)
        {
            // Each CR becomes LF, so a CRLF pair becomes two line breaks. A null text throws here.
            return text.Replace('\r', '\n');
        }
    }

    /// <summary>
    /// One font known to the book. name is matched case-insensitively, tagName is what font tags
    /// use, and font is the TMP asset, which import leaves unset.
    /// </summary>
    [System.Serializable]
    public class FontListings
    {
        public string name;
        public string tagName;
        public TMP_FontAsset font;
    }

    /// <summary>
    /// A page's elements with the Page container first. pageID stays empty for pages imported
    /// without a path.
    /// </summary>
    [System.Serializable]
    public class BookPageModel
    {
        public string pageID;
        [NonReorderable]
        public List<UniversalPageElement> elements = new List<UniversalPageElement>();
    }

    /// <summary>
    /// Matches a JSON object with left and right element arrays; JsonUtility fills fields by
    /// matching these names to JSON keys.
    /// </summary>
    [System.Serializable]
    public class SpreadInfo
    {
        public UniversalPageElement[] left;
        public UniversalPageElement[] right;
    }

    /// <summary>
    /// Wrapper that makes a top-level array parseable: the "spreads" key added in ImportMultiSpread
    /// fills this field.
    /// </summary>
    [System.Serializable]
    public class MultiSpreadList
    {
        public SpreadInfo[] spreads;
    }

    /// <summary>
    /// One page of a single-spread book, read from the "page" key.
    /// </summary>
    [System.Serializable]
    public class SinglePageSpreadInfo
    {
        public UniversalPageElement[] page;
    }

    /// <summary>
    /// Wrapper for the single-page shape, filled from the same added "spreads" key.
    /// </summary>
    [System.Serializable]
    public class SinglePageMultiSpreadList
    {
        public SinglePageSpreadInfo[] spreads;
    }
}
