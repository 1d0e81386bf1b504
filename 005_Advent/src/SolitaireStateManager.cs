/*
 * Reads and writes the whole board as text, one line per stack, in the order of game.stacks. Each
 * line is "TypeName: " followed by comma-separated cards or the word EMPTY. Cards are integer
 * hashes by default. After a "###Notation readable" line they are 2–3 character notations, with a
 * leading '?' marking a face-down card. Other lines starting with '#' are skipped. Loading
 * replaces each listed stack's cards and then calls Recalculate on the game component.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using SolitaireEngine;

public class SolitaireStateManager : MonoBehaviour {
    public SolitaireComponent solitairegame;

    public TextAsset winState;

    /// <summary>
    /// File.ReadAllLines splits on any line ending; a missing file throws before any stack changes.
    /// </summary>
    public void LoadBoardStateFromFile(string filePath)
    {
        string[] lines = File.ReadAllLines(filePath);
        LoadBoardStateFromTextLines(lines);
    }
    
    public void LoadBoardStateFromText(string text)
    {
        // "\r\n" is listed before "\n" so Windows endings leave no trailing '\r' on a line. A
        // final newline yields an empty last line, which the loader skips.
        string[] lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        LoadBoardStateFromTextLines(lines);
    }
    
    /// <summary>
    /// Same split as the string overload, for text assets such as winState.
    /// </summary>
    public void LoadBoardStateFromText(TextAsset textAsset)
    {
        string[] lines = textAsset.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        LoadBoardStateFromTextLines(lines);
    }

    /// <summary>
    /// Lines map to stacks by position only: the nth non-blank, non-comment line fills
    /// game.stacks[n]. Extra lines run past the end of the list and throw. Missing lines leave the
    /// remaining stacks untouched. Any throw stops the loop part-way, so earlier stacks are already
    /// replaced and Recalculate is not reached.
    /// </summary>
    public void LoadBoardStateFromTextLines(string[] lines)
    {
        int stackIndex = 0;
        // Hashed is the default, so text written by SaveBoardStateToText without readableMode,
        // which has no header, parses as integers.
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
                    // A header changes the mode only for the lines after it; any value other than
                    // hashed or readable leaves the mode as it was.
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
                // The separator includes the space, so "Talon: EMPTY" splits in two; a bare
                // "Talon:" gives one entry and throws.
                if (stackSplit.Length != 2)
                    throw new System.Exception("Failed line split. Expected 2 entries, got " + stackSplit.Length);
            

                string stackLabel = stackSplit[0];
                // The label check below only catches order mistakes when neighbouring stacks have
                // different types.
                SolStack stack = solitairegame.game.stacks[stackIndex];

                /////////////////////////////////
                // Sanity check.
                /////////////////////////////////
                if (stack.GetType().Name != stackLabel)
                {
                    throw new System.Exception("Type mismatch. Expected " + stack.GetType().Name + ", but got " + stackLabel);
                }

                if (stackSplit[1] != "EMPTY")
                {
                    ///////////////////////////////////
                    // Split the cards using the ','
                    ///////////////////////////////////
                    string[] stackSet = stackSplit[1].Split(',');
                    // The stack is cleared once, and then every token is appended in file order.
                    stack.Clear();

                    for (int i = 0; i < stackSet.Length; ++i)
                    {
                        if (hashedMode)
                        {
                            // int.Parse throws on non-numeric tokens, such as readable notation
                            // given without its header line.
                            var card = new Card(int.Parse(stackSet[i]));
                            stack.AddCard(card);
                        }
                        else
                        {
                            var notation = stackSet[i];
                            // Tokens must be 2 characters, or 3 characters for a face-down card. A
                            // 3-character token not starting with '?' is passed whole to Card and
                            // stays face-up.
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
                            // Only readable mode sets open here; in hashed mode the card keeps
                            // whatever Card(int) gives it.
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

        // Called once, after all stacks are filled, so derived game state sees the complete board.
        solitairegame.Recalculate();
    }

    ////////////////////////////////////
    // Saves the current stack state out to a txt file
    ////////////////////////////////////
    public void SaveBoardStateToFile(string filePath, bool readableMode = false)
    {
        // File.WriteAllText replaces any existing file at the path.
        var boardString = SaveBoardStateToText(readableMode);
        File.WriteAllText(filePath, boardString);
    }
    
    
    public string SaveBoardStateToText(bool readableMode = false) 
    {
        var builder = new StringBuilder();
        if (readableMode)
        {
            // Hashed output has no header because the loader starts in hashed mode.
            builder.AppendLine("###Notation readable");
        }
        
        int cardCounter = 0;
        
        foreach (var stack in solitairegame.game.stacks)
        {
            /////////////////////////////
            // Stack type label
            /////////////////////////////
            builder.Append(stack.GetType().Name + ": ");

            // cardCounter is pre-incremented so commas go only between cards: three cards give
            // "a,b,c".
            foreach (var card in stack.cards)
            {
                if (!readableMode)
                {
                    builder.Append(card.GetHash());
                }
                else
                {
                    if (!card.open)
                    {
                        builder.Append('?');
                    }
                    // The card is rebuilt from its hash with the lowest bit set, so the notation
                    // is the same whatever that bit holds; face-down state travels in the '?'
                    // prefix instead.
                    builder.Append(new Card(card.GetHash() | 1).GetNotation());
                }

                ///////////////////////////////////
                // Stop trailing commas at the end of the stack
                ///////////////////////////////////
                if (++cardCounter < stack.Count)
                {
                    builder.Append(",");
                }
            }

            // An empty stack is written as "Type: EMPTY", which the loader reads back as a cleared
            // stack.
            if (stack.Count == 0)
            {
                builder.Append("EMPTY");
            }

            builder.AppendLine();
            // Reset so the comma logic counts from zero for the next stack.
            cardCounter = 0;
         }
        
        return builder.ToString();
    }
    

    public void SaveBoardStateToFileDebug(string fileName)
    {
        // Build the file path using the application's persistent data path
        string filePath = Path.Combine(UnityEngine.Application.persistentDataPath, fileName);

        // Readable unless the left Control key is held
        bool useReadableMode = !UnityEngine.Input.GetKey(KeyCode.LeftControl);
        
        // The file lands in Application.persistentDataPath under the given name.
        SaveBoardStateToFile(filePath, useReadableMode);
    }

    
    public void LoadBoardStateToFileDebug(string fileName)
    {
        // Build the file path using the application's persistent data path
        string filePath = Path.Combine(UnityEngine.Application.persistentDataPath, fileName);
        
        // Reads the same persistentDataPath location the debug save writes to; a missing file
        // throws.
        LoadBoardStateFromFile(filePath);
    }
}
