/*
 * Tracks a powerup button that charges from piece merges: each GameManager.OnPieceCombination
 * raises a counter and fills the button image until the counter reaches cooldown, which makes the
 * powerup usable. Clicking a usable powerup toggles it between active and inactive and invokes
 * ActivatePowerup or DeactivatePowerup. A new game or OnPowerupUsed empties the charge again. Init
 * has to run to set the GameManager reference and find the SFXManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.SantaDrop
{
    /// <summary>
    /// Powerup script that will track current state (enabled/active) 
    /// of the player powerup state as well as handle evisual animations
    /// needed for the button.
    /// </summary>
    public class Powerup : MonoBehaviour
    {
        public delegate void PowerupStateChange();

        [SerializeField]
        protected Image myImage;

        [SerializeField]
        protected Sprite enabledSprite;

        [SerializeField]
        protected Sprite selectedSprite;

        [SerializeField]
        private int cooldown = 10;

        [Header("SFX")]
        protected SFXManager sfxManager;
        [SerializeField]
        protected AudioClip selectedSFX;

        /// <summary>
        /// Public delegate fields invoked with ?., so leaving either one unassigned is allowed.
        /// </summary>
        public PowerupStateChange ActivatePowerup;
        public PowerupStateChange DeactivatePowerup;

        protected bool isActive;
        protected bool isUsable;
        protected int mergeCounter;

        protected GameManager gameManager;

        /// <summary>
        /// Subscribes to static GameManager events that OnDestroy removes again; an override that
        /// skips base would stop the button from charging.
        /// </summary>
        protected virtual void Awake()
        {
            GameManager.OnNewGame += OnNewGame;
            GameManager.OnPieceCombination += OnPieceCombination;
        }

        public void Init(GameManager manager)
        {
            gameManager = manager;
            // Found by type at init time and may be null, which PlaySelectedSFX checks.
            sfxManager = FindObjectOfType<SFXManager>();
        }

        private void OnNewGame()
        {
            DisablePowerupIcon();
            isActive = false;
            isUsable = false;
            mergeCounter = 0;
        }

        public virtual void OnClick()
        {
            if (!isUsable)
            {
                return;
            }

            // isActive is flipped only after this branch, so the branch acts on the state before
            // the click: an active powerup returns to the enabled look and a inactive one is
            // selected with a sound.
            if (isActive)
            {
                EnablePowerupIcon();
                DeactivatePowerup?.Invoke();
            }
            else
            {
                ActivatePowerupIcon();
                ActivatePowerup?.Invoke();
                PlaySelectedSFX();
            }
            isActive = !isActive;
        }

        protected virtual void OnPieceCombination(int pieceType, int newType)
        {
            // The counter keeps rising past cooldown until a reset; with cooldown 10, four merges
            // give a fill of 0.4 and the tenth makes the powerup usable.
            mergeCounter++;

            if (mergeCounter >= cooldown)
            {
                isUsable = true;
                myImage.fillAmount = 1;
                EnablePowerupIcon();
            }
            else
            {
                // The float casts avoid integer division, which would give 0 for 4 / 10.
                myImage.fillAmount = ((float)mergeCounter / (float)cooldown);
            }
        }

        protected virtual void OnPowerupUsed()
        {
            // A full reset, so the next use needs a complete cooldown of merges again.
            mergeCounter = 0;
            isActive = false;
            isUsable = false;
            DisablePowerupIcon();
        }

        protected virtual void ActivatePowerupIcon()
        {
            myImage.sprite = selectedSprite;
            myImage.color = Color.white;
        }

        protected virtual void EnablePowerupIcon()
        {
            myImage.sprite = enabledSprite;
            myImage.color = Color.white;
        }

        protected virtual void DisablePowerupIcon()
        {
            myImage.sprite = enabledSprite;
            // Half transparency and an empty fill mark an uncharged button; the enabled sprite is
            // kept so charging fills the same art.
            myImage.color = new Color(1, 1, 1, .5f);
            myImage.fillAmount = 0;
        }

        protected virtual void PlaySelectedSFX()
        {
            if (sfxManager)
            {
                sfxManager.PlaySFX(selectedSFX);
            }
        }

        void OnDestroy()
        {
            GameManager.OnNewGame -= OnNewGame;
            GameManager.OnPieceCombination -= OnPieceCombination;
        }
    }
}
