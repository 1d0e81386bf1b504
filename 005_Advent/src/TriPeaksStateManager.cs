/*
 * Reads and writes a TriPeaks board in a text format, one line per stack in the order of
 * game.stacks. Each line is "TypeName: " followed by comma-separated cards or EMPTY. Cards are
 * integer hashes unless a "###Notation readable" line switches to 2–3 character notations, where
 * '?' marks a face-down card. Loading overwrites the listed stacks and then recalculates the game.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using SolitaireEngine;

public class TriPeaksStateManager : MonoBehaviour {
    public SolitaireComponent solitairegame;
    
    private void Update()
    {
    }
    
    /// <summary>
    /// File.ReadAllLines accepts any line ending and throws on a missing file before the board
    /// changes.
    /// </summary>
    public void LoadBoardStateFromFile(string filePath)
    {
        string[] lines = File.ReadAllLines(filePath);
        LoadBoardStateFromTextLines(lines);
    }
    
    /// <summary>
    /// A trailing newline gives an empty final line, which the loader skips.
    /// </summary>
    public void LoadBoardStateFromText(string text)
    {
        // Splits on both CRLF and LF line endings.
        string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
        LoadBoardStateFromTextLines(lines);
    }
    
    /// <summary>
    /// The nth non-blank, non-comment line fills game.stacks[n]. Surplus lines index past the list
    /// and throw. Missing lines leave later stacks untouched. A throw leaves earlier stacks already
    /// replaced and skips Recalculate.
    /// </summary>
    public void LoadBoardStateFromTextLines(string[] lines)
    {
        int stackIndex = 0;
        // Defaults to hashed, matching output saved without readableMode, which has no header.
        bool hashedMode = true;

        foreach (string line in lines)
        { 
            if (!string.IsNullOrEmpty(line))
            {
                ////////////////////////////////////////
                // Comments are denoted with a # symbol
                ////////////////////////////////////////
                if (line.StartsWith("#"))
                {
                    // The mode applies only to lines after the header; unknown values keep the
                    // current mode.
                    if (line.StartsWith("###Notation"))
                    {
                        string notationValue = line.Substring("###Notation".Length).Trim();

                        if (notationValue == "hashed")
                        {
                            hashedMode = true;
                        }
                        else if (notationValue == "readable")
                        {
                            hashedMode = false;
                        }
                    }

                    continue;
                }

                ///////////////////////////////////
                // Split the stacks by their ':'
                ///////////////////////////////////
                string[] stackSplit = line.Split(new string[] { ": " }, System.StringSplitOptions.RemoveEmptyEntries);
                // The separator is ": " with a space; a stack line lacking cards or EMPTY gives
                // one entry and throws.
                if (stackSplit.Length != 2)
                    throw new System.Exception("Failed line split. Expected 2 entries, got " + stackSplit.Length);

                string stackLabel = stackSplit[0];
                // Type-name checking catches misordered lines only where neighbouring stack types
                // differ.
                SolStack stack = solitairegame.game.stacks[stackIndex];

                /////////////////////////////////
                // Sanity check.
                /////////////////////////////////
                if (stack.GetType().Name != stackLabel)
                {
                    throw new System.Exception("Type mismatch. Expected " + stack.GetType().Name + ", but got " + stackLabel);
                }

                // Only the exact word EMPTY clears a stack without adding cards.
                if (stackSplit[1] != "EMPTY")
                {
                    ///////////////////////////////////
                    // Split the cards using the ','
                    ///////////////////////////////////
                    string[] stackSet = stackSplit[1].Split(',');
                    // Cleared once so the tokens below fully replace the stack's previous cards.
                    stack.Clear();

                    for (int i = 0; i < stackSet.Length; ++i)
                    {
                        if (hashedMode)
                        {
                            // Throws on any non-integer token, for example readable notation with
                            // no header.
                            var card = new Card(int.Parse(stackSet[i]));
                            stack.AddCard(card);
                        }
                        else
                        {
                            var notation = stackSet[i];
                            // Accepts 2 characters, or 3 for '?'-prefixed face-down cards. Other
                            // 3-character tokens go to Card unchanged and stay face-up.
                            if (notation.Length > 3 || notation.Length < 2)
                            {
                                throw new System.Exception($"Notation format incorrect. Expected 2 or 3 chars, but got {notation.Length} chars.");
                            }

                            bool isCardOpen = true;
                            if (notation.Length == 3 && notation[0] == '?')
                            {
                                // Do not modify the reference string!
                                notation = notation.Substring(1);
                                isCardOpen = false;
                            }

                            var card = new Card(notation);
                            // In hashed mode the open state is left to Card(int); here it comes
                            // from the prefix.
                            card.open = isCardOpen;

                            stack.AddCard(card);
                        }
                    }
                }
                else
                {
                    stack.Clear();
                }

                ++stackIndex;
            }
        }

        // Run once after every stack is loaded.
        solitairegame.Recalculate();
    }

    ////////////////////////////////////
    // Saves the current stack state out to a txt file
    ////////////////////////////////////
    public void SaveBoardStateToFile(string filePath, bool readableMode = false)
    {
        // Any existing file at filePath is replaced.
        var boardString = SaveBoardStateToText(readableMode);
        File.WriteAllText(filePath, boardString);
    }
    
    
    public string SaveBoardStateToText(bool readableMode = false) 
    {
        var builder = new StringBuilder();
        // Hashed output omits the header because the loader starts in hashed mode.
        if (readableMode)
        {
            builder.AppendLine("###Notation readable");
        }

        int cardCounter = 0;
        
        foreach (var stack in solitairegame.game.stacks)
        {
            ////////////////////////////
            // Output the stack name
            ////////////////////////////
            builder.Append(stack.GetType().Name + ": ");

            foreach (var card in stack.cards)
            {
                if (!readableMode)
                {
                    // Hash mode writes each card's GetHash value as-is, so whatever the hash
                    // encodes round-trips through int.Parse.
                    builder.Append(card.GetHash());                    
                }
                else
                {
                    if (!card.open)
                    {
                        builder.Append('?');
                    }
                    // Setting the lowest hash bit makes the notation independent of that bit; the
                    // '?' prefix records face-down state.
                    builder.Append(new Card(card.GetHash() | 1).GetNotation());
                }

                ///////////////////////////////////
                // Stop trailing commas at the end of the stack
                ///////////////////////////////////
                if (++cardCounter < stack.Count)
                {
                    // cardCounter is pre-incremented, so two cards give "a,b" with no trailing
                    // comma.
                    builder.Append(",");
                }
            }
            
            // An empty stack writes EMPTY so the line still has two parts for the loader.
            if (stack.Count == 0)
            {
                builder.Append("EMPTY");
            }

            builder.AppendLine();
            // Cleared so the next stack's comma logic starts from zero.
            cardCounter = 0;
         }
        
        return builder.ToString();
    }
}
