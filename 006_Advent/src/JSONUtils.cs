using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility cannot serialize a Dictionary, so pairs are stored as an array of key/value objects.
/// </summary>
[Serializable]
public class StringStringDictionary
{
    public string key;
    public string value;
}

[Serializable]
public class StringStringDictionaryArray
{
    public StringStringDictionary[] items;
}

public static class JSONUtils
{
    /// <summary>
    /// Takes a dictionary and coverts it into JSON format
    /// </summary>
    /// <returns>The JSON string.</returns>
    /// <param name="dictionary">Dictionary to convert.</param>
    public static string ToJSON(Dictionary<string, string> dictionary)
    {
        // Move the dictionary into an array of items
        List<StringStringDictionary> itemList = new List<StringStringDictionary>();

        // Insert each dictionary key/value pair into the items list
        foreach (KeyValuePair<string, string> keyValuePair in dictionary)
        {
            // Two pairs produce {"items":[{"key":"a","value":"1"},{"key":"b","value":"2"}]}.
            itemList.Add(new StringStringDictionary { key = keyValuePair.Key, value = keyValuePair.Value });
        }

        // Create an object to use JsonUtility with, inserting the array as the list
        var obj = new StringStringDictionaryArray();
        obj.items = itemList.ToArray();

        // Return the serialized JSON text
        return JsonUtility.ToJson(obj);
    }

    /// <summary>
    /// Takes a JSON string and converts it into a dictionary with string keys and string values. Notes: (1)
    /// your JSON must have string keys and string values. (2) Your JSON must get the items and be an
    /// object, can't be an array.
    /// </summary>
    /// <returns>The JSON string.</returns>
    /// <param name="json">A string containing text in JSON format.</param>
    public static Dictionary<string, string> FromJSON(string json)
    {
        // Expects the shape ToJSON produces: an object with an "items" array of key/value entries.
        var itemsObj = JsonUtility.FromJson<StringStringDictionaryArray>(json);

        var itemMap = new Dictionary<string, string>();
        for (var i = 0; i < itemsObj.items.Length; i++)
        {
            // Dictionary.Add throws ArgumentException when a key appears twice in the JSON.
            itemMap.Add(itemsObj.items[i].key, itemsObj.items[i].value);
        }
        return itemMap;
    }
}
