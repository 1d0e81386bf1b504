/*
 * Changes a BookDataModel in place in four passes over its pages. It measures the offset between
 * the left and right page positions on the Canvas named by the model, and moves right-side images
 * from each even page to the following page, shifted by that offset. It then aligns each page's
 * pattern layer with its colour layer. Next it reorders elements into non-image non-text elements
 * first, then images by priority, then text. Finally it applies per-page image tints.
 * ImageElementPriorities and PageImageTints are the serialized settings that drive the last two
 * passes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PeanutsBookTools
{
    [Serializable]
    public class PageImageTint
    {
        public ImageTintEntry[] imageTintEntries;
    }

    [Serializable]
    public class ImageTintEntry
    {
        public string name;
        public Color tint = Color.white;
    }

    /// <summary>
    /// The earlier a name appears here, the later its image is placed among a page's images;
    /// unlisted images come before all listed ones.
    /// </summary>
    public List<string> ImageElementPriorities;

    public List<PageImageTint> PageImageTints;

    public void ModifyDataModel(BookDataModel dataModel)
    {
        // Get reference to the BookGeneratorCanvas
        if(dataModel == null)
        {
            throw new ArgumentNullException("No Data Model found!");
        }

        Advent.Core.Books.BookUIElements bookCanvasUIElements = null;

        // The canvas is matched by exact GameObject name, and the first match is used.
        foreach(var c in GameObject.FindObjectsByType(typeof(Canvas), FindObjectsSortMode.None))
        {
            if(((Canvas)c).gameObject.name == dataModel.generationCanvasName)
            {
                bookCanvasUIElements = ((Canvas)c).GetComponent<Advent.Core.Books.BookUIElements>();
                break;
            }
        }

        // The offset is left minus right, so a left page at (-400, 0) and a right page at (400, 0)
        // give (-800, 0), which is added to each moved element.
        Vector2 pageSizeDelta = bookCanvasUIElements.leftPagePosition.anchoredPosition - bookCanvasUIElements.rightPagePosition.anchoredPosition;

        // Move right page images to next page

        for(int i = 0; i < dataModel.pages.Count; i++)
        {
            BookPageModel bookPageModel = dataModel.pages[i];

            for(int j = 0; j < bookPageModel.elements.Count; j++)
            {
                UniversalPageElement element = bookPageModel.elements[j];

                if(element.elementType == PageElementType.Image)
                {
                    // An image counts as right-side if its name contains "right" (a case-sensitive
                    // match) or equals that one file name.
                    if(element.name.Contains("right") || element.name == "page0_image5.png")
                    {
                        // Only move elements that are on the right side.
                        if(i % 2 == 0 && i + 1 < dataModel.pages.Count)
                        {
                            // Only even pages give up elements, and only when a next page exists.
                            // The j-- after RemoveAt makes the loop re-read slot j, so the element
                            // that shifts into that slot is not skipped.
                            bookPageModel.elements.RemoveAt(j--);
                            dataModel.pages[i + 1].elements.Add(element);

                            // Move element x,y to new game object
                            element.x += pageSizeDelta.x;
                            element.y += pageSizeDelta.y;
                        }
                    }
                }
            }
        }

        // Rearrange pattern layer

        for(int i = 0; i < dataModel.pages.Count; i ++)
        {
            // Look at BookPageModel
            BookPageModel bookPageModel = dataModel.pages[i];

            UniversalPageElement colorTarget = null;
            UniversalPageElement patternTarget = null;

            // The search stops once both layers have been found.
            for(int j = 0; j < bookPageModel.elements.Count; j++)
            {
                // Find "right page color" Layer and "right_page_pattern.png" layer
                UniversalPageElement element = bookPageModel.elements[j];

                if (element.elementType == PageElementType.Image && element.name == "right page color")
                {
                    colorTarget = element;
                }
                else if(element.elementType == PageElementType.Image && element.name == "right_page_pattern.png")
                {
                    patternTarget = element;
                }

                if(colorTarget != null && patternTarget != null)
                {
                    break;
                }
            }

            if(colorTarget != null && patternTarget != null)
            {
                // The pattern takes the colour layer's position; pages that lack either layer are
                // left unchanged.
                patternTarget.x = colorTarget.x;
                patternTarget.y = colorTarget.y;
            }
        }

        // Prioritize elements in prefabs; images in front, text in back.
        for(int i = 0; i < dataModel.pages.Count; i++)
        {
            // For each page
            BookPageModel bookPageModel = dataModel.pages[i];

            List<UniversalPageElement> images = new List<UniversalPageElement>();
            List<UniversalPageElement> texts = new List<UniversalPageElement>();
            List<UniversalPageElement> others = new List<UniversalPageElement>();

            for(int j = 0; j < bookPageModel.elements.Count; j++)
            {
                // For each element
                UniversalPageElement element = bookPageModel.elements[j];

                if(element.elementType == PageElementType.Image)
                {
                    images.Add(element);
                }
                else if(element.elementType == PageElementType.Text)
                {
                    texts.Add(element);
                }
                else
                {
                    others.Add(element);
                }
            }

            // For image elements, give each element a priority value.
            // If element is in our priority list, use the index into the list as the priority value.
            // Else give it the highest possible value.

            List<(UniversalPageElement element, int order)> prioritized = new List<(UniversalPageElement element, int order)>();

            for(int j = 0; j < images.Count; j ++)
            {
                var element = images[j];

                // With priorities ["bg", "frame"], "bg" gets 0, "frame" gets 1, and any unlisted
                // image gets int.MaxValue.
                var elementIndex = ImageElementPriorities.IndexOf(element.name);

                elementIndex = elementIndex != -1 ? elementIndex : int.MaxValue;

                prioritized.Add((element, elementIndex));
            }

            // The sort is descending, so the order becomes unlisted images, then "frame", then
            // "bg" last. All orders are zero or positive, so the subtraction cannot overflow.
            prioritized.Sort((x, y) => { return y.order - x.order; });

            // The list is rebuilt as others, then sorted images, then texts. Others and texts keep
            // their relative order, but List.Sort is not stable, so images with equal order may
            // swap.
            bookPageModel.elements.Clear();
            bookPageModel.elements.AddRange(others);

            foreach (var element in prioritized)
            { 
                bookPageModel.elements.Add(element.element);
            }

            bookPageModel.elements.AddRange(texts);
        }

        // Assign image element tints if applicable
        if(PageImageTints.Count == dataModel.pages.Count)
        {
            // This pass runs only when there is exactly one tint entry per page; otherwise it is
            // skipped and existing tints stay.
            for(int i = 0; i < dataModel.pages.Count; i++)
            {
                BookPageModel bookPageModel = dataModel.pages[i];

                for (int j = 0; j < bookPageModel.elements.Count; j++)
                {
                    // For each element
                    UniversalPageElement element = bookPageModel.elements[j];

                    if (element.elementType == PageElementType.Image)
                    {
                        // Each image is reset to white first, so only a matching entry gives it a
                        // colour.
                        element.imageTintHack = Color.white; 
                        var tintEntry = PageImageTints[i];
                        foreach(var entry in tintEntry.imageTintEntries)
                        {
                            // Names are compared after trimming and upper-casing, so " Sky "
                            // matches "SKY". A blank entry name never matches, and the first match
                            // wins.
                            if(element.name.ToUpperInvariant().Trim() == entry.name.ToUpperInvariant().Trim() &&
                                !string.IsNullOrWhiteSpace(entry.name))
                            {
                                element.imageTintHack = entry.tint;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
