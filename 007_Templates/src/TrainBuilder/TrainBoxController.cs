/*
 * Control panel for the train: a speed slider, a direction slider and three buttons that snap the
 * direction slider to backward, stop or forward. Slider changes rotate the matching arrow and
 * raise OnSpeedChanged or OnDirectionChanged, which TrainController listens to; Initialize resets
 * both to forward at the slowest speed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TrainBuilder
{
    public class TrainBoxController : MonoBehaviour
    {
        [SerializeField] private Slider _speedSlider;
        [SerializeField] private RectTransform _speedArrow;
        [SerializeField] private Slider _directionSlider;
        [SerializeField] private RectTransform _directionArrow;

        [SerializeField] private Button _forwardBtn;
        [SerializeField] private Button _stopBtn;
        [SerializeField] private Button _backwardBtn;

        [SerializeField] private Vector2 _trainSpeedLimits = new Vector2(150f, 500f);
        private float _trainSpeed = 1f;
        private int _trainDirectionMove;

        public event Action<float> OnSpeedChanged;
        public event Action<int> OnDirectionChanged;

        private void Awake()
        {
            this._speedSlider.onValueChanged.AddListener(OnSpeedSliderChanged);
            this._directionSlider.onValueChanged.AddListener(OnDirectionSliderChanged);

            // Setting the slider value raises onValueChanged when the value changes, so the
            // buttons reuse the slider's handler and sounds.
            this._forwardBtn.onClick.AddListener(() => this._directionSlider.value = 1f);
            this._stopBtn.onClick.AddListener(() => this._directionSlider.value = 0.5f);
            this._backwardBtn.onClick.AddListener(() => this._directionSlider.value = 0f);
        }

        public void Initialize()
        {
            this._directionSlider.value = 1f;
            this._speedSlider.value = 1f;
            // Called directly so listeners get the current speed and direction even if the sliders
            // were already at 1 and no change event fired.
            this.OnSpeedSliderChanged(this._speedSlider.value);
            this.UpdateDirection(1);
        }

        private void OnDirectionSliderChanged(float dirValue)
        {
            // Bands: below 0.2 is backward, 0.4 to 0.6 stop, above 0.8 forward; values between
            // bands keep the last direction, and each branch fires only on an actual change.
            if (dirValue < 0.2f && this._trainDirectionMove != -1)
            {
                TrainBuilderAudioManager.Instance.PlayTrainToggleBackward();
                this.UpdateDirection(-1);
            }
            else if (dirValue > 0.4f && dirValue < 0.6f && this._trainDirectionMove != 0)
            {
                TrainBuilderAudioManager.Instance.PlayTrainToggleOff();
                this.UpdateDirection(0);
            }

            if (dirValue > 0.8f && this._trainDirectionMove != 1)
            {
                TrainBuilderAudioManager.Instance.PlayTrainToggleForward();
                this.UpdateDirection(1);
            }
        }

        private void UpdateDirection(int nr)
        {
            this._trainDirectionMove = nr;
            // The arrow tilts -30, 0 or 30 degrees for backward, stop and forward.
            this._directionArrow.localEulerAngles = new Vector3(0f, 0f, 30 * nr);

            this.OnDirectionChanged?.Invoke(this._trainDirectionMove);
        }

        private void OnSpeedSliderChanged(float speedValue)
        {
            // Inverted mapping: with limits 150 and 500, value 1 gives 150, 0.5 gives 325 and 0
            // gives 500.
            this._trainSpeed = this._trainSpeedLimits.x + (this._trainSpeedLimits.y - this._trainSpeedLimits.x) * (1f - speedValue);
            // The arrow angle runs from 5 degrees at value 0 to 175 at value 1.
            this._speedArrow.localEulerAngles = new Vector3(0f, 0f, 5f + 170f * speedValue);

            this.OnSpeedChanged?.Invoke(this._trainSpeed);
        }
    }
}
