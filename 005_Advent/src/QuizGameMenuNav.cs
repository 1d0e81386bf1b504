using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class QuizGameMenuNav : MonoBehaviour
{
    //switches between november and december
    //buttons for both, as well as toggling november / december bg + calendar days

    public GameObject Back;
    /// <summary>
    /// Only one arrow shows at a time since there are just two months.
    /// </summary>
    public GameObject Forward;
    public TextMeshProUGUI HeaderText;
    public GameObject November;
    public GameObject December;

    public void GoToNovember()
    {
        Back.SetActive(false);
        Forward.SetActive(true);
        November.SetActive(true);
        December.SetActive(false);
        HeaderText.text = "NOVEMBER";
    }

    public void GoToDecember()
    {
        Back.SetActive(true);
        Forward.SetActive(false);
        November.SetActive(false);
        December.SetActive(true);
        HeaderText.text = "DECEMBER";
    }
}
