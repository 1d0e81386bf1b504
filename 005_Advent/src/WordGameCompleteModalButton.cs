/*
 * Holds Inspector references to one modal button's image, label and Button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WordGameCompleteModalButton : MonoBehaviour
{
    public Image buttonImage;
    public TMP_Text buttontext;
    public Button button;
}
