/*
 * Runs the WhimsicalPuzzle board on top of the template board manager. Initialize registers four
 * event handlers on the DTO's event manager, builds the slots and pieces, then loads the snapping
 * and hint settings from PlayerPrefs, and Dispose removes the same four handlers. The hint and
 * reveal animations are coroutines that share the _hintCoroutine handle, so each new one stops
 * whatever was running first. Snapping decides which slots GetClosestBoardSlot may offer. A piece
 * counts as placed either on its final position or when it is linked to all its neighbours.
 */
using Advent.Core;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// Responsible for managing the game board, spawning of puzzle pieces, and checking for game ending conditions.
    /// </summary>
    public class BoardManager : Templates.Whimsy.Games.Puzzle.BoardManager
    {
        /// <summary>
        /// Same key string that OptionsPopup reads and writes; the stored value is 1 for on and 0
        /// for off.
        /// </summary>
        private string _snappablePrefsKey = "WHIMSICAL_PUZZLE_SNAPPABLE";
        /// <summary>
        /// Stores the hint toggle the same way, under the key OptionsPopup also uses.
        /// </summary>
        private string _HintVisabelPrefsKey = "WHIMSICAL_PUZZLE_HINT";


        /// <summary>
        /// Handle of the running hint or reveal animation; each starter stops it first so two fades
        /// never write the image colour at once.
        /// </summary>
        private Coroutine _hintCoroutine;

        public bool Snappable;
        public bool HintVisable = false;
        public GameObject FinalImage;

        bool previouslyVisible = true;
        /// <summary>
        /// Resting hint colour, white at 30% alpha, used as the starting colour when fading the
        /// hint out.
        /// </summary>
        Color visable = new Color(1, 1, 1, .3f);

        /// <summary>
        /// Only stores the containers and hint image; no events, slots or pieces are set up here.
        /// </summary>
        public void Initialize(Transform puzzlesContainer, Transform slotsContainer, GameObject hintImg)
        {
            _puzzlePiecesContainer = puzzlesContainer;
            _boardSlotsContainer = slotsContainer;
            _hintImage = hintImg;

        }
        /// <summary>
        /// A piece is done if it sits on its final position or its ConnectedToAllPieces flag is
        /// set. The first piece that is neither makes the result false, and an empty list yields
        /// true. Pieces not on their final position are cast to the WhimsicalPuzzle
        /// PuzzlePieceController, so other piece types throw.
        /// </summary>
        public override bool AreAllPuzzlePiecesPlaced()
        {
            foreach (var item in _puzzlePieces)
            {
                if (item.IsOnFinalPosition)
                {
                    continue;
                }
                PuzzlePieceController lnk = (PuzzlePieceController)item;

                if(lnk.ConnectedToAllPieces == true)
                {
                    continue;
                
                }

                return false;
            }

            return true;
        }

        public override void Initialize(BoardManagerDTO dto)
        {
            _dto = dto;
            // Handlers registered here must match those removed in Dispose.
            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);
            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.FlashHintImage, OnFlashHintImage);
            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.ToggleSnappable, OnToggleSnap);

            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.PlayStateEnded, RevealPuzzle);

            //Initializes special slots.
            SetupBoardSlots();

            SetupPuzzlePieces();

            // Resets Snappable and HintVisable from storage and applies the stored hint
            // visibility.
            SeekSnappable();
        }

        private void OnToggleSnap(object e)
        {
         
            
            // Toggles rather than sets, so each ToggleSnappable event flips the current value and
            // saves it right away.
            Snappable = !Snappable;
            PlayerPrefs.SetInt(_snappablePrefsKey, Snappable ? 1 : 0);
        }

        /// <summary>
        /// Without stored keys the defaults are snapping on and hint hidden; the hint image's
        /// active state is then forced to match HintVisable.
        /// </summary>
        private void SeekSnappable()
        {
                HintVisable = false;
                Snappable = true;
                if (PlayerPrefs.HasKey(_snappablePrefsKey))
                {
                    Snappable = PlayerPrefs.GetInt(_snappablePrefsKey) == 1;
                    Debug.Log("Snappable: " + Snappable.ToString());
                }
            
                if (PlayerPrefs.HasKey(_HintVisabelPrefsKey))
                {
                    HintVisable = PlayerPrefs.GetInt(_HintVisabelPrefsKey) == 1;
                }
            UpdateHintImageVisibility(HintVisable);
        }



       
        /// <summary>
        /// Flashes the hint once without changing the stored setting. From hidden it fades from 0
        /// to full alpha and back to hidden; from visible it brightens from 0.3 to 0.9 and back.
        /// </summary>
        protected void OnFlashHintImage(object e)
        {
            if(_hintCoroutine != null)
            {
                StopCoroutine(_hintCoroutine);
            }
           
            
            
            if (HintVisable==false)
            {
                _hintCoroutine = StartCoroutine(FlashRoutineHidden(_hintImage.GetComponent<Image>()));
            }
            else
            {
                _hintCoroutine = StartCoroutine(FlashRoutineVisible(_hintImage.GetComponent<Image>()));
            }

            

        }

        IEnumerator DisableHint()
        {
            yield return new WaitForSeconds(2);
           
            UpdateHintImageVisibility(HintVisable);
            _hintImage.GetComponent<Image>().color = new Color(1, 1, 1, .3f);

        }

        /// <summary>
        /// Each phase adds 0.01 per step and waits 0.01 s, with at least one frame per wait, so the
        /// 0.5 s fade-in, 1 s hold and 0.5 s fade-out take longer at low frame rates. Alpha is
        /// FadeInTime/0.5, so 0.25 gives 0.5.
        /// </summary>
        IEnumerator FlashRoutineHidden(Image img)
        {

            float FadeInTime = 0;
            float holdTime = 0;
            float FadeOutTime = 0;
            float FadeDuration = .5f;
            float interval = .01f;



            // Starts transparent before activation so the image does not pop in at its old alpha.
            img.color = new Color(1, 1, 1, 0);

            UpdateHintImageVisibility(true);


            while (FadeInTime < .5f)
            {

                img.color = new Color(1, 1, 1, FadeInTime / FadeDuration);
                FadeInTime += interval;
                yield return new WaitForSeconds(interval);
            }


            while (holdTime < 1)
            {

                holdTime += interval;
                yield return new WaitForSeconds(interval);
            }


            while (FadeOutTime < FadeDuration)
            {
                FadeOutTime += interval;
                img.color = new Color(1, 1, 1, 1 - (FadeOutTime / FadeDuration));

                yield return new WaitForSeconds(interval);
            }


            // Hides the image again and restores the 0.3 resting alpha for the next time it is
            // shown.
            UpdateHintImageVisibility(false);
            img.color = new Color(1, 1, 1, .3f);

        }

        /// <summary>
        /// Same timing as the hidden flash, but alpha moves between 0.3 and 0.9: at FadeInTime 0.25
        /// it is 0.3 + 0.5 × 0.6 = 0.6.
        /// </summary>
        IEnumerator FlashRoutineVisible(Image img)
        {

            float FadeInTime = 0;
            float holdTime = 0;
            float FadeOutTime = 0;
            float FadeDuration = .5f;
            float interval = .01f;



            img.color = new Color(1, 1, 1, .3f);

            while (FadeInTime < .5f)
            {

                img.color = new Color(1, 1, 1, .3f + ((FadeInTime / FadeDuration)*.6f));
                FadeInTime += interval;
                yield return new WaitForSeconds(interval);
            }


            while (holdTime < 1)
            {

                holdTime += interval;
                yield return new WaitForSeconds(interval);
            }


            while (FadeOutTime < FadeDuration)
            {
                FadeOutTime += interval;
                img.color = new Color(1, 1, 1, .3f + ((1-FadeOutTime / FadeDuration) *.6f));

                yield return new WaitForSeconds(interval);
            }

            img.color = new Color(1, 1, 1, .3f);

        }

        protected override void UpdateHintImageVisibility(bool isVisible)
        {
            _hintImage.SetActive(isVisible);
        }

        /// <summary>
        /// Activates the image first so a fade-out is visible. It starts from clear when showing,
        /// or from the 0.3 resting colour when hiding.
        /// </summary>
        protected void UpdateHintImageVisibilityOverTime(bool isVisible)
        {
            if (_hintCoroutine != null)
            {
                StopCoroutine(_hintCoroutine);
            }

            _hintImage.SetActive(true);
            _hintImage.GetComponent<Image>().color = isVisible ? Color.clear : visable;
            _hintCoroutine = StartCoroutine(UpdateOverTimeRoutine(_hintImage.GetComponent<Image>(), isVisible));

        }

        /// <summary>
        /// Flips the hint state rather than setting it, which is why OptionsPopup only dispatches
        /// ShowHintImage when the chosen value differs from its own.
        /// </summary>
        protected override void OnShowHintImage(object e)
        {
            HintVisable = !HintVisable;
            PlayerPrefs.SetInt(_HintVisabelPrefsKey, HintVisable ? 1 : 0);
            UpdateHintImageVisibilityOverTime(HintVisable);
        }

        /// <summary>
        /// Runs when the play state ends: it stops any hint animation and fades FinalImage in from
        /// clear.
        /// </summary>
        void RevealPuzzle(object e)
        {
            if(_hintCoroutine != null)
            {
                StopCoroutine(_hintCoroutine);
            }

            FinalImage.SetActive(true);
            FinalImage.GetComponent<Image>().color = Color.clear;


            _hintCoroutine = StartCoroutine(UpdateOverTimeRoutineReveal(FinalImage.GetComponent<Image>(), true));
            
        }

        /// <summary>
        /// Fades alpha linearly over 1 s between 0 and 0.3, so halfway through a show it is 0.5 ×
        /// 0.3 = 0.15. Afterwards it sets the active state to isVis and restores alpha 0.3, so a
        /// later activation shows the resting colour.
        /// </summary>
        IEnumerator UpdateOverTimeRoutine(Image img, bool isVis)
        {

            float FadeTime = 0;
            float FadeDuration = 1;
            float interval = .01f;

            float amt = isVis ? 0 : 1;

            while (FadeTime < FadeDuration)
            {
                if (isVis)
                {
                    amt = FadeTime / FadeDuration;
                }
                else
                {
                    amt = 1 - (FadeTime / FadeDuration);

                }

                img.color = new Color(1, 1, 1, amt * .3f);
                              
                    FadeTime += interval;
                    yield return new WaitForSeconds(interval);
                }


            UpdateHintImageVisibility(isVis);
            img.color = new Color(1, 1, 1, .3f);

            
        }


        /// <summary>
        /// Crossfade: when isVis is true, the image alpha runs from 0 to 1 while every piece's
        /// alpha runs from 1 to 0 (the reverse when false). At FadeTime 0.25 the image is at 0.25
        /// and the pieces at 0.75. The end calls UpdateHintImageVisibility, which acts on the hint
        /// image, and leaves img fully opaque.
        /// </summary>
        IEnumerator UpdateOverTimeRoutineReveal(Image img, bool isVis)
        {

            float FadeTime = 0;
            float FadeDuration = 1;
            float interval = .01f;

            float amt = isVis ? 0 : 1;

            while (FadeTime < FadeDuration)
            {
                if (isVis)
                {
                    amt = FadeTime / FadeDuration;
                }
                else
                {
                    amt = 1 - (FadeTime / FadeDuration);

                }


                img.color = new Color(1, 1, 1, amt);


                if (!isVis)
                {
                    amt =  FadeTime / FadeDuration;
                }
                else
                {
                    amt = 1 - (FadeTime / FadeDuration);

                }

                // Each piece is cast to the WhimsicalPuzzle controller; SetTransparency does
                // nothing until that piece's Start has cached its Image.
                foreach (var item in _puzzlePieces)
                {
                    ((PuzzlePieceController)item).SetTransparency(amt);
                }

                FadeTime += interval;
                    yield return new WaitForSeconds(interval);
                }


            UpdateHintImageVisibility(isVis);
            img.color = new Color(1, 1, 1, 1);


        }

        /// <summary>
        /// Returns the nearest pair allowed by the rules below, or null with minDistance left at
        /// infinity when none qualifies.
        /// </summary>
        public override BoardSlotController GetClosestBoardSlot(Templates.Whimsy.Games.Puzzle.PuzzlePieceController puzzlePiece, out float minDistance)
        {
            BoardSlotController nearestPair = null;
            minDistance = float.PositiveInfinity;
            var puzzlePieceControllerWhimsical = ((PuzzlePieceController)puzzlePiece);

            //Determine the nearest pair.
            foreach (var pair in puzzlePiece.BoardSlotPairs)
            {
                if (pair == null)
                    continue;

                // With snapping off, only piece-to-piece PuzzleSlotControllers are candidates, so
                // pieces can join each other but not land on board slots.
                if (!Snappable && pair is not PuzzleSlotController) continue;



                float distance = Vector3.Distance(puzzlePiece.transform.position, pair.transform.position);

                if (distance < minDistance)
                {

                    // The slot the piece already hangs on is skipped. With pairs at distances 3
                    // and 5, where the one at 3 is attached, the one at 5 is returned.
                    if (puzzlePieceControllerWhimsical.AttachedPuzzleSlot != null)
                    {
                        if (puzzlePieceControllerWhimsical.AttachedPuzzleSlot == pair)
                        {
                            continue;
                        }
                    }

                    {
                        minDistance = distance;
                        nearestPair = pair;
                    }
                }

            }

            return nearestPair;
        }

        /// <summary>
        /// Needs Initialize(BoardManagerDTO) to have run, since _dto supplies the event manager the
        /// listeners are removed from.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);
            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.FlashHintImage, OnFlashHintImage);
            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.ToggleSnappable, OnToggleSnap);
            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.PlayStateEnded, RevealPuzzle);

        }
    }
}
