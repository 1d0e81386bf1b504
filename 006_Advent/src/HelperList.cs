/*
 * Shuffles a list in place with Unity's random generator.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HelperList
{
    /// <summary>
    /// Shuffle a list.
    /// </summary>
    public static List<T> ShuffleList<T>(List<T> inputList)
    {
        for (var i = inputList.Count - 1; i > 0; i--)
        {
            // Fisher–Yates step: the integer Range excludes i + 1, so index i may swap with
            // itself.
            var r = Random.Range(0, i + 1);
            T tmp = inputList[i];
            inputList[i] = inputList[r];
            inputList[r] = tmp;
        }

        return inputList;
    }
}
