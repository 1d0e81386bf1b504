/*
 * Sends a typed activation code to the card service as a form POST through JanusClient and acts on
 * the reply. While a request runs, codeInput and submitButton are disabled. The success and error
 * handlers re-enable the input, and enoughChars decides whether submitting is allowed again. A
 * reply with item.activated true stores item.site in PlayerPrefs and, two seconds later, hides
 * this panel and shows downloadDisplay. A right click pastes the clipboard into the field when it
 * matches one of two code patterns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using System;
using System.Text.RegularExpressions;


public class Activate : MonoBehaviour
{
    public Canvas downloadDisplay;

    public TMP_InputField codeInput;
    public Image codeInputBackground;
    public TMP_Text inputText;
    public TMP_Text output;
    public GameObject successText;
    public UnityEngine.UI.Button submitButton;

    Color outputTextColor;

    JanusClient janusClient;
    string clientId;
    const string activationPlayerPrefKey = "GAME_ACTIVATED";
    const string stageDomain = "https://stage.api.cardservice.example/simple";
    const string prodDomain = "https://api.cardservice.example/simple";

    void Start()
    {
        // goActivated runs first, so on start this panel is deactivated and downloadDisplay is
        // shown.
        goActivated();
        clientId = "YOUR_CLIENT_ID";
        janusClient = new JanusClient();
        outputTextColor = output.color;
    }

    public void activate()
    {
        output.text = "Attempting to activate product...";
        output.color = outputTextColor;
        var code = codeInput.text;

        // Both controls stay locked until doRequest's handler runs, so the same code cannot be
        // sent again while the first request is in flight.
        codeInput.interactable = false;
        submitButton.interactable = false;
        StartCoroutine(doRequest(code));
    }

    public void goActivated()
    {
        this.gameObject.SetActive(false);
        downloadDisplay.gameObject.SetActive(true);
        submitButton.gameObject.SetActive(false);
    }

    IEnumerator doRequest(string code)
    {
        Dictionary<string, string> postParams = new Dictionary<string, string>
        {
            { "code", code }
        };

        UnityWebRequest www = janusClient.makePost("/digital-gift/activate", postParams);
        yield return www.SendWebRequest();

        // Transport failures and HTTP error statuses go to onError. Any other completed reply is
        // parsed as a success body.
        if (www.isNetworkError || www.isHttpError)
        {
            onError(www);
        }
        else
        {
            onSuccess(www);
        }
    }

    void onSuccess(UnityWebRequest www)
    {
        var response = JsonUtility.FromJson<ActivateResponse>(www.downloadHandler.text);
        var item = response.item;

        if (item.activated)
        {
            codeInput.gameObject.SetActive(false);
            output.gameObject.SetActive(false);
            successText.SetActive(true);
            PlayerPrefs.SetString(activationPlayerPrefKey, item.site);
            // Invoke finds the method by its name string, so renaming goActivated would stop the
            // switch without a compile error.
            Invoke("goActivated", 2f);
        }
        else
        {
            output.text = "Invalid Activation code";
            output.color = new Color(204f, 0f, 0f, 1f);
            codeInputBackground.color = new Color(204f, 0f, 0f, 0.4f);
            enoughChars();
            codeInput.interactable = true;
        }
    }

    void onError(UnityWebRequest www)
    {
        enoughChars();
        //if we got a HTTP response that looks like a janus error, handle it - otherwise if we got a non-valid response
        //then we may have gotten errors from the gateway/load balancer and should display a standardized error

        var looksLikeJanus = looksLikeJanusResponse(www);
        // A body containing "error_id" is parsed as a structured error. Anything else, such as a
        // gateway page, gets a generic message.
        if (looksLikeJanus)
        {
            var error = JsonUtility.FromJson<ActivateValidationError>(www.downloadHandler.text);
            // ToUpper makes this check case-insensitive, so "invalid" also shows the format
            // message.
            if (error.error.type.ToUpper() == "INVALID")
            {
                output.text = "Invalid Activation code format";
                output.color = new Color(204f, 0f, 0f, 1f);
                codeInputBackground.color = new Color(204f, 0f, 0f, 0.4f);
            }
            else
            {
                output.text = "Unknown Janus Error";
            }
        }
        else
        {
            output.text = "Unknown backend error";
        }

        codeInput.interactable = true;
    }

    bool looksLikeJanusResponse(UnityWebRequest www)
    {
        if (www.downloadHandler.text.Contains("error_id")) { return true; }
        return false;
    }

    void switchToStage()
    {
        // The constructor takes no settings, and JanusClient reads LoginConfig.Domain each time it
        // builds a URL, so the host depends on LoginConfig.
        janusClient = new JanusClient();
        output.text = "Switched to Stage";
    }

    void switchToProd()
    {
        janusClient = new JanusClient();
        output.text = "Switched to Production";
    }

    /// <summary>
    /// The text must be longer than 10 characters: an 11-character code enables submitting, and a
    /// 10-character one disables it.
    /// </summary>
    public void enoughChars()
    {
        // Enable submit button if there are enough characters for either digital gift or ad-astra
        if (codeInput.text.Length > 10)
        {
            submitButton.interactable = true;
        }
        else
        {
            submitButton.interactable = false;
        }
    }

    public void onSelect()
    {
        codeInputBackground.color = Color.white;
    }

    void Update()
    {
        //These are test functions to switch to stage and back to production
        //Control Shift D
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.LeftShift))
        {
            // GetKey is true on every frame the keys are held, so holding the combination rebuilds
            // the client every frame.
            switchToStage();
        }
        //Control Shift G
        else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.G) && Input.GetKey(KeyCode.LeftShift))
        {
            switchToProd();
        }

        if (Input.GetMouseButtonDown(1))
        {
            CheckReGex();
        }
    }

    public void ActivationQuit()
    {
        Application.Quit();
    }

    public void CheckReGex()
    {
        char[] charsToTrim = { '*', ' ', '\'' };
        string clipbard = GUIUtility.systemCopyBuffer;
        // Longer clipboard contents are ignored. A digital gift code is 38 characters ("DG" plus
        // 36), which fits.
        if (clipbard.Length > 45) { return; }

        // Matches upper-case letter groups of 5, 4 and 4, each separator being an optional space,
        // hyphen and space; "ABCDE - FGHI-JKLM" and "ABCDEFGHIJKLM" both match.
        Regex adAstraRegex = new Regex(@"^[A-Z]{5}\s?-?\s?[A-Z]{4}\s?-?\s?[A-Z]{4}$", RegexOptions.IgnorePatternWhitespace);
        // Requires "DG", then hex groups of 8-4-4-4-12 joined by hyphens. It is anchored only at
        // the start, so trailing text still matches.
        Regex digitalGiftRegex = new Regex(@"^DG[a-fA-F\d]{8}-[a-fA-F\d]{4}-[a-fA-F\d]{4}-[a-fA-F\d]{4}-[a-fA-F\d]{12}", RegexOptions.IgnorePatternWhitespace);


        MatchCollection adAstraMatches = adAstraRegex.Matches(clipbard.Trim(charsToTrim));
        MatchCollection digitalGiftMatches = digitalGiftRegex.Matches(clipbard.Trim(charsToTrim));

        if (adAstraMatches.Count > 0 || digitalGiftMatches.Count > 0)
        {
            codeInput.text = clipbard.Trim(charsToTrim);
        }
    }
}

/// <summary>
/// Shapes for JsonUtility: field names must equal the JSON keys of the activation reply, such as
/// item.activated and item.site.
/// </summary>
[Serializable]
public class ActivateResponse
{
    public Rels rels;
    public Item item;
}

[Serializable]
public class Rels
{
    public string self;
}

[Serializable]
public class Item
{
    public bool activated;
    public string site; //Offering UUID
}

[Serializable]
public class ActivateValidationError
{
    public ValidationError error;
}

[Serializable]
public class ValidationError
{
    public string type;
}
