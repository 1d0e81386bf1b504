/*
 * Writes the MemoryLights HUD and end panel texts: whose turn it is, the timer, the game mode, the
 * move counts and the win or lose message. It reads the GameController on the same GameObject,
 * cached in Start, for the mode and for the PlayerPrefs key of the stored total.
 */
using DTT.WhimsyPuzzle;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace MemoryLights
{
    public class TextController : MonoBehaviour
    {
        private GameController controller;

        public TextMeshProUGUI MovesText;
        public TextMeshProUGUI TotalMovesText;
        public TextMeshProUGUI ModeText;
        public TextMeshProUGUI TimeText;
        public TextMeshProUGUI TurnText;

        public TextMeshProUGUI WinPanelTitleText;
        public TextMeshProUGUI WinPanelBodyText;
        public string winText = "CONGRATULATIONS!";
        public string loseText = "GOOD JOB!";
        public string winBodyText = "Play again to beat your highest score.";
        public string loseBodyText = "Try again to improve your score.";
        public Transform Timer;


        List<string> ComputerNames = new List<string>() { "Snoopy's", "Woodstock's", "Charlie's" };
        string ComputerName = "Snoopy's";
        // Start is called before the first frame update
        void Start()
        {
            // SetTurn and FindTotalMoves use this reference, so they must not run before Start.
            controller = GetComponent<GameController>();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SelectComputer()
        {
            ComputerName = ComputerNames[0];
        }

        /// <summary>
        /// Outside multiplayer the turn reads "Your" or the selected computer name. In multiplayer
        /// ComputerTurn and PlayerTwo both show "Player 2", and PlayerTurn and PlayerOne both show
        /// "Player 1". Any other state shows "...".
        /// </summary>
        public void SetTurn(GameState state)
        {
            if (controller.Mode != GameMode.Multi)
            {
                switch (state)
                {
                    case GameState.PlayerTurn:
                        TurnText.text = "Your";
                        break;
                    case GameState.ComputerTurn:
                        TurnText.text = ComputerName;
                        break;
                    default:
                        TurnText.text = "...";
                        break;
                }
                return;
            }
            switch (state)
            {
                case GameState.ComputerTurn:
                    TurnText.text = "Player 2";
                    break;
                case GameState.PlayerTwo:
                    TurnText.text = "Player 2";
                    break;
                case GameState.PlayerTurn:
                    TurnText.text = "Player 1";
                    break;
                case GameState.PlayerOne:
                    TurnText.text = "Player 1";
                    break;

                default:
                    TurnText.text = "...";
                    break;
            }

        }

        public void SetTimer(int time)
        {
            // Pads to two digits: 7 shows "07", while 123 stays "123".
            TimeText.text = time.ToString("00");
        }

        public void SetTimerVisability(bool visability)
        {
            Timer.gameObject.SetActive(visability);
        }

        public void SetGameMode(GameMode mode)
        {
            ModeText.text = mode.ToString();
        }

        public void SetMoves(int count)
        {
            MovesText.text = count.ToString("00");
        }

        public void SetTotalMoves(int count)
        {
            TotalMovesText.text = count.ToString("00");
        }

        public void FindTotalMoves()
        {
            // The total is stored as a float under the controller's current key and truncated,
            // e.g. 12.9 shows "12"; a missing key shows "00".
            SetTotalMoves((int)PlayerPrefs.GetFloat(controller.CurrentKey, 0));
        }

        public void SetwinState()
        {
            // Win and lose write the same title and body fields, so whichever of these two methods
            // runs last decides the panel text.
            WinPanelTitleText.text = winText;
            WinPanelBodyText.text = winBodyText;
        }

        public void SetLoseState()
        {
            WinPanelTitleText.text = loseText;
            WinPanelBodyText.text = loseBodyText;
        }
    }
}
