/*
 * Replaces the base piece's cover fade with a card flip rendered offscreen. Each piece spawns its
 * own flip prefab, whose camera draws into a render texture. Revealing or hiding swaps that
 * texture in for the UI images and fires an animator trigger. Animator state behaviours then call
 * back through CardFlipEvents to set pieceState and restore the images. Match effects wait on both
 * pieces' pieceState, and the skip path reveals cards after staggered delays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

public class FancyMemoryPiece : MemoryPiece {
    public RawImage flipRenderTexture;
    public CardFlipAnimation flipPrefab;
    private CardFlipAnimation flipAnimation;
    public CardMatchAnimation matchAnimation;
    [Range(0,1)]
    public float chanceToPlaySkipFlipSound = 0.5f;
    private static int instantiateOffset = 0;
    public AudioClip[] sfxSkipGameFlipSounds;

    [Header("Skip Animation Fields")]
    [SerializeField]
    private int skipAnimationType = 0;
    [SerializeField]
    private float spiralDelayFactor = 0.25f;
    [SerializeField]
    private float spiralSpeedFactor = 4f;
    [SerializeField]
    private float randomDelayFactor = 2f;
    [SerializeField]
    private float randomSpeedFactor = 2f;

    private RenderTexture rt;

    public PieceState pieceState = PieceState.Hidden;

    public enum PieceState {
        Hidden, Revealed, Animating
    }


    public virtual void Awake() {
        // The static counter is shared by all pieces, so each new flip instance is placed 5 units
        // further along x than the last (0, 5, 10, ...).
        flipAnimation = Instantiate(flipPrefab, (5 * instantiateOffset++) * Vector3.right, Quaternion.identity); 

        // The flip camera renders into a 256x256 texture with a 16-bit depth buffer, which
        // DestroyPiece releases.
        flipAnimation.renderCamera.targetTexture = rt = new RenderTexture(256, 256, 16);
        flipAnimation.renderCamera.targetTexture.Create();

        // These callbacks fire when CardHiddenBehaviour or CardRevealedBehaviour enters its
        // animator state, which ends a flip.
        flipAnimation.cardFlipEvents.OnHidden += onHidden;
        flipAnimation.cardFlipEvents.OnReveal += onReveal;
    }

    public override void DestroyPiece() {
        if (rt != null) {
            rt.Release();
        }
        if (flipAnimation && flipAnimation.gameObject) {
            Destroy(flipAnimation.gameObject);
        }
        if (gameObject) {
            Destroy(gameObject);
        }
    }

    private void OnDestroy() {
        DestroyPiece();
    }
    public override void Start() {
        base.Start();
        // base.Start runs first to fetch the game controller. The flip prefab then gets the same
        // back and face sprites as this piece's UI images.
        flipAnimation.backRenderer.sprite = coverImage.sprite;
        flipAnimation.faceRenderer.sprite = pieceImage.sprite;
    }

    public override void RevealPiece() {
        HidePiecesForFlipAnimation();
        // The UI images are set to their final faces while hidden, so the right side shows when
        // ShowPiecesAfterFlipAnimation reactivates them.
        coverImage.enabled = false;
        pieceImage.enabled = true;
        flipRenderTexture.texture = flipAnimation.renderCamera.activeTexture;
        flipAnimation.cardFlipAnimator.SetTrigger("Reveal");
    }

    public override void HidePiece() {
        HidePiecesForFlipAnimation();
        coverImage.enabled = true;
        pieceImage.enabled = false;
        flipRenderTexture.texture = flipAnimation.renderCamera.activeTexture;
        flipAnimation.cardFlipAnimator.SetTrigger("Hide");
    }

    public override void ResetPieceVisuals() {
        coverImage.enabled = true;
        pieceImage.enabled = false;
        pieceState = PieceState.Hidden;
        ShowPiecesAfterFlipAnimation();
    }
    
    public override void RevealPieceEarly() {
        // This is skipped for matched or already revealed cards. During EndGameEarly it runs
        // before Matched is set to true, so unmatched cards still start their reveal.
        if (!Matched && pieceState != PieceState.Revealed) {
            StartCoroutine(DelayReveal());
        }
    }

    private IEnumerator DelayReveal() {
        // The spiral order applies only when the parent holds exactly 18 pieces; any other count
        // falls back to random delays.
        if (skipAnimationType == 1 && transform.parent.childCount == 18) {
            // The table maps sibling index to reveal rank, and with six pieces per row it traces a
            // clockwise spiral from the top-left. For example, index 6 has rank 13, so it waits 13
            // * 0.25 = 3.25 s.
            float delay = new int[] {0, 1, 2, 3, 4, 5, 13, 14, 15, 16, 17, 6, 12, 11, 10, 9, 8, 7}[transform.GetSiblingIndex()] * spiralDelayFactor;
            yield return new WaitForSeconds(delay);
            // onReveal sets the raised animator speed back to 1.
            flipAnimation.cardFlipAnimator.speed = spiralSpeedFactor;
        } else {
            yield return new WaitForSeconds(Random.Range(0, randomDelayFactor));
            flipAnimation.cardFlipAnimator.speed = randomSpeedFactor;
        }
        RevealPiece();
        // With the default 0.5, about half of the early reveals play a random skip sound.
        if (Random.value <= chanceToPlaySkipFlipSound) {
            SFXPlayer.instance.PlayOneShot(sfxSkipGameFlipSounds[Random.Range(0, sfxSkipGameFlipSounds.Length)]);
        }
    }

    public override void PlayMatchedAnimation(MemoryPiece piece1, MemoryPiece piece2)
    {
        StartCoroutine(waitUntilBothRevealed(piece1, piece2));
    }
    /// <summary>
    /// This runs on both matched pieces, so each one checks every frame until both flips finish,
    /// then plays its own match effect.
    /// </summary>
    IEnumerator waitUntilBothRevealed(MemoryPiece a, MemoryPiece b) {
        FancyMemoryPiece piece1 = (FancyMemoryPiece)a;
        FancyMemoryPiece piece2 = (FancyMemoryPiece)b;
        while (piece1.pieceState != PieceState.Revealed || piece2.pieceState != PieceState.Revealed) {
            yield return null;
        }
        //play match animation
        matchAnimation.PlayMatchedAnimation();
    }

    void onHidden() {
        pieceState = PieceState.Hidden;
        ShowPiecesAfterFlipAnimation();
    }
    void onReveal() {
        pieceState = PieceState.Revealed;
        ShowPiecesAfterFlipAnimation();
        flipAnimation.cardFlipAnimator.speed = 1f;

    }

    void HidePiecesForFlipAnimation() {
        coverImage.gameObject.SetActive(false);
        pieceImage.gameObject.SetActive(false);
        flipRenderTexture.gameObject.SetActive(true);
        flipAnimation.gameObject.SetActive(true);
    }
    void ShowPiecesAfterFlipAnimation() {
        coverImage.gameObject.SetActive(true);
        pieceImage.gameObject.SetActive(true);
        flipRenderTexture.gameObject.SetActive(false);
        flipAnimation.gameObject.SetActive(false);
    }
}
