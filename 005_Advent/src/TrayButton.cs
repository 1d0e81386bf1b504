using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Advent.Core;

/// <summary>
/// Holds the item string and image shown for one tray entry.
/// </summary>
public class TrayButton : MonoBehaviour
{
    public string itemStr;
    public Image btnImage;

    // Start is called before the first frame update
    void Start()
    {

    }

    
}
