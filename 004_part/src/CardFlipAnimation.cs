/*
 * Holds the flip prefab's references: its render camera, animator, both card sprites and event
 * relay.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardFlipAnimation : MonoBehaviour {
    public Camera renderCamera;
    public Animator cardFlipAnimator;
    public SpriteRenderer backRenderer;
    public SpriteRenderer faceRenderer;
    public CardFlipEvents cardFlipEvents;
}
