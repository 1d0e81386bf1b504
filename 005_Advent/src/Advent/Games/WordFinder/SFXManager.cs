/*
 * Plays word finder sounds through the shared one-shot player: a found or error clip when a
 * selection completes, a stepping series of letter clips as letters are chosen, and a win clip
 * when the game manager reports the finish. The newLetter flag restarts the letter series on the
 * first letter after a deselect.
 */
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;
using DTT.MiniGame.WordFinder;
using System.Collections.Generic;

namespace Advent.Games.WordFinder
{
    [RequireComponent(typeof(AudioSource))]
    public class SFXManager : MonoBehaviour
    {
        [SerializeField]
        private AdventGameManager gameManager;
        
        [SerializeField]
        List<AudioClip> letterSfxList;
        [SerializeField]
        private AudioClip errorSFX;
        [SerializeField]
        private AudioClip foundSFX;
        
        [SerializeField]
        private AudioClip GameWon;

        /// <summary>
        /// True until a letter is picked, and set again by OnDeselectLetter.
        /// </summary>
        private bool newLetter = true;
        
        private int letterIndex = 0;

        private void Start()
        {
            gameManager.Finish += PlayFinishSFX;
        }

        public void OnCompleteSFX(bool success)
        {
            if (success)
            {
                PlayFoundSFX();
            }
            else
            {
                PlayErrorSFX();
            }
        }
        
        public void OnLetterSelection()
        {
            if (newLetter)
            {
                PlayLetterSFX(true);
            }
            else
            {
                PlayLetterSFX(false);
            }

            newLetter = false;
        }

        public void OnDeselectLetter()
        {
            newLetter = true;
        }
        
        /// <summary>
        /// Called before each restart by the UI, but plays nothing.
        /// </summary>
        public void PlayStartSFX()
        {
        }

        private void PlayFinishSFX(WordFinderResult result)
        {
            if (GameWon != null)
            {
                PlaySFX(GameWon);
            }
        }
        
        public void PlayErrorSFX()
        {
            if (errorSFX != null)
            {
                PlaySFX(errorSFX);
            }
        }

        public void PlayFoundSFX()
        {
            if (foundSFX != null)
            {
                PlaySFX(foundSFX);
            }
        }

        /// <summary>
        /// A restart goes back to clip 0; otherwise it moves up one clip and stays on the last one,
        /// so with 3 clips the order is 0, 1, 2, 2.
        /// </summary>
        public void PlayLetterSFX(bool restart)
        {
            if (!restart)
            {
                if (letterIndex + 1 < letterSfxList.Count)
                {
                    letterIndex++;
                }
            }
            else
            {
                letterIndex = 0;
            }
            
            PlaySFX(letterSfxList[letterIndex]);
        }

        /// <summary>
        /// Null clips are skipped.
        /// </summary>
        public void PlaySFX(AudioClip clip)
        {
            if (clip != null)
            {
                SFXPlayer.instance.PlayOneShot(clip);
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes so the game manager stops calling into this destroyed component.
            gameManager.Finish -= PlayFinishSFX;
        }
    }
}
