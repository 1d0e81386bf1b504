using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is the base for the login screens. A subclass overriding Start must call base.Start, or the
/// submit button gets no listener.
/// </summary>
public abstract class LoginPage : MonoBehaviour
{
    [SerializeField]
    [Header("General UI Elements")]
    protected CanvasGroup canvasGroup;
    [SerializeField]
    protected Button submitButton;
    [SerializeField]
    protected GameObject submitButtonNormalText;
    [SerializeField]
    protected GameObject submitButtonAnimatedText;
    [SerializeField]
    protected LoginUIErrorMessage generalError;

    protected abstract void OnSubmitClicked();

    protected virtual void Start()
    {
        submitButton.onClick.AddListener(OnSubmitClicked);
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        ClearError();

        ToggleFields(true);
    }

    /// <summary>
    /// Hiding leaves the object active and only makes it invisible and unresponsive to input, so
    /// its state is kept until Show.
    /// </summary>
    public virtual void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        ToggleFields(false);
    }

    /// <summary>
    /// active false shows the animated text in place of the normal label. Either text object may be
    /// unassigned.
    /// </summary>
    public virtual void ToggleFields(bool active)
    {
        submitButton.interactable = active;
        if (submitButtonNormalText)
        {
            submitButtonNormalText.SetActive(active);
        }

        if (submitButtonAnimatedText)
        {
            submitButtonAnimatedText.SetActive(!active);
        }
    }

    public virtual void OnLoginError(LoginErrorMessageEvent e)
    {
        if (generalError != null)
            generalError.SetMessageAndDisplay(e.message);
        //There's a bug where if the shared login iPhone login gets an error, it goes into LoginLandingPage, and you cannot
        //get back to it, so this will just always allow you to press the sign in button, in case you want to try to login again
        ToggleFields(true);
    }

    public virtual void ClearError()
    {
        if (generalError)
        {
            generalError.Hide();
        }
    }

    protected virtual bool ValidateInput()
    {
        // do nothing unless overridden
        return true;
    }
}
