/*
 * Plays one of three random sparkle triggers and destroys itself after lifetime seconds.
 */
using UnityEngine;

public class SparkleFX : MonoBehaviour
{
	public Animator animatior;

	private void Start()
	{
		animatior.SetTrigger("Sparkles" + Random.Range(1, 4));

		Destroy(gameObject, lifetime);
	}

	public float lifetime = 1.5f;
}
