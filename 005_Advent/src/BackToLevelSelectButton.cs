using Advent.Core;
using UnityEngine;

public class BackToLevelSelectButton : MonoBehaviour
{
    [SerializeField] private ConfirmModal confirmModal;
    [SerializeField] private Canvas levelSelectCanvas;
    [SerializeField] private Canvas levelSelectCanvasForeground;
    [SerializeField] private AudioClip yesSFX;

    public void goBackToLevelSelect()
    {
        confirmModal.SetupModal(() => {
            if (levelSelectCanvas.isActiveAndEnabled)
            {
                Advent.Core.SceneNavigator.GoToHomebase();
            }

            levelSelectCanvas.gameObject.SetActive(true);
            if (levelSelectCanvasForeground != null)
            {
                levelSelectCanvasForeground.gameObject.SetActive(true);
            }

            if (yesSFX)
                SFXPlayer.instance.PlaySFXInterruptable(yesSFX);
        }, () => {
        });
        confirmModal.showModal();

    }
}
