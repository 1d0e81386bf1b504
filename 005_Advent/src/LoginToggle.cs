/*
 * Drives a UI toggle's background: black when on, white when off, and swapped to an error sprite,
 * with an optional message, by DisplayError until Reset or OnToggleValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Advent.Audio;

public class LoginToggle : MonoBehaviour {
    [SerializeField] private Toggle toggle;
    [SerializeField] private Image toggleBackground;
    [SerializeField] private Sprite errorSprite;
    [SerializeField] private LoginUIErrorMessage errorMessage;

    private Sprite defaultSprite;
    public Toggle Toggle { get { return toggle; } }

    /// <summary>
    /// Cached before Start so Reset can restore it.
    /// </summary>
    private void Awake() {
        defaultSprite = toggleBackground.sprite;
    }

    /// <summary>
    /// Applies the starting colour for the toggle's initial value.
    /// </summary>
    private void Start() {
        OnToggleValueChanged(Toggle.isOn);
    }

    public void Reset() {
        if (errorMessage) {
            errorMessage.Hide();
        }
        toggleBackground.sprite = defaultSprite;
    }

    public void DisplayError() {
        if (errorMessage) {
            errorMessage.Display();
        }
        toggleBackground.sprite = errorSprite;
    }

    public void OnToggleValueChanged(bool isOn) {
        Reset();
        if (!isOn) {
            toggleBackground.color = Color.white;
            return;
        }
        toggleBackground.color = Color.black;
    }
}
