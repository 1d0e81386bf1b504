/*
 * Tests that a book data model turns exported spread JSON into pages, elements and fonts, builds
 * page objects under the left and right anchors of a canvas it finds by name, and removes them
 * again on clear. Every test shares the fixture made in the constructor: a second canvas with
 * another name, the generator canvas with its two page anchors, and a model whose name fields
 * point at them. The Page and Run helpers build the JSON by string concatenation, so each test
 * spells out only the fields it checks.
 */
using System;
using System.Linq;
using Advent.Core.Books;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class BookGenerationTests : AppTest
    {
        /// <summary>
        /// ScriptableObject types are created through CreateInstance, not with new.
        /// </summary>
        readonly BookDataModel model = ScriptableObject.CreateInstance<BookDataModel>();
        readonly Transform left, right;

        /// <summary>The generation canvas with its two page anchors, and the data model naming them.</summary>
        public BookGenerationTests()
        {
            // A canvas with a different name comes first, so generation has to pick the canvas
            // whose name matches generationCanvasName; the anchors lookups below only succeed
            // under that one.
            Make<Canvas>("Other Canvas");
            var canvas = Make<Canvas>("Book Generator");
            left = Make<RectTransform>("Left Page", canvas);
            right = Make<RectTransform>("Right Page", canvas);
            model.generationCanvasName = "Book Generator";
            model.leftPagePositionName = "Left Page";
            model.rightPagePositionName = "Right Page";
        }

        /// <summary>
        /// Builds a side's page container element; the optional extra text is spliced in after the
        /// height value, so it has to start with a comma.
        /// </summary>
        static string Page(string extra = "") => "{\"type\":\"page\",\"width\":960,\"height\":1080" + extra + "}";

        /// <summary>
        /// Builds one text run; the interpolated string doubles its braces to emit literal JSON
        /// braces, characters go in as given so callers write JSON escapes such as \\r themselves,
        /// and extra attributes (each starting with a comma) land inside textAttrs.
        /// </summary>
        static string Run(string characters, float size, string face, string extra = "")
            => $"{{\"characters\":\"{characters}\",\"textAttrs\":{{\"size\":{size},\"face\":\"{face}\",\"fillColor\":\"#000000\",\"alignment\":\"left\"{extra}}}}}";

        [Fact]
        public void AnExportedSpreadImportsAsTwoPagesAndGeneratesTheirElements()
        {
            // The C# text \\r becomes the JSON escape for a carriage return, which the generated
            // text has to show as a newline.
            string json = "{\"left\":[{\"type\":\"text\",\"x\":10,\"y\":-20,\"width\":200,\"height\":50,\"text\":\"Dear\\rSanta\","
                + "\"font\":\"Serif\",\"size\":12,\"alignment\":\"center\",\"bold\":true,\"runs\":[]}," + Page() + "],"
                + "\"right\":[" + Page() + ",{\"type\":\"image\",\"name\":\"sleigh.png\",\"x\":5,\"y\":-5,\"width\":100,\"height\":80}]}";
            // The path gives the page IDs: spread_0012_v2.json yields Spread_0012_left and
            // Spread_0012_right, with the prefix capitalised and the version suffix dropped.
            model.ImportSpread(json, "Exports/spread_0012_v2.json");
            Assert.Equal(new[] { "Spread_0012_left", "Spread_0012_right" }, model.pages.Select(p => p.pageID));
            // The left side lists its text before its page container, yet the container comes out
            // as the first element.
            Assert.Equal(PageElementType.Page, model.pages[0].elements[0].elementType);
            // Fonts are gathered per name, so the one text element adds just Serif.
            Assert.Equal("Serif", model.fonts.Single().name);

            model.GenerateElements();
            var leftPage = left.Find("Spread_0012_left");
            Assert.False(leftPage.gameObject.activeSelf);
            Assert.Equal("Spread_0012_left", leftPage.GetComponent<BookPage>().pageID);
            var text = leftPage.Find("Text").GetComponent<TextMeshProUGUI>();
            Assert.Equal("Dear\nSanta", text.text);
            // The element's size, centre alignment and bold flag map to TextMeshPro's font size,
            // TextAlignmentOptions.Center and FontStyles.Bold.
            Assert.Equal((12f, TextAlignmentOptions.Center, FontStyles.Bold), (text.fontSize, text.alignment, text.fontStyle));
            Assert.Equal(new Vector2(10, -20), ((RectTransform)text.transform).anchoredPosition);
            // Image objects are named after their source file, and this path shows the right page
            // was parented under the right anchor.
            var image = right.Find("Spread_0012_right/Image (sleigh.png)").GetComponent<Image>();
            Assert.Equal(new Vector2(100, 80), ((RectTransform)image.transform).sizeDelta);
            Assert.Contains("Page Generation Complete!", Engine.Log);
        }

        [Fact]
        public void TextRunsTakeTheMostCommonFormatForTheElementAndTagTheRest()
        {
            // Two Serif size 10 runs (the second a lone carriage return), then a bold Serif run
            // and an italic Sans run, both at size 20.
            string runs = string.Join(",", Run("Ho ho ho, merry", 10, "Serif"), Run("\\r", 10, "Serif"),
                Run("ab", 20, "Serif", ",\"bold\":true"), Run("cd", 20, "Sans", ",\"italic\":true"));
            // The element's own size 20 and font Sans give way to the format chosen from the runs.
            model.ImportSpread("{\"left\":[" + Page() + ",{\"type\":\"text\",\"width\":300,\"height\":100,\"text\":\"x\",\"size\":20,"
                + "\"font\":\"Sans\",\"runs\":[" + runs + "]}],\"right\":[" + Page() + "]}");
            model.GenerateElements();

            var text = left.Find("Page_0_left/Text").GetComponent<TextMeshProUGUI>();
            // By characters, size 10 (12 of them) outweighs size 20 (4), though it has fewer runs.
            Assert.Equal(10f, text.fontSize);
            // The runs' left alignment becomes TopLeft.
            Assert.Equal(TextAlignmentOptions.TopLeft, text.alignment);
            Assert.Equal(FontStyles.Normal, text.fontStyle);
            Assert.False(text.enableKerning);
            // Runs in the chosen format go in bare, the carriage return becomes a newline, the
            // others are wrapped in size, bold or italic tags, and the run in another face also
            // gets a font tag around those.
            Assert.Equal("Ho ho ho, merry\n<size=20><b>ab</b></size><font=\"Sans\"><size=20><i>cd</i></size></font>", text.text);
            // Both run faces are collected; sorting makes the check independent of the order they
            // were added.
            Assert.Equal(new[] { "Sans", "Serif" }, model.fonts.Select(f => f.name).OrderBy(n => n));
        }

        [Fact]
        public void MultiSpreadImportsAlternateSidesNameUnlabelledPagesAndClearRemovesThem()
        {
            string spread = "{\"left\":[" + Page() + "],\"right\":[" + Page() + "]}";
            // Pages are numbered across the whole import, so the second spread's sides become
            // Page_2_left and Page_3_right; with no file path the ID prefix is Page.
            model.ImportMultiSpread("[" + spread + "," + spread + "]");
            model.GenerateElements();
            Assert.Equal(new[] { "Page_0_left", "Page_2_left" }, left.Cast<Transform>().Select(t => t.name));
            Assert.Equal(new[] { "Page_1_right", "Page_3_right" }, right.Cast<Transform>().Select(t => t.name));

            model.ClearPages();
            Assert.Empty(left.Cast<Transform>());
            Assert.Empty(right.Cast<Transform>());

            // A fresh model with singleSpreadBook set reads each spread's single page array keyed
            // page, so two spreads give two pages.
            var single = ScriptableObject.CreateInstance<BookDataModel>();
            single.singleSpreadBook = true;
            single.ImportMultiSpread("[{\"page\":[" + Page() + "]},{\"page\":[" + Page() + "]}]");
            Assert.Equal(2, single.pages.Count);

            // A spread side without its page container cannot be imported.
            Assert.Throws<IndexOutOfRangeException>(() => model.ImportSpread("{\"left\":[{\"type\":\"text\",\"text\":\"x\",\"runs\":[]}],\"right\":[]}"));
        }
    }
}
