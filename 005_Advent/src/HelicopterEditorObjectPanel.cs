/*
 * Holds the image, title and key of one placeable-object entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HelicopterEditorObjectPanel : MonoBehaviour
{
    public Image image;
    public string objectKey;
    public TMP_Text title;
}
