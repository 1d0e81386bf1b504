/*
 * Keeps an undo/redo list of palette color changes with a cursor into it. After construction or
 * Clear, slot 0 holds a Null sentinel (colorIndex -1), so a cursor at 0 means nothing is left to
 * undo. Undo returns the entry under the cursor and then steps back, while redo steps forward and
 * then returns that entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ColorChangeHistory
{
    public List<ColorChangeHistoryEntry> history;
    public int historyIndex;

    public ColorChangeHistory()
    {
        this.history = new List<ColorChangeHistoryEntry> { ColorChangeHistoryEntry.Null() };        
        this.historyIndex = 0;
    }

    public void AddEntry(int paletteIndex, Color oldColor, Color newColor) => AddEntry(new ColorChangeHistoryEntry() { colorIndex = paletteIndex, from = oldColor, to = newColor });

    public void AddEntry(ColorChangeHistoryEntry entry)
    {
        if (historyIndex == 0)
        {
            // At the sentinel every later entry is a redo step, so wiping and reseeding the list
            // discards them.
            Clear();
        }
        else if (historyIndex < history.Count - 1)
        {
            // Adding after an undo drops the redo tail: with 5 items and the cursor at 2, indices
            // 3 and 4 are removed before the new entry is appended.
            history.RemoveRange(historyIndex + 1, history.Count - (historyIndex + 1));
        }

        history.Add(entry);
        historyIndex = history.Count - 1;
    }

    [Serializable]
    public struct ColorChangeHistoryEntry
    {
        public int colorIndex;
        public Color from;
        public Color to;

        public static ColorChangeHistoryEntry Null() => new ColorChangeHistoryEntry() { colorIndex = -1 };
    }
   
    public ColorChangeHistoryEntry GoToPreviousEntry()
    {
        if (history.Count == 0) return ColorChangeHistoryEntry.Null();

        if (historyIndex > 0)
        {
            // Post-decrement returns the change being undone, whose from color is the one to
            // restore, and then moves the cursor back.
            return history[historyIndex--];
        }

        return ColorChangeHistoryEntry.Null();
    }

    public ColorChangeHistoryEntry GoToNextEntry()
    {
        if (history.Count == 0) return ColorChangeHistoryEntry.Null();

        if (historyIndex < history.Count - 1)
        {
            // Pre-increment moves forward first, so the returned entry is the change to reapply.
            return history[++historyIndex];
        }
           
        return ColorChangeHistoryEntry.Null();
    }

    public bool CanUndo => history.Count != 0 && historyIndex > 0;
    public bool CanRedo => history.Count != 0 && historyIndex < history.Count - 1;

    public void Clear()
    {
        history.Clear();
        history.Add(ColorChangeHistoryEntry.Null());
        historyIndex = 0;
    }
}
