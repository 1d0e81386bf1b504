/*
 * Ties the shoot clip to the event manager only while the component is enabled: OnEnable registers
 * the handler and OnDisable removes it, so a disabled manager plays nothing and each dispatch
 * plays the clip once.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
    /// <summary>
    /// Plays the shoot sound when the launcher dispatches PLAY_SHOOT_SFX.
    /// </summary>
    public class BubbleShooterSFXManager : MonoBehaviour
    {
        public static string PLAY_SHOOT_SFX = "BubbleShooter_PlayShootSFX";

        [SerializeField]
        private AudioClip shootSFX;

        private void OnEnable()
        {
            EventManager.instance.AddEventListener(PLAY_SHOOT_SFX, PlayShootSFX);
        }

        private void OnDisable()
        {
            // Removes the same handler OnEnable added, so each enable and disable pair leaves no
            // listener behind.
            EventManager.instance.RemoveEventListener(PLAY_SHOOT_SFX, PlayShootSFX);
        }

        private void PlayShootSFX(object e)
        {
            SFXPlayer.instance.PlayOneShot(shootSFX);
        }
    }
}
