/*
 * A physics-driven piece for a merging drop game. When two pieces of the same type touch, both are
 * flagged for destruction and passed as a pair to the combineFruit callback. A piece of type -1
 * matches any type and also takes the other piece's "out" animation clip. Awake caches the
 * components that the physics, animation and tint methods use, and SetupGamePiece resets the
 * per-use flags so a piece can be set up again. Tints are DOTween color tweens on the material's
 * _TintColor property.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.SantaDrop {
public class GamePiece : MonoBehaviour
{
    public int Type
    {
        get
        {
            return this.type;
        }
    }

    public Rigidbody2D MyRigidbody
    {
        get
        {
            return this.myRigidbody;
        }
    }

    public Animator MyAnimatior
    {
        get
        {
            return this.animator;
        }
    }

    public SpriteRenderer MySpriteRenderer
    {
        get
        {
            return this.spriteRenderer;
        }
    }

    public bool Disabled
    {
        get
        {
            return this.isDisabled;
        }
    }

    /// <summary>
    /// Clears every per-use flag, so the first-hit callback can fire again and the piece can merge
    /// again after reuse.
    /// </summary>
    public void SetupGamePiece(int pieceType, bool combined = false)
    {
        this.type = pieceType;
        this.onGamePieceHitCalled = false;
        this.toDestroy = false;
        this.isCombined = combined;
        this.isDisabled = false;
    }

    private void Awake()
    {
        this.animator = base.GetComponent<Animator>();
        this.myRigidbody = base.GetComponent<Rigidbody2D>();
        // Renderer.material gives this renderer its own material instance, so the tint tweens
        // below only affect this piece.
        this.myMaterial = base.GetComponent<SpriteRenderer>().material;
        this.spriteRenderer = base.GetComponent<SpriteRenderer>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The first-hit callback fires once per setup, on a collision with anything, not only with
        // another piece.
        if (this.onGamePieceFirstHit != null && !this.onGamePieceHitCalled)
        {
            this.onGamePieceHitCalled = true;
            this.onGamePieceFirstHit();
        }
        GamePiece component = collision.gameObject.GetComponent<GamePiece>();
        if (component)
        {
            // Type -1 acts as a wildcard, but only from its own side: a normal piece hitting a -1
            // piece does not match here, so the merge starts in the wildcard's own collision
            // handler.
            if (this.type == component.Type || this.type == -1)
            {
                // Both pieces receive OnCollisionEnter2D for the same contact. Flagging both here
                // makes the second call skip, so combineFruit runs once per pair.
                if (!this.toDestroy && !component.toDestroy)
                {
                    this.toDestroy = true;
                    component.toDestroy = true;
                    if (this.type == -1)
                    {
                        // Types are zero-based and clip names are one-based, so a partner of type
                        // 2 gives "Piece3_Out". The cast needs the wildcard's controller to be an
                        // AnimatorOverrideController, and the clip is looked up on the partner's
                        // controller.
                        string name = string.Format("Piece{0}_Out", component.Type + 1);
                        ((AnimatorOverrideController)this.animator.runtimeAnimatorController)["Piece_Out"] = this.FindAnimation(component.animator, name);
                    }
                    if (this.combineFruit != null)
                    {
                        // The piece whose handler ran first is passed as the first argument.
                        this.combineFruit(this, component);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns body simulation and the circle collider on together, so the piece both moves and
    /// collides again.
    /// </summary>
    public void EnablePhysics()
    {
        this.myRigidbody.simulated = true;
        base.GetComponent<CircleCollider2D>().enabled = true;
    }

    public void DisablePhysics()
    {
        this.myRigidbody.simulated = false;
        base.GetComponent<CircleCollider2D>().enabled = false;
    }

    public void StartCombineAnimation()
    {
        this.animator.SetTrigger("Merge");
    }

    public virtual void StartCreatedAnimation()
    {
        this.animator.SetTrigger("Create");
    }

    /// <summary>
    /// Fades from a transparent copy of WarningColorTint to the full tint over 0.25 s. Six yoyo
    /// loops give three pulses and end back at transparent.
    /// </summary>
    public void ApplyWarningTint()
    {
        Color warningColorTint = this.WarningColorTint;
        warningColorTint.a = 0f;
        this.myMaterial.DOColor(this.WarningColorTint, "_TintColor", 0.25f).From(warningColorTint, true, false).SetLoops(6, LoopType.Yoyo);
    }

    /// <summary>
    /// Sets Disabled and fades the tint in over 0.5 s. With no loops, the tint stays on until
    /// AnimateRemoveTint.
    /// </summary>
    public void ApplyDisabledTint()
    {
        this.isDisabled = true;
        Color disabledColorTint = this.DisabledColorTint;
        disabledColorTint.a = 0f;
        this.myMaterial.DOColor(this.DisabledColorTint, "_TintColor", 0.5f).From(disabledColorTint, true, false);
    }

    public void AnimateRemoveTint()
    {
        this.isDisabled = false;
        // Clears Disabled and fades from the disabled tint to fully clear over 0.5 s.
        this.myMaterial.DOColor(Color.clear, "_TintColor", 0.5f).From(this.DisabledColorTint, true, false);
    }

    /// <summary>
    /// Searches the controller's clips in order and returns the first exact name match, or null if
    /// none matches.
    /// </summary>
    public AnimationClip FindAnimation(Animator animator, string name)
    {
        foreach (AnimationClip animationClip in animator.runtimeAnimatorController.animationClips)
        {
            if (animationClip.name == name)
            {
                return animationClip;
            }
        }
        return null;
    }

    [SerializeField]
    private Color WarningColorTint = new Vector4(1f, 0f, 0f, 0.2f);

    [SerializeField]
    private Color DisabledColorTint = new Vector4(0.2f, 0.4f, 1f, 0.75f);

    /// <summary>
    /// Set from code by the owner and not serialized. It is called with both pieces of a matching
    /// pair.
    /// </summary>
    [NonSerialized]
    public Action<GamePiece, GamePiece> combineFruit;

    [NonSerialized]
    public Action onGamePieceFirstHit;

    /// <summary>
    /// Public so the other piece of a pair can be flagged during a collision.
    /// </summary>
    [HideInInspector]
    public bool toDestroy;

    [HideInInspector]
    public bool isCombined;

    private int type;

    private Rigidbody2D myRigidbody;

    private Animator animator;

    private SpriteRenderer spriteRenderer;

    private Material myMaterial;

    private bool onGamePieceHitCalled;

    private bool isDisabled;
}
}
