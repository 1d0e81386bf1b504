/*
 * Holds the UI pieces of one answer button, plus whether it currently holds the right answer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuizGameButton : MonoBehaviour
{
    public TMP_Text myText;
    public Button myButton;
    public Image myImage;
    public bool Correct;
    public GameObject Augh;
    
    public GameObject Check;
    public Image myButtonBG;
}
