/*
 * Wraps a TextMeshPro input field with an error state and enabled or disabled looks. Reset
 * restores the normal sprite and hides the error, Clear also empties the text, and ShowError swaps
 * in the error sprite and shows the message. Disable fades the whole object to half opacity
 * through a CanvasGroup and blocks typing, and Enable reverses it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoginInput : MonoBehaviour {

    public TMP_InputField InputField { get { return inputField; } }
    /// <summary>
    /// Same field as InputField, under a second name.
    /// </summary>
    public TMP_InputField Input { get { return inputField; } }

    float disableAlpha = 0.5f;

    [SerializeField]
    private TMP_InputField inputField;
    [SerializeField]
    private Image inputFieldImage;
    [SerializeField]
    private GameObject errorSection;
    [SerializeField]
    private TextMeshProUGUI errorText;
    [SerializeField]
    private Sprite errorSprite;
    [SerializeField]
    private Sprite normalSprite;

    private CanvasGroup myCanvasGroup;

    private void Awake()
    {
        myCanvasGroup = this.gameObject.GetOrAddComponent<CanvasGroup>();
    }

    // Use this for initialization
    void Start () {
        Reset();
        Enable();
	}

    public void Reset()
    {
        inputFieldImage.sprite = normalSprite;
        errorSection.SetActive(false);
        errorText.text = "";
    }
    public void Clear()
    {
        Reset();
        inputField.text = "";
    }

    public void ShowError(string message)
    {
        inputFieldImage.sprite = errorSprite;
        errorSection.SetActive(true);
        errorText.text = message;
        // Sizing the row to the text's preferred height lets multi-line messages fit; errorSection
        // must carry a LayoutElement.
        errorSection.GetComponent<LayoutElement>().minHeight = errorText.preferredHeight;
    }

    /// <summary>
    /// Disable and Enable fetch or add the CanvasGroup themselves, so they also work when called
    /// before Awake.
    /// </summary>
    public void Disable()
    {
        if(myCanvasGroup == null)
        {
            myCanvasGroup = this.gameObject.GetOrAddComponent<CanvasGroup>();
        }

        myCanvasGroup.alpha = disableAlpha;
        inputField.interactable = false;
    }

    public void Enable()
    {
        if (myCanvasGroup == null)
        {
            myCanvasGroup = this.gameObject.GetOrAddComponent<CanvasGroup>();
        }

        myCanvasGroup.alpha = 1;
        inputField.interactable = true;
    }
}
