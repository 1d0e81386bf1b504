/*
 * Loads a newline-separated word list from a TextAsset in Awake, upper-casing it, and returns
 * wordCount words from it, either picked at random or as the longest entries.
 */
using UnityEngine;

public class RandomWordDictionary : MonoBehaviour
{
    public int wordCount = 1;
    public TextAsset dictionaryFile;
    public string[] dictionaryWords;
    public DictionaryMode mode;
    public enum DictionaryMode
    {
        Random,
        Longest
    }

    void Awake()
    {
        ProcessText();
    }

    void ProcessText()
    {
        string dictionaryText = dictionaryFile.text.ToUpperInvariant();

        // The \r\n alternative comes first so a Windows line break counts as one separator; a
        // trailing newline still yields an empty final entry.
        dictionaryWords = System.Text.RegularExpressions.Regex.Split(dictionaryText, "\r\n|\n|\r");
    }

    public string[] getRandomWords()
    {
        string[] randomWords = new string[wordCount];

        if (mode == DictionaryMode.Longest)
        {
            // Sorts dictionaryWords in place by descending length, so the stored order changes for
            // later calls; wordCount must not exceed the word count.
            System.Array.Sort(dictionaryWords, delegate (string a, string b)
            {
                return b.Length - a.Length;
            });

            for (int i = 0; i < wordCount; i++)
            {
                randomWords[i] = dictionaryWords[i];
            }
        }
        else
        {
            for (int i = 0; i < wordCount; i++)
            {
                // Picks with replacement, so the same word can appear more than once.
                randomWords[i] = dictionaryWords[Random.Range(0, dictionaryWords.Length)];
            }
        }

        return randomWords;
    }
}
