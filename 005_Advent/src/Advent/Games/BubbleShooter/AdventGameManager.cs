/*
 * Starts the bubble shooter with the serialized config as soon as the component starts, and sends
 * restart and exit requests through confirm modals so neither happens without the player agreeing.
 * Both cancel callbacks are empty, so dismissing a modal leaves the game as it was.
 */
using UnityEngine;
using DTT.BubbleShooter;
using Advent.Core;
using BubbleShooterConfig = DTT.BubbleShooter.BubbleShooterConfig;

namespace Advent.Games.BubbleShooter
{
    public class AdventGameManager : MonoBehaviour
    {
        [SerializeField]
        private BubbleShooterManager manager;

        [SerializeField]
        private BubbleShooterConfig config;

        [Header("Confirm Modals")]
        [SerializeField]
        private ConfirmModal exitModal;
        
        [SerializeField]
        private ConfirmModal restartModal;

        void Start()
        {
            manager.StartGame(config);
        }

        public void Restart()
        {
            // The first callback runs on confirm and the second on cancel; the modal is set up
            // before showModal so both callbacks are in place when it appears.
            restartModal.SetupModal(
                () =>
                {
                    manager.Restart();
                },
                () =>
                {

                }
            );

            restartModal.showModal();
        }

        public void Exit()
        {
            exitModal.SetupModal(
                () =>
                {
                    SceneNavigator.GoToLastHub();
                },
                () =>
                {
                    
                }
            );

            exitModal.showModal();
        }
    }
}
