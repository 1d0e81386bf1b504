/*
 * Shows the end-of-game modal. It subscribes to GameController.GameFinished in Start, so that
 * Start must run before any game finishes. On finish, it stores the larger of the saved best and
 * the new score, fills both score texts and shows the victory screen only when the controller
 * reports a new best. OnPlayAgain hides the modal, plays the replay sound and resets the board.
 */
using Advent.Analytics;
using Advent.Core;
using Advent.IAP;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace MemoryLights
  {
  public class MemoryLights_UIManager : MonoBehaviour
    {
    public GameController GameController;
    
    public GameObject WinModal;
    public ConfirmModal ExitModal;
    public ConfirmModal ResetModal;
    public SelectionPanel selectionPanel;
    
    public TextMeshProUGUI WinModalScoreText;
    public TextMeshProUGUI WinModalHighScoreText;
    
    public GameObject VictoryScreen;
    //--------------------------------------
    private void Start()
      {
      GameController.GameFinished += GameFinished;
      }
    //--------------------------------------
    public void OnPlayAgain()
      {
      WinModal.SetActive(false);
      GameController.Audio.OnPlayAgain();
      GameController.OnResetBoard();
      }
    //--------------------------------------
    private void GameFinished(int score, bool NewHighscore)
      {
      // HighScore is float.MinValue when nothing is stored, so the first finished game always
      // writes its score; for example, score 4 stores 4.
      float highestScore=Mathf.Max(GameController.HighScore,score);
      PlayerPrefs.SetFloat(GameController.CurrentKey,highestScore);
      WinModalHighScoreText.text=highestScore.ToString();
      WinModalScoreText.text = score.ToString();
      if (NewHighscore){
        VictoryScreen.SetActive(true);
        EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new {});
      }
      else{
        VictoryScreen.SetActive(false);
      }
      WinModal.SetActive(true);
    }
    }
  }
