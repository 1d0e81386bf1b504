/*
 * Draws one option as checked or unchecked, using the sprites and text colours held by its
 * RadioButtonController, which decides which option is checked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RadioButton : MonoBehaviour
{
    public RadioButtonController radioController;
    public Image buttonBG;
    public TMP_Text buttonText;

    public void CheckButton()
    {
        buttonBG.sprite = radioController.checkedSprite;
        buttonText.color = radioController.checkedTextColor;
    }

    public void UncheckButton()
    {
        buttonBG.sprite = radioController.uncheckedSprite;
        buttonText.color = radioController.uncheckedTextColor;
    }
}
