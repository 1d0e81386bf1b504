/*
 * Scrolls background sprites along the line from startPos to endPos and wraps them so the row
 * never ends. Start makes one sprite object per entry and spaces their t values edge to edge.
 * Update steps every t by the game's smoothed scroll speed and moves any sprite that has passed an
 * end to just beyond the sprite farthest the other way. It then places each sprite by unclamped
 * interpolation.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollingBackgroundSpriteLayer : MonoBehaviour
{
    [System.Serializable]
    public class BackgroundSpriteElement
    {
        public GameObject gameObject;
        public SpriteRenderer spriteRenderer;

        public float width; 
        /// <summary>
        /// Fraction of the way from startPos to endPos; values outside 0 to 1 lie past the ends
        /// because placement is unclamped.
        /// </summary>
        public float t;
    }

    [Header("Scroll Data")]
    public Vector3 startPos;
    public Vector3 endPos;
    /// <summary>
    /// Overwritten every Update from the game's scroll speed, so an Inspector value has no lasting
    /// effect.
    /// </summary>
    public float scrollSpeed;

    [Header("Sprite Data")]
    public Sprite[] backgroundSprites;
    public Vector3 spriteOffset;
    public Vector3 spriteScale = new Vector3(1f, 1f, 1f);

    public List<BackgroundSpriteElement> backgroundSpriteElements = new List<BackgroundSpriteElement>();

    [Header("Debug")]
    public bool drawDebugLines;

    void Start()
    {
        // Lay out pieces so they touch with no gaps
        float totalWidth = 0;

        for (int i = 0; i < backgroundSprites.Length; i++)
        {
            // Instantiate
            GameObject newObj = new GameObject(string.Format("[BG Sprite] Sprite {0}", i));
            newObj.transform.localScale = spriteScale;

            SpriteRenderer newRenderer = newObj.AddComponent<SpriteRenderer>();
            newRenderer.sprite = backgroundSprites[i];

            // localBounds is in unscaled local space, so width multiplies by the x scale; e.g. a
            // 4-unit sprite at scale 2 is 8 wide.
            backgroundSpriteElements.Add(new BackgroundSpriteElement() 
            { 
                gameObject = newObj, 
                spriteRenderer = newRenderer, 
                width = newRenderer.localBounds.size.x * newObj.transform.localScale.x
            });

            totalWidth += newRenderer.localBounds.size.x * newObj.transform.localScale.x;
        }

        // Set the t values
        float magnitude = (endPos - startPos).magnitude;

        // The last element keeps t = 0 and each earlier one sits half of both widths further along. Example:
        // widths 4 and 6 over a magnitude of 20 give t = 0.25 and 0.
        for (int i = backgroundSpriteElements.Count - 2; i >= 0; i--)
        {
            backgroundSpriteElements[i].t = backgroundSpriteElements[i + 1].t + ((backgroundSpriteElements[i].width + backgroundSpriteElements[i + 1].width) / 2f) / magnitude;
        }
    }

    void Update()
    {
        var magnitude = (endPos - startPos).magnitude;
        // A zero-length line would divide by zero below, so nothing moves.
        if (magnitude < 0.0001f) return;

        if (SkiGameController.instance.isPaused) return;

        if(SkiGameController.instance.tutorialModeEnabled) return;

        // The speed is in line lengths per second; e.g. a game speed of 0.5 over a 20-unit line
        // gives 10 units per second and a tDelta of 0.5 per second.
        scrollSpeed = SkiGameController.instance.GetCurrentScrollSpeedSmooth() * (endPos - startPos).magnitude;
        var tDelta = scrollSpeed * Time.deltaTime / magnitude;

        for (int i = 0; i < backgroundSpriteElements.Count; i++)
        {
            var obj = backgroundSpriteElements[i];

            if (tDelta >= 0)
            {
                // Moving forwards
                if (obj.t > 1)
                {
                    // Should wrap around to t = -halfpoint

                    // Search for smallest
                    int indexOfLowestT = -1;
                    // This sentinel is larger than any t, and the search always finds an element
                    // because the list holds obj itself.
                    float lowestT = int.MaxValue;
                    float lowestTwidth = 0;
                    // The moved sprite lands half of both widths before the lowest t; e.g. a
                    // lowest t of 0, widths 4 and 6 and a length of 20 give t = -0.25.
                    for (int j = 0; j < backgroundSpriteElements.Count; j++)
                    {
                        var lowestObj = backgroundSpriteElements[j];

                        if (lowestObj.t < lowestT)
                        {
                            indexOfLowestT = j;
                            lowestT = lowestObj.t;
                            lowestTwidth = lowestObj.width;
                        }
                    }

                    // Set t
                    obj.t = backgroundSpriteElements[indexOfLowestT].t - ((lowestTwidth + obj.width) / 2f) / magnitude;

                }
            }
            else
            {
                // Moving backwards
                if (obj.t < 0)
                {
                    // Should wrap around to t = 1+halfwidth

                    // Search for largest
                    int indexOfLargestT = -1;
                    // Mirrors the forward case: the sprite lands half of both widths past the
                    // largest t.
                    float LargestT = -int.MaxValue;
                    float LargestTestTwidth = 0;
                    for (int j = 0; j < backgroundSpriteElements.Count; j++)
                    {
                        var largestObj = backgroundSpriteElements[j];

                        if (largestObj.t > LargestT)
                        {
                            indexOfLargestT = j;
                            LargestT = largestObj.t;
                            LargestTestTwidth = largestObj.width;
                        }
                    }

                    // Set t
                    obj.t = backgroundSpriteElements[indexOfLargestT].t + ((LargestTestTwidth + obj.width) / 2f) / magnitude;
                }
            }
        }

        // Positions are set before t advances, so each sprite is drawn at its t from before this
        // frame's step, after any wrap.
        for (int i = 0; i < backgroundSpriteElements.Count; i++)
        {
            var obj = backgroundSpriteElements[i];

            // Set position of pip
            obj.gameObject.transform.position = Vector3.LerpUnclamped(startPos, endPos, obj.t);

            // Update t
            obj.t += tDelta;
        }
    }
}
