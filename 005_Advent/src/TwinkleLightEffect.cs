using UnityEngine;

/// <summary>
/// Plays the twinkle animation with a random  starting position so they are not identical
/// </summary>
public class TwinkleLightEffect : MonoBehaviour
{
    [Tooltip("The Animator component")]
    public Animator animator;

    // Start is called before the first frame update
    private void Start()
    {
        // Random.value is a normalized time in 0..1, so each light starts at a different point of
        // its cycle.
        animator.Play(0, -1, Random.value);
    }
}
