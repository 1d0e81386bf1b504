/*
 * Start screen that hides the train box and track buttons when shown, then activates itself
 * through the base class. Hiding flies the start button 1000 units up while tilting it 25 degrees
 * over one second; only when the rotation tween finishes does the base hide deactivate the screen
 * and run the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace TrainBuilder
{
    public class StartScreen : BaseGameScreen
    {
        public override ScreenTypes ScreenType
        {
            get
            {
                return ScreenTypes.StartScreen;
            }
        }

        [SerializeField] private Button _trainBoxBtn;
        [SerializeField] private Button _trainTrackBtn;
        [SerializeField] private Button _startGameBtn;

        public override void ShowScreen(System.Action onComplete = null, bool instant = false)
        {
            this._trainTrackBtn.gameObject.SetActive(false);
            this._trainBoxBtn.gameObject.SetActive(false);

            base.ShowScreen(onComplete, instant);
        }

        public override void HideScreen(System.Action onComplete = null, bool instant = false)
        {
            var time = 1f;

            this._startGameBtn.transform.DOLocalMoveY(1000, time).SetEase(Ease.Linear);

            this._startGameBtn.transform.DOLocalRotate(new Vector3(0, 0, 25f), time).SetEase(Ease.Linear).OnComplete(() => { base.HideScreen(onComplete, instant); });
        }
    }
}
