/*
 * Plays a card's match effect. The sparkles and the success sound start at once, while a tween
 * raises the glow material's _Animation float and then lowers it again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Advent.Core;

public class CardMatchAnimation : MonoBehaviour
{
    public Vector2 glowIn = new Vector2(0.5f, 0.25f);
    public Vector2 glowOut = new Vector2(0.0f, 0.25f);
    public CardFlipSparkleParticles sparkleController;
    public RawImage glowEffectRawImageSprite;
    private Material glowEffectRawImageSpriteMaterial;

    [SerializeField]
    private AudioClip matchSuccessSound;

    private void Awake() {
        if (glowEffectRawImageSprite) {
            // The material is copied so that tweening _Animation changes only this image, not
            // every image sharing the original material.
            glowEffectRawImageSpriteMaterial = glowEffectRawImageSprite.material = new Material(glowEffectRawImageSprite.material);
        }
    }

    public void PlayMatchedAnimation() {
        sparkleController.EmitSparkles();

        Sequence sequence = DOTween.Sequence();
        // Each Vector2 holds a target and a duration. With the defaults, _Animation goes to 0.5
        // over 0.25 s, then back to 0 over 0.25 s.
        sequence.Append(DOTween.To(()=> glowEffectRawImageSpriteMaterial.GetFloat("_Animation"), x=> glowEffectRawImageSpriteMaterial.SetFloat("_Animation", x), glowIn.x, glowIn.y));
        sequence.Append(DOTween.To(()=> glowEffectRawImageSpriteMaterial.GetFloat("_Animation"), x=> glowEffectRawImageSpriteMaterial.SetFloat("_Animation", x), glowOut.x, glowOut.y));
        SFXPlayer.instance.PlayOneShot(matchSuccessSound);
    }
}
