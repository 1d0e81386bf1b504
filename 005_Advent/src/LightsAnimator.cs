/*
 * Cycles through a sprite list forever by cross-fading two stacked images. The front image fades
 * in over the back one; the back then takes the front's sprite, and the front jumps to the next
 * sprite at zero alpha, so each swap is not visible.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LightsAnimator : MonoBehaviour
{        
        [SerializeField] private Image frontImage;
        [SerializeField] private Image backImage;
        
        [SerializeField] float displayDuration = 0.5f;
        [SerializeField] float fadeDuration = 0.2f;
        
        [SerializeField] private Sprite[] sprites;
        private int currentIndex = 0;

        void Start()
        {
            SetupImages();
            StartFading();
        }

        void SetupImages()
        {
            backImage.sprite = sprites[0];
            // With a single sprite, the modulo puts sprites[0] on both images; the array needs at
            // least one entry.
            frontImage.sprite = sprites[1 % sprites.Length];
            frontImage.color = new Color(1f, 1f, 1f, 0f);
            currentIndex = 1;
        }

        void StartFading()
        {
            Sequence loopSequence = DOTween.Sequence()
                .AppendInterval(displayDuration)
                .Append(frontImage.DOFade(1f, fadeDuration))
                .AppendCallback(() => {
                    backImage.sprite = frontImage.sprite;
                    
                    // Wraps around: with 3 sprites the front shows 1, 2, 0, 1 and so on.
                    currentIndex = (currentIndex + 1) % sprites.Length;
                    
                    frontImage.sprite = sprites[currentIndex];
                    frontImage.color = new Color(1f, 1f, 1f, 0f);
                })
                .SetLoops(-1);
                
            loopSequence.Play();
        }
    
}
