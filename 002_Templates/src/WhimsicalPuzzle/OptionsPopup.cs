/*
 * Drives an options panel with paired On/Off toggles for the hint and for snapping, stored under
 * the same PlayerPrefs keys the board manager uses. Start loads the stored values, with snapping
 * defaulting to on and the hint to off, and shows them with SetIsOnWithoutNotify so no listener
 * fires. A hint change is saved and forwarded at once. A snapping change must be confirmed in a
 * modal that saves it and reloads the scene.
 */
using Advent.Core;
using System;
using Templates.Whimsy.Games;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    public class OptionsPopup : MonoBehaviour
    {
        public Toggle ShowHintOn;
        public Toggle ShowHintOff;

        public GameStateMachine game;

        public Toggle SnappableOn;
        public Toggle SnappableOff;

        bool isSnappable = true;
        bool isVisable;

        private string _snappablePrefsKey = "WHIMSICAL_PUZZLE_SNAPPABLE";
        private string _HintVisabelPrefsKey = "WHIMSICAL_PUZZLE_HINT";

        [SerializeField]
        GameObject ModalWindow;

        [SerializeField]
        GameObject overlay;

        [SerializeField] ConfirmModal _resetModal;

        void Start()
        {

            // The lambdas ignore the toggle's own value: any change on an On toggle means true,
            // and any change on an Off toggle means false.
            ShowHintOn.onValueChanged.AddListener((bool b) => OnHintSet(true));
            ShowHintOff.onValueChanged.AddListener((bool b) => OnHintSet(false));

            SnappableOn.onValueChanged.AddListener((bool b) => OnSetSnappable(true));
            SnappableOff.onValueChanged.AddListener((bool b) => OnSetSnappable(false));

            if (PlayerPrefs.HasKey(_snappablePrefsKey))
            {
                isSnappable = PlayerPrefs.GetInt(_snappablePrefsKey) == 1;
            }


            if (PlayerPrefs.HasKey(_HintVisabelPrefsKey))
            {
                isVisable = PlayerPrefs.GetInt(_HintVisabelPrefsKey) == 1;
            }

            SetSnappableToggles(isSnappable);
            SetHintToggles(isVisable);
        }

        /// <summary>
        /// Shows the chosen value at once. Denying the modal reopens the options window and overlay
        /// that ShowResetConfirmModal hid, and puts the toggles back to the other value.
        /// </summary>
        private void OnSetSnappable(bool b)
        {
            SetSnappableToggles(b);
            ShowResetConfirmModal(b, ()=> {
                // Saves under the key the board manager reads in SeekSnappable, then reloads the
                // active scene.
                PlayerPrefs.SetInt(_snappablePrefsKey, b ? 1 : 0);
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);

                if (b && isSnappable)
                {
                    SetSnappableToggles(true);
                    return;
                }
                else
                {
                    if (!b && !isSnappable)
                    {
                        SetSnappableToggles(false);
                        return;
                    }
                    else
                    {
                        isSnappable = b;
                        PlayerPrefs.SetInt(_snappablePrefsKey, b ? 1 : 0);
                        SetSnappableToggles(b);
                        return;
                    }
                }

                
            }, ()=> {
                ModalWindow.SetActive(true);
                overlay.SetActive(true);
                SetSnappableToggles(!b);
            });
        }

        private void OnHintSet(bool b)
        {
            Debug.Log("on hint set " + b.ToString());
            PlayerPrefs.SetInt(_HintVisabelPrefsKey, b ? 1 : 0);

            //IF TOGGLING BACK TO THE ORIGINAL BOOL, DO NOT DISPATCH EVENTS. JUST SET BOOLS.
            if (b && isVisable)
            {
                SetHintToggles(true);

                return;
            }
            else
            {
                if (!b && !isVisable)
                {
                    SetHintToggles(false);
                    return;
                }
                else
                {
                    isVisable = b;
                    // ShowHintImage flips the board's hint state, so it is dispatched only when b
                    // differs from isVisable. With isVisable false, choosing On sets isVisable
                    // true and sends one event, while choosing Off leaves both sides unchanged.
                    game.PlayState.EventManager.DispatchEvent(TemplatePuzzleEvents.ShowHintImage, game.PlayState.GameTypeSelected);

                    SetHintToggles(b);

                    return;
                }

            }
         

            

        

            
        }

        void SetHintToggles(bool isActive)
        {
            ShowHintOn.SetIsOnWithoutNotify(isActive);
            ShowHintOff.SetIsOnWithoutNotify(!isActive);

        }
        void SetSnappableToggles(bool isActive)
        {
            SnappableOn.SetIsOnWithoutNotify(isActive);
            SnappableOff.SetIsOnWithoutNotify(!isActive);

        }

        /// <summary>
        /// Hides the options window and overlay while the modal is open; the actions passed in
        /// decide what happens after the answer.
        /// </summary>
        public void ShowResetConfirmModal(bool b, Action OnConfirm, Action OnDeny)
        {
            
            ModalWindow.SetActive(false);
            overlay.SetActive(false);
            _resetModal.SetupModal(OnConfirm, OnDeny);
            _resetModal.showModal();
        }

        private void OnDestroy()
        {
        }
    }
}
