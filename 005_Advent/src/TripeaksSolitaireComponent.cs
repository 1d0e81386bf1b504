/*
 * Unity component that supplies TripeaksSolGame to the shared solitaire component and adds
 * Tripeaks display: it pulses bonus cards, shows the combo and presents the loss popup. Its
 * handlers are attached in OnStart, which Awake hooks to the start event, so none of them run
 * before start.
 */
using SolitaireEngine;
using UnityEngine;

public class TripeaksSolitaireComponent: SolitaireComponent {
    public void Awake() {
        OnSolitaireComponentStart += OnStart;
    }

    protected override SolGame InstantiateGameClass(string file, GameInfo gameInfo) {
        // The file and game-info arguments are unused; every game is a new TripeaksSolGame.
        return new TripeaksSolGame();
    }

    void OnStart() {
        OnLateUpdate += LateUpdateStep;
        OnUpdateGameStats += DisplayCombo;
        OnGameLoss += LostGame;
    }

    private void LateUpdateStep() {
        if (game.comboBonusCardLocations.Count > 0 && bonusCardsStatus == BonusCards.ON) {
            // New pulses start only after the previous one completes. Each runs on a bonus stack
            // that still has cards.
            if (bonusCardColorPulseCompleted) {
                foreach (int i in game.comboBonusCardLocations) {
                    SolStack stack = game.stacks[i];
                    if (stack.Count > 0) {
                        StartCoroutine(pulseColorOfTopCardInStack(stack, pulseTime, pulseColor, pulseColorEnd));
                    }
                }
            }
        }
    }

    void DisplayCombo() {
        if (comboText != null)
            comboText.text = "" + game.combo;
    }

    void LostGame() {
        game.IsWon();
        Utility.Log("Hey this is where we call cloudscriot for the loss!");

        bool showResult = true;
        TripeaksTutorial tutorial = FindObjectOfType<TripeaksTutorial>();
        // An active tutorial suppresses the loss popup and sound.
        if (tutorial != null && tutorial.tutorialActive) {
            showResult = false;
        }

        if(showResult){
            gameResultPopup.SetActive(true);
            this.StartCoroutine(showEndGameCanvasGroup(gameResultPopup.GetComponent<CanvasGroup>()));
            SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
        }
    }

}
