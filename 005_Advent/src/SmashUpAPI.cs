/*
 * Fetches a catalog item and its selection data, fills a recipient dropdown, and posts the chosen
 * option's id to a playlist service. The returned playlist JSON drives video playback through the
 * AVPro MediaPlayer, and its WebVTT subtitles are downloaded and rewritten as an SRT file. The
 * same playlist JSON is embedded in forms posted to the user's outbox for email, SMS or copy-link
 * sends. State moves through fields: GatherBaseData fills contentData and the dropdown,
 * GetUserData fills userData, and GetPlaylistData fills playlistData and playlistDataString. The
 * send methods need userData and playlistDataString set first, and StartVideo needs playlistData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using Advent.Cap;
using Advent.Core;
using RenderHeads.Media.AVProVideo;
using RenderHeads.Media.AVProVideo.Demos;

public class SmashUpAPI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so callers elsewhere can reach the component in the scene.
    /// </summary>
    public static SmashUpAPI Instance;

    /// <summary>
    /// Placed between LoginConfig.V2Domain and the content id when GatherBaseData builds the
    /// catalog URL.
    /// </summary>
    private string catalogPath = "/catalog/content/";
    /// <summary>
    /// Static, so it outlives this component; only GetText fills it and ClearData empties it.
    /// </summary>
    public static Texture thumbnailImage;

    public GameObject mediaObject;
    public MediaPlayer mediaPlayer;
    public MediaPlayerUI mediaPlayerUI;
    public SmashupUIManager SelectionPanel_Desk;
    public SmashupUIManager SelectionPanel_Mobile;
    /// <summary>
    /// Chosen once in Awake by device type; it shows email errors and handles the back button.
    /// </summary>
    private SmashupUIManager CurrentPanel;
    public TMP_Dropdown DropdownMenu_Mobile;
    public TMP_Dropdown DropdownMenu_Desktop;
    //The data that contains paths to data that has files - not publishable
    private JObject baseData;
    /// <summary>
    /// Parsed from playlistDataString; StartVideo reads playlist_url from it.
    /// </summary>
    private JObject playlistData;
    /// <summary>
    /// Kept as raw text because every send form embeds it, URI-escaped, under the NETA key.
    /// </summary>
    private string playlistDataString;

    //The data that contains the thumbnail images and selection data
    private JObject contentData;
    private JObject userData;
    //Dictionary that maps from selection names to ids
    public Dictionary<string, string> optionDict = new Dictionary<string,string>();
    public GameObject BackButton;
    public GameObject ExitButton;

    /// <summary>
    /// Persists between videos, and StartVideo reapplies it to subtitleObj.
    /// </summary>
    private bool subtitlesActive = false;
    public GameObject subtitleObj;

    /// <summary>
    /// Set in CopyLinkExternal from the card's pickup URL; both copy methods share this value.
    /// </summary>
    private string FinalLink = "";
    /// <summary>
    /// Overwritten by the catalog item's title once GatherBaseData's first request succeeds.
    /// </summary>
    public string SmashTitle = "Smash Up"; 

    public static Texture GetThumbnailTexture()
    {
        return thumbnailImage;
    }

    /// <summary>
    /// Leaves userData, playlistData and optionDict as they are.
    /// </summary>
    public void ClearData()
    {
        baseData = null;
        thumbnailImage = null;
        contentData = null;
    }

    private IEnumerator Delay(float delay, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        onComplete?.Invoke();
    }

    /// <summary>
    /// Both panels are hidden first and then only the device-appropriate one is shown, so exactly
    /// one panel is visible. Both dropdowns get listeners whichever device is in use.
    /// </summary>
    private void Awake()
    {
        if (Instance != null) { Destroy(this.gameObject); }
        Instance = this;

        if (DeviceUtils.isMobileDevice())
        {
            CurrentPanel = SelectionPanel_Mobile;
        }
        else
        {
            CurrentPanel = SelectionPanel_Desk;
        }

        SelectionPanel_Desk.gameObject.SetActive(false);
        SelectionPanel_Mobile.gameObject.SetActive(false);
        CurrentPanel.gameObject.SetActive(true);
        CurrentPanel.Initiate();
        DropdownMenu_Desktop.onValueChanged.AddListener(SelectionPanel_Desk.OnDropDownChange);
        DropdownMenu_Mobile.onValueChanged.AddListener(SelectionPanel_Mobile.OnDropDownChange);

        // Playback end is handled through these events, not by polling.
        mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
    }

    private void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        //We hsouldn't have to do this, I had to do this because the 'End Reached' is not actually reached on the device
        //It's still good to have it here because this seems to be iOS specific and it may be fixed down the road
        if (et == MediaPlayerEvent.EventType.FinishedPlaying)
        {
            ExitVideo();
        }
    }

    /// <summary>
    /// Mobile opens the native share sheet with the link; desktop writes it to the system
    /// clipboard.
    /// </summary>
    public void CopyLinkToClipboard()
    {   
        if (DeviceUtils.isMobileDevice())
        {
            new NativeShare().SetText(FinalLink).Share();
        }
        else
        {
            GUIUtility.systemCopyBuffer = FinalLink;
        }
    }

    public void CopyLinkMobile()
    {
        new NativeShare().SetText(FinalLink).Share();
    }

    /// <summary>
    /// Runs two chained GETs: the catalog item, then the selection-data URL it names. onComplete
    /// fires only after both succeed and the dropdown is built. When offline it returns without
    /// calling either callback.
    /// </summary>
    public void GatherBaseData(System.Action onComplete, System.Action<string> onError)
    {
        if(IsInternetConnectionLost())
        {
            DisplayInternetError();
            return;
        }

        // Example: domain + "/catalog/content/" + content id + "?client_id=" + client id.
        string URLString = LoginConfig.V2Domain + catalogPath + LoginConfig.SmashUpContentID + "?client_id=" + LoginConfig.clientID;
        bool imageLoaded = false;
        bool contentLoaded = false;
        StartCoroutine(GetJSON(URLString, (data) =>
        {
            this.baseData = data;
            var thumbnailPath = data["item"]["assets"]["master"][0].Value<string>();
            // The first selection-data asset is used as an absolute URL for the second request.
            var contentPath = data["item"]["assets"]["selection-data"][0].Value<string>();

            SmashTitle = data["item"]["title"].Value<string>();
            StartCoroutine(GetJSON(contentPath, (_contentData) =>
            {
                BuildNameSelectionDictionary(_contentData);
                this.contentData = _contentData;
                contentLoaded = true;
                onComplete?.Invoke();
            }, onError));
        }, onError));
    }

    /// <summary>
    /// Returns without invoking OnComplete when offline or when no OauthToken is stored. The send
    /// methods read userData, so they depend on this finishing first.
    /// </summary>
    public void GetUserData(Action OnComplete)
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            return;
        }

        if (PlayerPrefs.GetString("OauthToken") == "")
        {
            return;
        }

        // The token is URL-escaped before being formatted into the request template along with the
        // client id.
        string URLString = string.Format(LoginConfig.UserIDRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), LoginConfig.clientID);

        // Uses the overload without a failure callback, so a failed request leaves userData
        // unchanged and OnComplete uncalled.
        StartCoroutine(GetJSON(URLString, (data)=>
        {
            userData = data.ToObject<JObject>();

            OnComplete?.Invoke();
        }));
    }

    /// <summary>
    /// Posts a copy-type send, reads the first details URL from the response and GETs that card. It
    /// then PUTs a sent status and finally invokes OnComplete and shares or copies the pickup link.
    /// </summary>
    public void CopyLinkExternal(string msg, Action OnComplete)
    {
        CopyLinkInternal(msg, (data) =>
        {
            JObject _data = (JObject)JsonConvert.DeserializeObject(data);
            string URLString = _data["rels"]["details"][0].Value<string>();
            if(!URLString.Contains("oauth_token"))
            {
                string oAuthToken = UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken"));
                // Example: ".../card/5" becomes ".../card/5?oauth_token=T", while ".../card/5?x=1"
                // gets "&oauth_token=T".
                string oAuthSymbol = URLString.Contains("?") ? "&" : "?";
                URLString = URLString + oAuthSymbol + "oauth_token=" + oAuthToken;
            }
            StartCoroutine(GetJSON(URLString, (_data)=>
            {   
                string cardURL = _data["item"]["website_pickup_url"].Value<string>();
                StartCoroutine(SendCardStatus(URLString, (s)=>
                {
                    // OnComplete runs before the link is copied or shared.
                    OnComplete?.Invoke();
                    CopyLinkToClipboard();
                }));
                // This assignment runs before the PUT finishes, because its callback arrives in a
                // later frame, so FinalLink is already set when CopyLinkToClipboard reads it.
                FinalLink = cardURL;
            }));

        });
    }

    /// <summary>
    /// Expects userData and playlistDataString to be loaded. The sender is a one-entry JSON object
    /// mapping first name to "copy:" plus email, and the recipient is a fixed entry.
    /// </summary>
    private void CopyLinkInternal(string msg, Action<string> OnComplete)
    {
        var userData = this.userData;

        // JsonConvert.ToString yields a quoted, escaped JSON string literal, so NETA holds the
        // playlist JSON as a string, not as a nested object.
        string personalization = "{\"Msg\": " + JsonConvert.ToString(msg) + ", \"NETA\": " + JsonConvert.ToString(Uri.EscapeUriString(playlistDataString)) + "}";
        string sender = "{" + JsonConvert.ToString(userData["item"]["first_name"].Value<string>()) + ":" + JsonConvert.ToString("copy:" + userData["item"]["email"].Value<string>()) + "}";
        string recipient = "[{ \"Nobody\": \"copy:Nobdy@email.com\"}]";
        WWWForm form = new WWWForm();

        form.AddField("product_number", LoginConfig.SmashUpContentID);
        form.AddField("personalizations", personalization);
        form.AddField("sender", sender);
        form.AddField("recipients", recipient);

        // Posts to the outbox URL from userData; failures go to OnError and may set a panel error
        // message.
        StartCoroutine(SendViaEmailRoutine(userData["rels"]["outbox"].Value<string>(), form, (a) => {OnComplete?.Invoke(a);}, OnError));
    }

    /// <summary>
    /// Drops the server's response text and only signals completion.
    /// </summary>
    public void SendViaEmailExternal(string msg, string outEmail, string OutName, Action OnComplete)
    {
        SendViaEmail(msg, outEmail, OutName, (a) =>
        {
            OnComplete?.Invoke();
        });
    }

    private void SendViaEmail(string msg, string outEmail, string outName, Action<string> OnComplete)
    {
        var userData = this.userData;

        string personalizations = "{\"Msg\": " + JsonConvert.ToString(msg) + ", \"NETA\": " + JsonConvert.ToString(Uri.EscapeUriString(playlistDataString)) + "}";
        string sender = "{" + JsonConvert.ToString(userData["item"]["first_name"].Value<string>()) + ":" + JsonConvert.ToString("mailto:" + userData["item"]["email"].Value<string>()) + "}";
        string recipient = "[{" + JsonConvert.ToString(outName) + ": " + JsonConvert.ToString("mailto:" + outEmail) + "}]";

        WWWForm form = new WWWForm();
        form.AddField("product_number", LoginConfig.SmashUpContentID);
        form.AddField("personalizations", personalizations);
        form.AddField("sender", sender);
        form.AddField("recipients", recipient);

        StartCoroutine(SendViaEmailRoutine(userData["rels"]["outbox"].Value<string>(), form, (a) => {OnComplete?.Invoke(a);}, OnError));
    }

    public void SendViaSMSExternal(string msg, string outEmail, string OutName, Action OnComplete)
    {
        SendViaSMS(msg, outEmail, OutName, (a) =>
        {
            OnComplete?.Invoke();
        });
    }

    /// <summary>
    /// The outEmail argument carries the phone number here. The sender keeps its mailto scheme,
    /// while the recipient and delivery_method use smsviaserver.
    /// </summary>
    private void SendViaSMS(string msg, string outEmail, string outName, Action<string> OnComplete)
    {
        var userData = this.userData;

        string personalizations = "{\"Msg\": " + JsonConvert.ToString(msg) + ", \"NETA\": " + JsonConvert.ToString(Uri.EscapeUriString(playlistDataString)) + "}";
        string sender = "{" + JsonConvert.ToString(userData["item"]["first_name"].Value<string>()) + ":" + JsonConvert.ToString("mailto:" + userData["item"]["email"].Value<string>()) + "}";
        string recipient = "[{" + JsonConvert.ToString(outName) + ": " + JsonConvert.ToString("smsviaserver:" + outEmail) + "}]";
        string deliveryMethod = "smsviaserver";
        WWWForm form = new WWWForm();
        form.AddField("product_number", LoginConfig.SmashUpContentID);
        form.AddField("delivery_method", deliveryMethod);
        form.AddField("personalizations", personalizations);
        form.AddField("sender", sender);
        form.AddField("recipients", recipient);

        StartCoroutine(SendViaEmailRoutine(userData["rels"]["outbox"].Value<string>(), form, (a) => {OnComplete?.Invoke(a);}, OnError));
    }

    private void OnError(string errortype, string error)
    {

    }

    public bool NameSelectionComplete()
    {
        if(DeviceUtils.isMobileDevice())
        {
            // Index 0 is the "Select a recipient" placeholder, so any nonzero index is a real
            // choice.
            return DropdownMenu_Mobile.value != 0;
        }
        else
        {
            return DropdownMenu_Desktop.value != 0;
        }
    }

    /// <summary>
    /// Reads the first two entries of choice group c0 and merges their choices into one list that
    /// starts with the placeholder. Values within the first group must be unique, because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    private void BuildNameSelectionDictionary(JObject _data)
    {
        var groupC0Male = _data["customizations"]["choice-groups"]["c0"][0]["choices"].ToString();
        var groupC0Female = _data["customizations"]["choice-groups"]["c0"][1]["choices"].ToString();

        var names = new List<string>();
        optionDict = new Dictionary<string, string>();
        names.Add("Select a recipient");

        var optionsMale = JsonConvert.DeserializeObject<List<SelectionOption>>(groupC0Male);
        foreach(var option in optionsMale)
        {
            names.Add(option.value);
            optionDict.Add(option.value, option.id);
        }
        
        var optionsFemale = JsonConvert.DeserializeObject<List<SelectionOption>>(groupC0Female);
        foreach(var option in optionsFemale)
        {
            // Deduplication is by display name, so for a name present in both groups the first
            // group's id is the one kept.
            if (!names.Contains(option.value))
            {
                names.Add(option.value);
                optionDict.Add(option.value, option.id);
            }
        }

        // Only the dropdown for the current device type receives the options.
        if (DeviceUtils.isMobileDevice())
        {
            DropdownMenu_Mobile.AddOptions(names);
            DropdownMenu_Mobile.RefreshShownValue();
        }
        else
        {
            DropdownMenu_Desktop.AddOptions(names);
            DropdownMenu_Desktop.RefreshShownValue();
        }
    }

    /// <summary>
    /// When the selection is the placeholder or an unknown name, nothing is requested and
    /// OnComplete is never called.
    /// </summary>
    public void GetPlaylistData(System.Action OnComplete)
    {
        string dropdownString = "";
        if (DeviceUtils.isMobileDevice())
        {
            dropdownString = DropdownMenu_Mobile.options[DropdownMenu_Mobile.value].text;
        }
        else
        {
            dropdownString = DropdownMenu_Desktop.options[DropdownMenu_Desktop.value].text;
        }
        if (optionDict.ContainsKey(dropdownString))
        {
            string id = optionDict[dropdownString];
            GetPlaylistDataRoutine(id, OnComplete);
        }
    }

    private void GetPlaylistDataRoutine(string id, System.Action OnComplete)
    {
        // Example: id "7" and content id 123 give {"pn": 123, "choices": {"c0": "7"}}. The content
        // id is inserted unquoted, so it must already be valid JSON.
        string data = "{\"pn\": " + LoginConfig.SmashUpContentID + ", \"choices\": {\"c0\": " + JsonConvert.ToString(id) + "}}";
        WWWForm form = new WWWForm();
        form.AddField("data", data);
        // Chains three steps: post the selection, store and parse the playlist, then download the
        // VTT and convert it to SRT. OnComplete runs only if all three succeed.
        StartCoroutine(SendSelectionDataRoutine(form, (msg) =>
        {
            playlistDataString = msg;
            playlistData = (JObject)JsonConvert.DeserializeObject(playlistDataString);
            StartCoroutine(GetSubtitles(Uri.EscapeUriString(playlistData["vtt_url"].Value<string>()), (output) =>
            {
                ConvertToSrt(output, OnComplete);
            }, OnError));
        }, OnError));
    }

    public void OnBackButtonPressed()
    {
        CurrentPanel.BackButtonFromLogin();
    }

    /// <summary>
    /// Playback starts only after the playlist and subtitle file are ready.
    /// </summary>
    public void OnPreview()
    {
        GetPlaylistData(()=>
        {
            StartVideo();
        });
    }

    /// <summary>
    /// Reverses StartVideo: it hides the player, swaps the buttons back, resumes music, closes the
    /// media and shows the current panel again.
    /// </summary>
    public void ExitVideo()
    {
        mediaObject.SetActive(false);
        BackButton.SetActive(false);
        ExitButton.SetActive(true);
        MusicPlayer.instance.Play();
        mediaPlayerUI.ReturnGlobalUI();
        mediaPlayer.CloseMedia();
        CurrentPanel.gameObject.SetActive(true);
    }

    private void StartVideo(Action OnComplete = null)
    {
        // Guards against previewing before a selection has loaded the playlist.
        if (playlistData == null || playlistData["playlist_url"] == null)
        {
            OnError("No playlist data found. Please select an option first.", "");
            return;
        }

        BackButton.SetActive(true);
        ExitButton.SetActive(false);

        mediaObject.SetActive(true);
        SelectionPanel_Desk.gameObject.SetActive(false);
        SelectionPanel_Mobile.gameObject.SetActive(false);
        MusicPlayer.instance.Stop();

        mediaPlayer.SideloadSubtitles = true;
        // Loads english.srt from the persistent data folder. ConvertToSrt names its output after
        // the VTT file, so subtitles appear only when the downloaded file is english.vtt.
        mediaPlayer.EnableSubtitles(new MediaPath("english.srt", MediaPathType.RelativeToPersistentDataFolder));
        mediaPlayer.OpenMedia(new MediaPath("https:" + playlistData["playlist_url"].Value<string>(), MediaPathType.AbsolutePathOrURL), true);

        SelectionPanel_Desk.ResetPreviewButtons();
        SelectionPanel_Mobile.ResetPreviewButtons();
        // Reapplies the saved toggle, so the subtitle state carries over from the previous video.
        subtitleObj.SetActive(subtitlesActive);
    }

    public void ToggleSubtitles()
    {
        subtitlesActive = !subtitlesActive;

        subtitleObj.SetActive(subtitlesActive);
    }

    /// <summary>
    /// First pass numbers each cue from 1, changes the timing line's '.' to ',', strips cue
    /// settings and copies caption lines up to a blank line. The header and any text outside cues
    /// are dropped. The second pass adds missing hour fields. Any exception aborts the conversion
    /// and OnComplete is not called.
    /// </summary>
    private void ConvertToSrt(string filePath, Action OnComplete = null)
    {
        try
        {
            string path = System.IO.Path.GetDirectoryName(filePath);
            string file = System.IO.Path.GetFileNameWithoutExtension(filePath);
            using (System.IO.StreamReader reader = new System.IO.StreamReader(filePath))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int captionNumber = 1;
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (IsTimecode(line))
                    {
                        sb.AppendLine(captionNumber.ToString());
                        captionNumber++;
                        // Example: "00:01.000 --> 00:04.500 align:start" becomes "00:01,000 -->
                        // 00:04,500 " after this line and DeleteCueSettings.
                        line = line.Replace('.', ',');
                        line = DeleteCueSettings(line);
                        sb.AppendLine(line);
                        bool captionWasFound = false;
                        while (true)
                        {
                            // A timing line at end of file with no caption throws, and the outer
                            // catch ends the whole conversion.
                            if (reader.EndOfStream)
                            {
                                if (captionWasFound)
                                {
                                    break;
                                }
                                else 
                                { 
                                    throw new Exception("Corrupted file: Found timecode without caption"); 
                                }
                            }

                            line = reader.ReadLine();
                            if (string.IsNullOrEmpty(line) || string.IsNullOrWhiteSpace(line))
                            {
                                // The blank line is kept so that SRT blocks stay separated.
                                sb.AppendLine();
                                break;
                            }
                            else
                            {
                                captionWasFound = true;
                                sb.AppendLine(line);
                            }
                        }
                    }
                }

                string fileName = file + ".srt";
                // The output goes next to the VTT file with the same base name and an .srt
                // extension.
                string newFile = path + "/" + fileName;
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(newFile))
                {
                    writer.Write(sb);
                }

                string[] srtLines = System.IO.File.ReadAllLines(newFile);
                for (int i = 0; i < srtLines.Length; i++)
                {
                    if (IsTimecode(srtLines[i]))
                    {
                        // Tracing "00:01,000 --> 00:04,500 ": endTime is "00:04". TimeSpan.Parse
                        // reads that as 00:04:00, whose string differs, so "00:" is inserted after
                        // the arrow. The start is handled the same way, giving "00:00:01,000 -->
                        // 00:00:04,500 ".
                        int endStart = srtLines[i].IndexOf('>') + 2;
                        string endTime = srtLines[i].Substring(endStart, srtLines[i].LastIndexOf(",") - endStart);
                        try
                        {
                            TimeSpan endSpan = TimeSpan.Parse(endTime);
                            // An end time that already has hours, such as "00:00:04", parses back
                            // to the same string and is left alone.
                            if (endTime != endSpan.ToString())
                            {
                                srtLines[i] = srtLines[i].Replace("--> ", "--> 00:");
                            }

                            string startTime = srtLines[i].Substring(0, srtLines[i].IndexOf(","));
                            TimeSpan startSpan = TimeSpan.Parse(startTime);
                            if (startTime != startSpan.ToString())
                            {
                                srtLines[i] = "00:" + srtLines[i];
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                System.IO.File.WriteAllLines(newFile, srtLines);

                OnComplete?.Invoke();
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// When offline it returns without any callback. HTTP failures go to OnError, and a success
    /// parses the body as a JObject, so the response must be a JSON object.
    /// </summary>
    private IEnumerator GetJSON(string url, Action<JObject> OnComplete)
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        UnityWebRequest Content = UnityWebRequest.Get(url);

        yield return Content.SendWebRequest();

        if (Content.result == UnityWebRequest.Result.ConnectionError || Content.result == UnityWebRequest.Result.ProtocolError)
        {
            OnError("Request failed: ", Content.error);
        }
        else
        {
            var userData = (JObject)JsonConvert.DeserializeObject(Content.downloadHandler.text);
            OnComplete?.Invoke(userData);
        }
    }

    /// <summary>
    /// Runs the two-argument version as a nested coroutine. succeeded changes only when that
    /// version's success callback runs, so being offline or a failed request both end in
    /// onFailure("Request failed").
    /// </summary>
    private IEnumerator GetJSON(string url, Action<JObject> OnComplete, Action<string> onFailure)
    {
        bool succeeded = false;
        yield return GetJSON(url, (d) =>
        {
            succeeded = true;
            OnComplete?.Invoke(d);
        });
        if (!succeeded)
        {
            onFailure?.Invoke("Request failed");
        }
    }

    /// <summary>
    /// Saves the body under the persistent data path, named after the URL's last segment. Example:
    /// ".../subs/english.vtt" is saved as "&lt;persistent&gt;/english.vtt". Unlike GetJSON, it does
    /// not check reachability first.
    /// </summary>
    private IEnumerator GetSubtitles(string url, Action<string> OnComplete, Action<string, string> OnError)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                OnError("Get VTT Error", www.error);
            }
            else
            {
                string filePath = string.Format("{0}/{1}", Application.persistentDataPath, System.IO.Path.GetFileName(url));

                System.IO.File.WriteAllText(filePath, www.downloadHandler.text);

                OnComplete(filePath);
            }
        }
    }

    /// <summary>
    /// Downloads an image as a texture into the static thumbnailImage; any non-success result goes
    /// to OnError.
    /// </summary>
    private IEnumerator GetText(string url, Action OnComplete)
    {
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result != UnityWebRequest.Result.Success)
            {
                OnError("Get Thumbnail Error", uwr.error);
            }
            else
            {
                thumbnailImage = DownloadHandlerTexture.GetContent(uwr);
                OnComplete?.Invoke();
            }
        }
    }

    /// <summary>
    /// Posts the selection form to a fixed playlist endpoint and passes the raw response body to
    /// OnComplete.
    /// </summary>
    private IEnumerator SendSelectionDataRoutine(WWWForm data, Action<string> OnComplete = null, Action<string, string> OnError = null)
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        string url = "https://playlist.smashup.example/playlist";
        using (UnityWebRequest uwr = UnityWebRequest.Post(url, data))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                OnError("Send Selection Error", uwr.downloadHandler.text);
            }
            else
            {
                OnComplete?.Invoke(uwr.downloadHandler.text);
            }
        }
    }

    private IEnumerator SendViaEmailRoutine(string url, WWWForm data, Action<string> OnComplete = null, Action<string, string> OnError = null)
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        using (UnityWebRequest uwr = UnityWebRequest.Post(url, data))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                OnError("Send Selection Error", uwr.downloadHandler.text);
                // The error body is checked for purchase, then email, then phone, and only the
                // first match sets a panel message; other errors show none.
                if (uwr.downloadHandler.text.Contains("purchase"))
                {
                    CurrentPanel.SetEmailError("Send requires a purchase");
                }
                else if (uwr.downloadHandler.text.Contains("email"))
                {
                    CurrentPanel.SetEmailError("Email address is invalid");
                }
                else if (uwr.downloadHandler.text.Contains("phone"))
                {
                    CurrentPanel.SetEmailError("Phone number is invalid");
                }
            }
            else
            {
                OnComplete?.Invoke(uwr.downloadHandler.text);
            }
        }
    }

    private IEnumerator SendCardStatus(string url, Action<string> OnComplete = null)
    {
        if (IsInternetConnectionLost())
        {
            DisplayInternetError();
            yield break;
        }

        WWWForm data = new WWWForm();
        data.AddField("send_status", "sent");

        byte[] sendData = System.Text.Encoding.UTF8.GetBytes("sent");
        // The body sent is the raw bytes of "sent", and the request goes to the card's details URL
        // with its oauth token.
        using (UnityWebRequest uwr = UnityWebRequest.Put(url, sendData))
        {
            yield return uwr.SendWebRequest();
            if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError)
            {
                OnError("Send Card Error", uwr.downloadHandler.text);
            }
            else
            {
                OnComplete(uwr.downloadHandler.text);
            }
        }
    }

    #region Process Video File
    private bool IsTimecode(string line)
    {
        // Any line containing "-->" counts as a timing line, including caption text that happens
        // to contain it.
        return line.Contains("-->");
    }


    private bool IsTimecode2(string line)
    {
        return line.Contains("->");
    }

    /// <summary>
    /// Copies characters up to the first ASCII letter, checked case-insensitively. Cue settings
    /// such as "align:start" begin with letters, so everything from them onward is dropped.
    /// </summary>
    private string DeleteCueSettings(string line)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char ch in line)
        {
            char loweredChar = Char.ToLower(ch);
            if (loweredChar >= 'a' && loweredChar <= 'z')
            {
                break;
            }
            else
            {
                sb.Append(ch);
            }
        }
        return sb.ToString();
    }
    #endregion

    private static bool IsInternetConnectionLost()
    {
        // Checks only whether the device reports no network reachability; a server that is down
        // still counts as connected.
        return (Application.internetReachability == NetworkReachability.NotReachable);
    }

    private void DisplayInternetError()
    {
    }
}
