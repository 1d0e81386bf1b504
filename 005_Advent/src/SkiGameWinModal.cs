/*
 * Shows the end-of-game modal with the stored high score and the current score, then fades its
 * CanvasGroup in after a delay. showModalImmediate fills the text and opens the modal at once;
 * showModal adds the delayed fade through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;
using Advent.Core.Minigame;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class SkiGameWinModal : BasicModal
{
    public float waitTime;
    public TMP_Text highScoreLine;

    public override void showModal()
    {
        showModalImmediate();
        StartCoroutine(showEndGameCanvasGroup(GetComponent<CanvasGroup>()));
    }

    public void showModalImmediate()
    {
        highScoreLine.text = string.Format("High Score: {0}  |  Score: {1}", SkiGameSaveDataController.saveData.highScore, SkiGameController.instance.gameState.score);
        base.showModal();
    }

    public IEnumerator showEndGameCanvasGroup(CanvasGroup cg, float waitTimeOverride = -1, float fadeDurationOverride = -1)
    {
        // Alpha drops to zero before the wait so the modal stays invisible during the delay; a
        // negative override uses waitTime, and a negative fade override means one second.
        cg.alpha = 0;

        if(waitTimeOverride < 0)
        {
            yield return new WaitForSeconds(waitTime);
        }
        else
        {
            yield return new WaitForSeconds(waitTimeOverride);
        }

        float fadeDuration = fadeDurationOverride < 0 ? 1.0f : fadeDurationOverride;
        cg.DOFade(1, fadeDuration);
    }
}
