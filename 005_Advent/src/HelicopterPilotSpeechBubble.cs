using UnityEngine;

// class dedicated to the speech-bubble behaviour for the pilot
// positions the bubble over the pilot's head (following the pilot's rotational
// orientation), and controls a trigger animation to play when the player is hit.
public class HelicopterPilotSpeechBubble : MonoBehaviour
{
    public Animator animator;
    public Transform pilotHead;
    public Vector3 speechBubblePositionOffset;  // assumes to be relative to the pilotHead

    public void ShowSpeechBubbleAnimation()
    {
        // The animator object must be active before SetTrigger, or the trigger would not play.
        animator.gameObject.SetActive(true);
        animator.SetTrigger("Hit");
    }

    public void HideSpeechBubbleAnimation()
    {
        animator.gameObject.SetActive(false);
    }

    public void Update()
    {
        // The offset is mapped through TransformVector, so the bubble's spot follows the
        // head's rotation and scale.
        animator.transform.position = pilotHead.position + pilotHead.TransformVector(speechBubblePositionOffset);
        // The bubble itself is kept upright whatever the head's rotation.
        animator.transform.rotation = Quaternion.identity;
    }

}
