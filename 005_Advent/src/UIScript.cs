/*
 * Drives the sliding-puzzle UI: the options menu, board-size and picture choices, the help
 * toggles, the timer and move counter, and the overlay-picture hint and win animations. GameStart
 * saves the choices to PlayerPrefs, crops the chosen picture to a centred square, hands it to the
 * Controller and starts a game. canTime gates the timer: Update counts only while it is 0 and the
 * first move has been made, and StopTimer, GameWon and GameWon_AutoSolved increment it. The win
 * path fades in the overlay picture through a reusable DOTween sequence and then shows the win
 * screen.
 */
using Advent.Core;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class UIScript : MonoBehaviour
{

    public Controller gameController;
    [Header("Timer")]
    public int canTime;
    public float time;
    public TextMeshProUGUI timerText;
    int moves;
    [Header("Toggles")]
    int boardDesiredSizeIndex;
    int currentBoardSize;
    public int[] boardSizeArray;
    public Toggle[] sizeToggles;
    int boardDesiredPicIndex;
    public Texture2D[] boardPicArray;
    public Toggle[] picToggles;
    /// <summary>
    /// Persisted as TileHelpOptionsIndex; the toggle handlers set it to 0 through 3.
    /// </summary>
    int helpOptionsIndex;
    public Toggle noHelpToggle;
    public Toggle overlayPicToggle;
    public Toggle sidePicToggle;
    public TileSliderWinScript winScript;
    [Header("UI Components")]
    public TextMeshProUGUI moveCount;
    public GameObject winScreen;
    public GameObject menuScreen;
    public GameObject tempHelpButton;
    public GameObject startBotScreen;
    public ConfirmModal resetModal;
    [Header("Visible Pictures")]
    public SpriteRenderer overlayPicture;
    public SpriteRenderer sidePicture;

    //Options Menu Toggles
    private bool showHelpButton = false;
    private bool showSidePicture = false;

    private DG.Tweening.Sequence overlayPictureHintSequence;
    private DG.Tweening.Sequence overlayPictureWinSequence;

    // Use this for initialization
    void Awake()
    {
        winScreen.SetActive(false);
        SetOverlayPictureAlpha(0);
        sidePicture.color = new Color(255, 255, 255, 0);
        UpdateDisplayedRowCount();
        time = 0;
        // Starts stopped, so time only counts after StartTimer sets canTime to 0.
        canTime = 1;
        sizeToggles[boardDesiredSizeIndex].SetIsOnWithoutNotify(true);
    }

    private void UpdateDisplayedRowCount()
    {
        boardDesiredSizeIndex = PlayerPrefs.GetInt("TileBoardSizeIndex");
        // Maps index 0, 1 and 2 to 3, 4 and 5 rows; any other index leaves currentBoardSize
        // unchanged.
        if (boardDesiredSizeIndex == 0)
        {
            currentBoardSize = 3;
        }
        if (boardDesiredSizeIndex == 1)
        {
            currentBoardSize = 4;
        }
        if (boardDesiredSizeIndex == 2)
        {
            currentBoardSize = 5;
        }
    }

    public void StoreTileBoardSize()
    {
        PlayerPrefs.SetInt("TileBoardSizeIndex", boardDesiredSizeIndex);
    }

    // Update is called once per frame
    void Update()
    {
        if (canTime == 0 && gameController.firstMoveMade)
        {
            time += Time.deltaTime;

            int minutes = Mathf.FloorToInt(time / 60F);
            int seconds = Mathf.FloorToInt(time % 60F);

            timerText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
        }
    }

    /*
     * Unity UI calls this method
     * this method tells the controller to start setting up the game with the desired options
     * */
    public void GameStart()
    {
        PlayerPrefs.SetInt("TileBoardSizeIndex", boardDesiredSizeIndex);
        PlayerPrefs.SetInt("TileBoardPicIndex", boardDesiredPicIndex);
        PlayerPrefs.SetInt("TileHelpOptionsIndex", helpOptionsIndex);
        // The row count goes to a static field, which Tile and TileSliderWinScript read.
        Controller.numberOfRows = boardSizeArray[boardDesiredSizeIndex];

        Texture2D texture = boardPicArray[boardDesiredPicIndex];

        int smallerTextureSize = Mathf.Min(texture.width, texture.height);
        // logic to crop a centered square from the given puzzle image
        Rect spriteRect = new Rect(
            (texture.width - smallerTextureSize) / 2,
            (texture.height - smallerTextureSize) / 2,
            smallerTextureSize,
            smallerTextureSize
        );
        // Pixels-per-unit equals the square's side, so the sprite is one world unit wide, centred
        // on its pivot.
        Sprite display = Sprite.Create(texture, spriteRect, Vector2.one/2, smallerTextureSize);
        overlayPicture.sprite = display;
        SetOverlayPictureAlpha(0);
        // Resets both overlay sequences so a hint or win fade from the previous game does not
        // carry over.
        RewindOverlayPictureSequences();

        if (showSidePicture)
        {
            sidePicture.color = new Color(255, 255, 255, 255);
        }
        else
        {
            sidePicture.color = new Color(255, 255, 255, 0);
        }

        //Set Texture for  pieces
        menuScreen.SetActive(false);
        // A separate cropped copy is built because the pieces use a Texture2D rather than the
        // sprite's rect; Apply uploads the copied pixels.
        Texture2D tex = new Texture2D(smallerTextureSize, smallerTextureSize);  // crop the texture also
        tex.SetPixels(texture.GetPixels((int)spriteRect.x, (int)spriteRect.y,(int)spriteRect.width,(int)spriteRect.height));
        tex.Apply();
        gameController.texture = tex;
        time = 0;
        int minutes = Mathf.FloorToInt(time / 60F);
        int seconds = Mathf.FloorToInt(time % 60F);
        timerText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
        UpdateMoveCount(0);
        // The timer stays stopped for the new game until StartTimer is called.
        canTime = 1;

        gameController.StartGame();
    }

    //Menu Functions
    public void ShowOptionsMenu()
    {
        menuScreen.SetActive(true);

        boardDesiredSizeIndex = PlayerPrefs.GetInt("TileBoardSizeIndex", 0);
        Debug.Log("boardDesiredSizeIndex = " + boardDesiredSizeIndex);

        // UpdateDisplayedRowCount reads the same saved index again and reassigns
        // boardDesiredSizeIndex.
        UpdateDisplayedRowCount();
        sizeToggles[boardDesiredSizeIndex].SetIsOnWithoutNotify(true);
    }

    public void CloseOptionsMenu()
    {
        Debug.Log("CloseOptionsMenu");

        //If the puzzle hasn't generated yet then don't close the menu
        if (gameController.CheckPieceCount() < 1) return;
        menuScreen.SetActive(false);
    }
    
    //When the tileboardstate detects it has been won then it will call this
    public void GameWon()
    {
        InitOverlayPictureSequences();
        // The win sequence fades the picture in and shows winScreen only when it completes, so
        // winScreen appears about 2 seconds later.
        overlayPictureWinSequence.Restart();
        // Incrementing makes canTime nonzero and freezes the timer at the winning time.
        canTime++;
        // Uses the moves last passed to UpdateMoveCount and the current timer value.
        winScript.SetWinScreen(moves, time);
    }

    public void GameWon_AutoSolved()
    {
        StartCoroutine(ShowWinScreen_AutoSolved());
        canTime++;
    }

    private IEnumerator ShowWinScreen_AutoSolved()
    {
        yield return new WaitForSeconds(0.5f);
        // After a half-second pause, alpha rises by about 1 per second until it reaches 0.9; this
        // path does not show the win screen.
        while (overlayPicture.color.a < 0.9f)
        {
            overlayPicture.color = new Color(255, 255, 255, overlayPicture.color.a + 1 * Time.deltaTime);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    public void UpdateMoveCount(int moveCounter)
    {
        //Show the given number of moves that were updated in the tileboardstat
        moveCount.text = moveCounter + "";
        // Kept so GameWon can pass the final count to the win screen.
        moves = moveCounter;
    }

    //Toggle Functions
    public void SetBoardSize(int size)
    {
        boardDesiredSizeIndex = size;
        // Saved immediately, while GameStart saves it again along with the other choices.
        PlayerPrefs.SetInt("TileBoardSizeIndex", boardDesiredSizeIndex);
    }
    
    public void SetBoardSizeWithConfirmationModal(int size)
    {
        // Choosing the size already selected does nothing, so no modal appears.
        if (boardDesiredSizeIndex == size)
        {
            return;
        }

        menuScreen.SetActive(false);
        // Confirming applies the size and restarts the game with GameStart; cancelling does
        // nothing.
        resetModal.SetupModal(() =>
        {
            SetBoardSize(size);
            GameStart();
        },
        () =>
        {
            return;
        });
        resetModal.showModal();
    }

    public void SetPuzzlePic(int pic)
    {
        boardDesiredPicIndex = pic;
    }
    public void NoHelpToggle()
    {
        // Turning on no-help clears both picture toggles and locks the no-help toggle, so it can
        // only be left by choosing a picture option.
        if (noHelpToggle.isOn)
        {
            overlayPicToggle.isOn = false;
            sidePicToggle.isOn = false;
            noHelpToggle.interactable = false;
            overlayPicToggle.interactable = true;
            sidePicToggle.interactable = true;
            showHelpButton = false;
            showSidePicture = false;
            helpOptionsIndex = 0;
        }
    }
    public void OverlayPicToggle()
    {
        noHelpToggle.interactable = true;
        overlayPicToggle.interactable = true;
        sidePicToggle.interactable = true;
        if (overlayPicToggle.isOn)
        {
            showHelpButton = true;
            noHelpToggle.isOn = false;
            helpOptionsIndex = 3;
            // When the overlay is the only help option on, its toggle is locked so at least one
            // option stays selected; 3 means both pictures, 1 means the overlay alone.
            if (sidePicToggle.isOn == false)
            {
                overlayPicToggle.interactable = false;
                helpOptionsIndex = 1;
            }
        }
        else
        {
            showHelpButton = false;
            sidePicToggle.interactable = false;
            helpOptionsIndex = 2;
            if (sidePicToggle.isOn == false)
            {
                overlayPicToggle.interactable = false;
                helpOptionsIndex = 1;
            }
        }
    }

    public void SidePicToggle()
    {
        noHelpToggle.interactable = true;
        overlayPicToggle.interactable = true;
        sidePicToggle.interactable = true;
        if (sidePicToggle.isOn)
        {
            showSidePicture = true;
            noHelpToggle.isOn = false;
            helpOptionsIndex = 3;
            // When the side picture is the only help option on, its toggle is locked; 2 means the
            // side picture alone.
            if (overlayPicToggle.isOn == false)
            {
                sidePicToggle.interactable = false;
                helpOptionsIndex = 2;
            }
        }
        else
        {
            showSidePicture = false;
            overlayPicToggle.interactable = false;
            helpOptionsIndex = 1;
        }
    }

    //Play Again Button
    //Green On Complete Screen
    //Orange in Settings Menu
    public void PlayAgain()
    {
        // The AI solver is cancelled first so it does not keep moving pieces on the new board.
        gameController.CancelAISolver();
        GameStart();
        resetModal.hideModal();
    }

    // Overlay picture animations and related sizing


    private void InitOverlayPictureSequences()
    {
        // Created lazily once and then reused; each is built only while its field is null.
        if (overlayPictureHintSequence == null)
        {
            overlayPictureHintSequence = GetOverlayPictureHintSequence();
        }
        if (overlayPictureWinSequence == null)
        {
            overlayPictureWinSequence = GetOverlayPictureWinSequence();
        }
    }

    private Sequence GetOverlayPictureHintSequence()
    {
        DG.Tweening.Sequence overlayPictureHintTween = DOTween.Sequence();
        // Auto-kill is off so the sequence survives completion and can be rewound and restarted
        // for each hint or win.
        overlayPictureHintTween.SetAutoKill(false);
        overlayPictureHintTween.Append(
            overlayPicture.DOFade(0.9f, 1.0f)
        );
        // The hint runs for 3 seconds: a 1-second fade to 0.9, a 1-second hold and a 1-second fade
        // to 0.
        overlayPictureHintTween.AppendInterval(1.0f);
        overlayPictureHintTween.Append(
            overlayPicture.DOFade(0, 1.0f)
        );
        overlayPictureHintTween.Rewind();
        return overlayPictureHintTween;
    }

    private Sequence GetOverlayPictureWinSequence()
    {
        DG.Tweening.Sequence overlayPictureWinTween = DOTween.Sequence();
        overlayPictureWinTween.SetAutoKill(false);
        overlayPictureWinTween.AppendInterval(0.5f);
        overlayPictureWinTween.Append(
            overlayPicture.DOFade(0.9f, 1.0f)
        );
        overlayPictureWinTween.AppendInterval(0.5f);

        // Runs after the 0.5 s delay, the 1 s fade and the 0.5 s hold, raising
        // VictoryAnimationTriggered and then showing the win screen.
        overlayPictureWinTween.OnComplete(() =>
        {
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new { });

            Debug.Log("Winner winner chicken dinner");
            winScreen.SetActive(true);
        });
        // Rewinding leaves the new sequence at its start, so nothing plays until Restart is
        // called.
        overlayPictureWinTween.Rewind();
        return overlayPictureWinTween;
    }

    private void RewindOverlayPictureSequences()
    {
        InitOverlayPictureSequences();
        overlayPictureHintSequence.Rewind();
        overlayPictureWinSequence.Rewind();
    }

    private void SetOverlayPictureAlpha(float alpha)
    {
        // Changes only alpha and keeps the picture's current RGB.
        Color pictureColor = overlayPicture.color;
        pictureColor.a = alpha;
        overlayPicture.color = pictureColor;
    }
    public void ActivateOverlayPicture()
    {
        //Cannot activate the overlay picture because the pieces are moving
        if (Controller.canMoveCounter != 0)
        {
            return;
        }
        InitOverlayPictureSequences();
        //Show the actual photo
        overlayPicture.color = Color.white;
        // Starting from full white but transparent lets the hint fade bring the untinted picture
        // up to 0.9.
        SetOverlayPictureAlpha(0);
        overlayPictureHintSequence.Restart();
    }

    //Stops Timer
    public void StopTimer()
    {
        canTime++;
    }

    //Starts Timer
    public void StartTimer()
    {
        canTime = 0;
    }

    public void ShowResetGameModal()
    {
        resetModal.SetupModal(() =>
        {
            this.GameStart();
        },
        () =>
        {
            return;
        });
        resetModal.showModal();
    }
}
