/*
 * Shows the end-of-game panel with the final and best times as mm:ss. Its buttons either go to the
 * home base or just hide the panel. Visibility is switched on the first child only, so this object
 * stays active and its Start-time button listeners stay in place.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Mahjong_EndPanel : MonoBehaviour
{
    public Button DoneButton, PlayAgainButton, BoardSelectionButton;
    public TextMeshProUGUI FinalTimeText, BestTimeText;
    public SceneNavigationComponent sceneNav;

    private void Start()
    {
        DoneButton.onClick.AddListener(HandleDoneButton);
        PlayAgainButton.onClick.AddListener(HandlePlayAgainButton);
        BoardSelectionButton.onClick.AddListener(HandleBoardSelectionButton);
    }
    void HandleDoneButton()
    {

        sceneNav.GoToHomebase();

    }
    void HandlePlayAgainButton()
    {
        SetActive(false);
    }
    void HandleBoardSelectionButton()
    {
        SetActive(false);
    }
    private void Update()
    {
        
    }


    public void SetPanel(float endTime, float bestTime)
    {
        // Seconds are cut off, not rounded. For example, 125.7 gives minutes 2 and seconds 5,
        // shown as "02:05".
        int minutes = (int)(endTime / 60);
        int seconds = (int)(endTime - minutes * 60);
        int bestMinutes = (int)(bestTime / 60);
        int bestSeconds = (int)(bestTime - bestMinutes * 60);

        FinalTimeText.text = minutes.ToString("00") + ":" + seconds.ToString("00");
        BestTimeText.text = bestMinutes.ToString("00") + ":" + bestSeconds.ToString("00");
        SetActive(true);
    }

    /// <summary>
    /// Formats both times the same way as SetPanel and then shows the panel.
    /// </summary>
    public void OpenPanel(float endTime, float bestTime)
    {
        int minutes = (int)(endTime / 60);
        int seconds = (int)(endTime - minutes * 60);
        int bestMinutes = (int)(bestTime / 60);
        int bestSeconds = (int)(bestTime - bestMinutes * 60);

        FinalTimeText.text = minutes.ToString("00") + ":" + seconds.ToString("00");
        BestTimeText.text = bestMinutes.ToString("00") + ":" + bestSeconds.ToString("00");


        SetActive(true);
    }


    public void SetActive(bool isOn)
    {
        // The first child holds the visible content, so the panel needs at least one child.
        transform.GetChild(0).gameObject.SetActive(isOn);
    }
}
