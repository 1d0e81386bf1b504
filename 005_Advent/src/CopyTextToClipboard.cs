/*
 * Copy hands the current text of textToCopy to UniClipboard.SetText.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CopyTextToClipboard : MonoBehaviour
{
    public TMP_Text textToCopy;

    public void Copy()
    {
        UniClipboard.SetText(textToCopy.text);
    }
}
