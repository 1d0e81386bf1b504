/*
 * Lets the player choose a Normal or Diamond board with two toggles. Initialize marks the current
 * board type and then wires both toggles to the click handlers. In onboarding first run, a choice
 * is sent straight out as a GameModeSelected event and the popup stays open. Otherwise the choice
 * goes to the DTO callback and the popup hides. Disabling the popup removes the toggle listeners,
 * so each Initialize starts with no leftovers.
 */
using Advent.Core;
using Templates.Games;
using UnityEngine;
using UnityEngine.UI;

namespace MarbleSolitaireGame
{
    public class GameModeSelectPopup : BasePopup<GameModeSelectPopupDTO>
    {
        [SerializeField]
        Toggle _normalToggle;
        [SerializeField]
        Toggle _diamondToggle;
        public bool onboardingFirstRun;

        public override void Initialize(GameModeSelectPopupDTO dto)
        {
            base.Initialize(dto);
            // Set without notify so marking the current type does not count as a choice.
            _normalToggle.SetIsOnWithoutNotify(dto.CurrentBoardType == BoardType.Normal);
            _diamondToggle.SetIsOnWithoutNotify(dto.CurrentBoardType == BoardType.Diamond);
            // Only a toggle turning on counts; the partner turning off is ignored.
            _normalToggle.onValueChanged.AddListener(x => { if (x) OnNormalGameClicked(); });
            _diamondToggle.onValueChanged.AddListener(x => { if (x) OnDiamondGameClicked(); });
        }

        public void OnDiamondGameClicked()
        {
            if (onboardingFirstRun)
                EventManager.instance.DispatchEvent(MarbleSolitaireEvents.GameModeSelected, BoardType.Diamond);
            else
            {
                _dto?.OnBoardTypeSelected?.Invoke(BoardType.Diamond);
                Hide();
            }
        }

        public void OnNormalGameClicked()
        {
            if (onboardingFirstRun)
                EventManager.instance.DispatchEvent(MarbleSolitaireEvents.GameModeSelected, BoardType.Normal);
            else
            {
                _dto?.OnBoardTypeSelected?.Invoke(BoardType.Normal);
                Hide();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Without this, each new Initialize would add another listener and one click would
            // fire several times.
            _normalToggle.onValueChanged.RemoveAllListeners();
            _diamondToggle.onValueChanged.RemoveAllListeners();
        }
    }
}
