/*
 * Restarts the current state on the chosen layer at a random normalized time, on Start and on each
 * enable, so copies start out of step.
 */
using System;
using UnityEngine;

public class startAtRandomFrame : MonoBehaviour
{
	public int animationLayer;

	void Start() {

		setRandomFrame();
	}

	void OnEnable() {
		setRandomFrame();
	}

	void setRandomFrame() {

		Animator animator = GetComponent<Animator>();
		animator.Play(animator.GetCurrentAnimatorStateInfo(animationLayer).fullPathHash, -1, UnityEngine.Random.Range(0.0f, 1.0f));
	}
}
