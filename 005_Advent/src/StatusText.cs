using TMPro;
using UnityEngine;

public class StatusText : MonoBehaviour
{
    // THIS HANDLES HTE STATUS TEXT THAT IS SHOWN WHEN NAVIGATING THROUGH THE LOGIN PROCESS

    [SerializeField] private TextMeshProUGUI label;

    void Start()
    {
        if (label != null)
            label.text = "Status: Waiting for login...";
    }

    void OnEnable()
    {
        // The subscription follows the component's enabled state, so updates stop while it is
        // disabled.
        DeepLinkHandlerEvent.OnDeepLinkReceived += UpdateStatus;
    }

    void OnDisable()
    {
        DeepLinkHandlerEvent.OnDeepLinkReceived -= UpdateStatus;
    }

    void UpdateStatus(string url, string token, string provider)
    {
        if (label == null)
            return;

        // The token itself is not shown on screen, only whether one was received; the link is
        // shown without its query, which carries the token.
        label.text = $"Status: Login Complete!\nDeep Link: {(url ?? string.Empty).Split('?')[0]}\nToken: {(string.IsNullOrEmpty(token) ? "none" : "received")}\nProvider: {provider}";
    }
}
