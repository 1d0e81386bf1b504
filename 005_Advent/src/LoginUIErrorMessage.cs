/*
 * Error text element that hides itself in Awake and appears only through Display or
 * SetMessageAndDisplay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoginUIErrorMessage : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private LayoutElement errorLayoutElement;

    private void Awake() {
        Hide();
    }

    public void SetMessageAndDisplay(string message) {
        text.text = message;
        Display();
    }
    public void Display() {
        gameObject.SetActive(true);
        // Min height follows the text's preferred height, so SetMessageAndDisplay sets the text
        // before calling this.
        errorLayoutElement.minHeight = text.preferredHeight;
    }
    public void Hide() {
        gameObject.SetActive(false);
    }
}
