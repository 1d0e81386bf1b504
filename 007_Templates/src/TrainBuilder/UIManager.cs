/*
 * Passes train-builder UI actions through the EventManager. It shows or hides the reset button
 * when a ShowResetTrainBtn event arrives. After confirmation, its modals either return to the home
 * base or dispatch ResetTrain.
 */
using Templates.Games;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;
using TMPro;
using DG.Tweening;

namespace TrainBuilder
{
    public class UIManager : BaseUIManager
    {
        [SerializeField] private ConfirmModal _resetTrainModal;
        [SerializeField] private GameObject _resetTrainBtn;
        /// <summary>
        /// Pairs with Dispose, which removes the same listener.
        /// </summary>
        public override void Initialize()
        {
            EventManager.instance.AddEventListener(TrainBuilderEvents.ShowResetTrainBtn, OnShowResetTrainBtn);
        }

        void OnShowResetTrainBtn(object e)
        {
            // The payload must be a bool, or the cast throws.
            _resetTrainBtn.SetActive((bool) e);
        }

        public void MoveToOnboardingStep(int stepNr)
        {
            EventManager.instance.DispatchEvent(TrainBuilderEvents.MoveToOnboardingStep, stepNr);
        }

        public override void ShowExitModal()
        {
            // Confirming leaves for the home base with a fade; cancelling does nothing.
            _exitModal.SetupModal(() =>
            {
                SceneNavigator.GoToHomebase(SceneTransitionType.FADE);
            }, () =>
            {

            });

            _exitModal.showModal();
        }

        public void ShowResetTrainModal()
        {
            _resetTrainModal.SetupModal(() =>
            {
                // TrainBuildScreen listens for this event and clears the whole train, which also
                // empties the saved file.
                EventManager.instance.DispatchEvent(TrainBuilderEvents.ResetTrain, null);
            }, () =>
            {

            });

            _resetTrainModal.showModal();
        }

        public override void Dispose()
        {
            EventManager.instance.RemoveEventListener(TrainBuilderEvents.ShowResetTrainBtn, OnShowResetTrainBtn);
        }
    }
}
