/*
 * Fixed-size, most-recent-first list of colors that starts all white. Adding a color puts it at
 * index 0. If it is already present it is moved up; otherwise the others are pushed right and the
 * last one is dropped.
 */
using System;
using UnityEngine;

[Serializable]
public class RecentColorsHistory
{
    public Color[] history;
    public int maxColors = 9;

    /// <summary>
    /// The field initializer sets maxColors before this body runs, so the array gets 9 slots.
    /// </summary>
    public RecentColorsHistory()
    {
        history = new Color[maxColors];
        Clear();
    }

    public void Clear() 
    {
        history = new Color[maxColors];
        for (int i = 0; i < history.Length; i++)
        {
            history[i] = Color.white;
        }
    }

    public bool AddColor(Color color)
    {
        // Returns false only when the color is already first; in that case nothing changes.
        if(AreColorsEqual(history[0], color))
        {
            return false;
        }

        if(SwapColorIfRecentlyUsed(color))
        {
            return true;
        }

        ShiftRight();
        history[0] = color;
        return true;
    }

    void ShiftRight(int startIndex = -1)
    {
        if(startIndex == -1)
        {
            startIndex = history.Length - 1;
        }

        for(int i = startIndex; i > 0; i--)
        {
            history[i] = history[i-1];
        }
    }

    bool SwapColorIfRecentlyUsed(Color color)
    {
        int matchIndex = -1;
        for (int i = 0; i < history.Length; i++)
        {
            if(AreColorsEqual(history[i], color))
            {
                matchIndex = i;
                break;
            }
        }

        if(matchIndex == -1) 
        {
            return false;
        }

        // Example: with history A, B, C, adding C shifts B into slot 2 and A into slot 1, giving
        // C, A, B; later slots are unchanged.
        ShiftRight(matchIndex);
        history[0] = color;
        return true;
    }

    /// <summary>
    /// Compares 0–255 channel bytes after conversion to Color32 and ignores alpha, so nearly equal
    /// floats count as equal.
    /// </summary>
    bool AreColorsEqual(Color32 a, Color32 b)
    {
        return a.r == b.r && a.g == b.g && a.b == b.b;
    }
}
