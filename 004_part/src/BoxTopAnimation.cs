/*
 * Plays a move-and-tilt tween on a box-top image. The tween is built once at Start and replayed
 * when requested, and playing it also disables the box top's button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BoxTopAnimation : MonoBehaviour {
    public Image boxTop;
    public Button boxTopButton;
    private Sequence boxTopSequence;
    private bool wasClicked;

    private void Start()
    {
        boxTopSequence = DOTween.Sequence();
        boxTopSequence.Join(boxTop.transform.DOMove(new Vector3(-15, 15, 0), 3));
        boxTopSequence.Join(boxTop.transform.DORotate(new Vector3(0, 0, 25), 3, RotateMode.LocalAxisAdd));
        // The sequence is paused so the lid stays put until AnimateBoxTop restarts it. The move
        // goes to world position (-15, 15, 0), while the 25-degree z rotation is added on top of
        // the current local rotation.
        boxTopSequence.Pause();
    }

    public void AnimateBoxTopIfNotAnimatedYet()
    {
        // Only MarkBoxTopAsClicked sets wasClicked; once it is set, this method does nothing.
        if (!wasClicked)
        {
            AnimateBoxTop();
            DisableBoxTopButton();
        }
    } 

    public void MarkBoxTopAsClicked()
    {
        wasClicked = true;
    }

    public void AnimateBoxTop()
    {
        boxTopSequence.Restart(true);
    }

    public void DisableBoxTopButton()
    {
        boxTopButton.enabled = false;
    }
}
