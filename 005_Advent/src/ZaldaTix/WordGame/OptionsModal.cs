/*
 * Restores two board options from PlayerPrefs into pairs of toggles. It then wires the left-board
 * and show-line toggles to the game screen and the letter board, and hides the modal.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZaldaTix.WordGame
{
    public class OptionsModal : MonoBehaviour
    {
        #region
        [SerializeField] private Toggle boardOnLeftToggle;
        [SerializeField] private Toggle boardOnRightToggle;
        [SerializeField] private Toggle showLineToggle;
        [SerializeField] private Toggle hideLineToggle;

        [SerializeField] private UIScreenGame uIScreenGame;
        [SerializeField] private LetterBoard letterBoard;
        #endregion

        #region Unity methods

        private void Awake()
        {
            // A stored value of 1, also the default when the key is missing, turns on the
            // left-board toggle; any other value turns on the right one.
            if (PlayerPrefs.GetInt("WordGameGridPositionKey", 1) == 1)
            {
                // SetIsOnWithoutNotify, plus adding listeners only afterwards, keeps loading from
                // calling the handlers.
                boardOnRightToggle.SetIsOnWithoutNotify(false);
                boardOnLeftToggle.SetIsOnWithoutNotify(true);
            }
            else
            {
                boardOnLeftToggle.SetIsOnWithoutNotify(false);
                boardOnRightToggle.SetIsOnWithoutNotify(true);
            }

            if (PlayerPrefs.GetInt("WordGameLineToggledKey", 1) == 1)
            {
                hideLineToggle.SetIsOnWithoutNotify(false);
                showLineToggle.SetIsOnWithoutNotify(true);
            }
            else
            {
                showLineToggle.SetIsOnWithoutNotify(false);
                hideLineToggle.SetIsOnWithoutNotify(true);
            }

            boardOnLeftToggle.onValueChanged.AddListener(uIScreenGame.SwitchLetterboardAndWordGridPositions);
            showLineToggle.onValueChanged.AddListener(letterBoard.ToggleGridLine);

            // Awake runs only when the object is active, so the modal must start active for this
            // setup to happen.
            gameObject.SetActive(false);
        }


        #endregion
    }
}
