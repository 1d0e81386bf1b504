/*
 * Shows the app's persistent save-data folder path on this object's TMP text when it wakes.
 */
using Advent.Core;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;



public class KlondikeDebugText : MonoBehaviour
{
    void Awake()
    {
        GetComponent<TMP_Text>().text = "<b>Save State Location:</b>\n" + Application.persistentDataPath;
    }
}
