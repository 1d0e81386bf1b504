/*
 * Moves the skier sideways by driving a 0..1 parameter between two endpoint positions from
 * keyboard or touch input each frame, and runs timed coroutines for jumping, being hit, the
 * game-over roll-off and temporary invincibility. These coroutines and Update share a set of flags
 * (movementEnabled, jumpingEnabled, isJumping, the collider and collide flags), and Update and
 * Move read those flags to decide what input does. ResetPlayerState is hooked to OnPlayerReset in
 * Awake; it stops every coroutine and restores each flag. Pausing comes from SkiGameController
 * events. While paused, input handling stops and the animator freezes, and the coroutine waits go
 * through PausableWaitForSeconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners can subscribe without a reference to a player; Update raises it at most
    /// once per frame, after any move or jump input.
    /// </summary>
    public static event Action OnPlayerMovementDetected;
    /// <summary>
    /// Raised by Reset. Awake subscribes ResetPlayerState, so any other handlers added here run
    /// alongside the built-in reset.
    /// </summary>
    public event Action OnPlayerReset;

    /// <summary>
    /// True only in the main invincibility phase. In the trailing mercy phase isInvincible is still
    /// true but this is false, so Jump works again, Move uses normal speed, and BecomeInvincible
    /// restarts the effect instead of extending it.
    /// </summary>
    public bool IsWearingSantaHat { get { return isInvincible && !isInvincibleMercy; } }

    public SpriteRenderer playerSprite;
    public Collider2D hitCollider;
    public BoxCollider2D itemCollider;
    public BoxCollider2D itemColliderBig;
    public Animator animator;
    /// <summary>
    /// Move rewrites the whole position, so SetZToZDepth forces this z back on before and after
    /// input in every Update.
    /// </summary>
    [HideInInspector] public float zRenderDepth;
    protected bool paused;

    [Header("Movement Fields")]
    public bool movementEnabled = true;
    public Vector3 leftMovementPosition;
    public Vector3 rightMovementPosition;
    public float moveSpeed;
    /// <summary>
    /// Interpolation factor between leftMovementPosition (0) and rightMovementPosition (1), kept in
    /// 0..1 by Move; reset puts it back at 0.5, the midpoint.
    /// </summary>
    public float movementT = 0.5f;
    /// <summary>
    /// Units per second at which fakeSpeedForAnimation moves toward the current input direction,
    /// smoothing the animator's MovementDirection value.
    /// </summary>
    public float fakeSpeedChangeRate;
    protected float fakeSpeedForAnimation;

    [Header("Health")]
    public int health;
    public int maxHealth;

    [Header("Lose Animation")]
    public float offsetDistance;
    public float rollOffScreenTime;
    public float snowballModeWait;
    /// <summary>
    /// Added to both endpoints in Move. The snowball sequence grows it to roll the player away, and
    /// reset sets it back to zero.
    /// </summary>
    protected Vector3 appliedMovementPositionOffset;

    [Header("Jump")]
    public bool jumpingEnabled = true;
    protected bool isJumping;
    protected bool isInJumpRecovery;
    public float jumpTime;
    public float jumpStartTime;
    public float jumpHoldTime;
    public float jumpExitTime;
    public float jumpRecoveryTime;
    /// <summary>
    /// Set to -1, 0 or 1 from the arrow keys only while not jumping, so it keeps the direction held
    /// at takeoff; Move uses it to keep drifting during the airborne part of a jump.
    /// </summary>
    public float lastMoveDirection;

    [Header("Jump Penalty")]
    public bool enableJumpPenalty = true;
    public float jumpPenaltyIncrease;
    public float jumpPenaltyDecay;
    public float jumpPenaltyThreshold;
    public float jumpPenaltyMax;
    /// <summary>
    /// Each jump adds jumpPenaltyIncrease, and it decays by jumpPenaltyDecay per second while
    /// grounded, clamped to 0..jumpPenaltyMax. Any excess over jumpPenaltyThreshold becomes extra
    /// lockout after landing.
    /// </summary>
    protected float jumpPenaltyAccumulator;

    [Header("Invincibility")]
    public bool isInvincible;
    public float invincibilityTime;
    public float invincibilityMercyTime;
    public float invincibilityExtraTime;
    public float invincibilityMoveSpeed;
    /// <summary>
    /// Seconds added by hat pickups during the main phase; the loop in ActivateSantaHat consumes
    /// them and zeroes the value.
    /// </summary>
    public float invincibilityTimeAccumulator;
    public Color invincibilityStartFlashColor = Color.white;
    public Color invincibilityMercyFlashColor = Color.white;
    protected Coroutine invincibilityCoroutine;
    protected bool isInvincibleMercy;

    [Header("Impact")]
    public Color stunColor;
    public float stunTime;
    public float stunRecoveryTime;

    [Header("Collision Detection")]
    public bool collideWithObstacles = true;
    public bool collideWithItems = true;

    [Header("Player Sprite")]
    public SpriteRenderer playerSpriteRenderer;
    public SpriteRenderer[] playerSpriteRenderers;

    [Header("Effects")]
    public PlayerSnowEffects snowEffects;

    [Header("Debug")]
    public bool enableDebugMode;
    public GameObject itemCollectionHitboxVisual;
    protected bool movementDetected;
    protected Coroutine colorFlashCoroutine;

    protected virtual void Awake()
    {
        OnPlayerReset += ResetPlayerState;
    }

    protected void Start()
    {
        // Gives the main renderer its own material copy, so the _TintColor writes below change
        // only this player and not the shared asset.
        playerSpriteRenderer.material = new Material(playerSpriteRenderer.material);
        foreach (SpriteRenderer renderer in playerSpriteRenderers)
        {
            // Each extra renderer receives a copy of the main renderer's material, replacing
            // whatever material it had before.
            renderer.material = new Material(playerSpriteRenderer.material);
        }
        // Zero alpha, so no tint shows until a flash runs.
        SetPlayerSpritesTintColor(new Color(1f, 1f, 1f, 0f));
        SkiGameController.OnPaused += Pause;
        SkiGameController.OnUnpaused += Unpause;
    }

    protected virtual void OnDestroy()
    {
        SkiGameController.OnPaused -= Pause;
        SkiGameController.OnUnpaused -= Unpause;
    }

    public void Reset()
    {
        OnPlayerReset?.Invoke();
    }

    protected void ResetPlayerState()
    {
        // Stopping every coroutine can leave a jump, stun, hat or flash half-done, so every flag
        // and color they would restore is set explicitly below.
        StopAllCoroutines();
        movementT = 0.5f;

        movementEnabled = true;
        jumpingEnabled = true;

        isJumping = isInJumpRecovery = false;

        isInvincible = isInvincibleMercy = false;
        ResetHealth();

        if (snowEffects)
        {
            snowEffects.ResumeGroundEffects();
            snowEffects.SetToNormalSprayParticles();
        }

        appliedMovementPositionOffset = Vector3.zero;

        animator.SetTrigger("Reset");
        animator.SetBool("SantaStateActive", false);

        playerSprite.color = Color.white;
        itemCollider.enabled = hitCollider.enabled = true;
        collideWithItems = collideWithObstacles = true;
        itemColliderBig.enabled = false;

        SetPlayerSpritesRendererColor(Color.white);
        SetPlayerSpritesTintColor(Color.clear);
    }

    public void ResetHealth()
    {
        health = maxHealth;
    }

    public void IncreaseHealth()
    {
        if (health < maxHealth)
        {
            // Flashes only when health will actually rise; at max health the Min below leaves it
            // unchanged.
            ColorFlashAnimation(0.5f, Color.green);
        }
        health = Mathf.Min(health + 1, maxHealth);
    }

    protected void Pause()
    {
        paused = true;
    }

    protected void Unpause()
    {
        paused = false;
    }

    public virtual void Update()
    {
        animator.SetFloat("MovementDirection", fakeSpeedForAnimation);
        // The animator parameter and z depth are still refreshed while paused; only the animator
        // speed and input handling stop.
        animator.speed = paused ? 0 : 1;
        SetZToZDepth();

        if (paused)
        {
            return;
        }

        // Do not allow movement in Tutorial Mode
        if (SkiGameController.instance.tutorialModeEnabled)
        {
            return;
        }

        // Cleared every frame; MoveLeft, MoveRight and Jump set it again when input is seen.
        movementDetected = false;

        if (!isJumping)
        {
            // The arrow keys are sampled here on every device type, including handhelds, to record
            // the takeoff direction.
            bool moveLeftBtnPressed = Input.GetKey(KeyCode.LeftArrow);
            bool moveRightBtnPressed = Input.GetKey(KeyCode.RightArrow);

            if (moveLeftBtnPressed && !moveRightBtnPressed)
            {
                lastMoveDirection = -1f;
            }
            else if (!moveLeftBtnPressed && moveRightBtnPressed)
            {
                lastMoveDirection = 1f;
            }
            else
            {
                lastMoveDirection = 0f;
            }
        }

        if (!isJumping)
        {
            // Decays only on the ground. The clamp then keeps it in range; for example, 0.3 minus
            // a decay of 1/s over 0.5 s gives -0.2, which is clamped to 0.
            jumpPenaltyAccumulator -= jumpPenaltyDecay * Time.deltaTime;
        }
        jumpPenaltyAccumulator = Mathf.Clamp(jumpPenaltyAccumulator, 0f, jumpPenaltyMax);

        // handle mobile input
        if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
        {
            // If any touch is over a UI element, all touch controls are ignored this frame, so
            // pressing an on-screen button never also steers or jumps.
            bool hasTouchEventOnUI = false;
            foreach (Touch touch in Input.touches)
            {
                hasTouchEventOnUI |= EventSystem.current.IsPointerOverGameObject(touch.fingerId);
            }

            bool jumpTrigger = false;
            bool moveLeftTrigger = false;
            bool moveRightTrigger = false;

            if (!hasTouchEventOnUI)
            {
                foreach (Touch touch in Input.touches)
                {
                    // The screen is split into thirds by width. With a width of 1000, a held touch
                    // at x=200 steers left and one at x=800 steers right. A new touch at x=500
                    // jumps, while holding the middle does nothing. A touch at exactly x=250 or
                    // x=750 does neither.
                    if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        // move left
                        if (touch.position.x < Screen.width * 0.25f)
                        {
                            moveLeftTrigger = true;
                        }

                        // move right
                        else if (touch.position.x > Screen.width * 0.75f)
                        {
                            moveRightTrigger = true;
                        }
                    }

                    // jump
                    if (touch.phase == TouchPhase.Began && touch.position.x > Screen.width * 0.25f && touch.position.x < Screen.width * 0.75f)
                    {
                        jumpTrigger = true;
                    }
                }
            }

            if (jumpTrigger)
            {
                Jump();
            }

            // Left wins when both sides are touched.
            if (moveLeftTrigger)
            {
                MoveLeft();
            }
            else if (moveRightTrigger)
            {
                MoveRight();
            }
            else
            {
                // Move still runs with no input, so the position follows movementT plus any
                // offset, and the animation direction eases back to 0.
                Move(0f);
            }
        }
        // handle desktop input
        else
        {
            // GetKeyDown means a held Up key gives one jump. On desktop, Left takes precedence
            // over Right.
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                Jump();
            }

            if (Input.GetKey(KeyCode.LeftArrow))
            {
                MoveLeft();
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                MoveRight();
            }
            else
            {
                Move(0f);
            }
        }

        if (movementDetected)
        {
            InvokePlayerMovementDetectedEvent();
        }
        // Reapplied because Move has just overwritten the position.
        SetZToZDepth();
    }

    public void InvokePlayerMovementDetectedEvent()
    {
        OnPlayerMovementDetected?.Invoke();
    }

    public void Move(float normalizedDelta)
    {
        // Input is ignored whenever movement is disabled. The exception is the airborne part of a
        // jump (before recovery), where the takeoff direction keeps the player drifting. During
        // recovery, a stun or the snowball sequence the player stays still, apart from
        // appliedMovementPositionOffset, which reaches the transform only here.
        if (!movementEnabled)
        {
            normalizedDelta = 0f;
        }

        if (!movementEnabled && isJumping && !isInJumpRecovery)
        {
            normalizedDelta = lastMoveDirection;
        }

        normalizedDelta = Mathf.Clamp(normalizedDelta, -1f, 1f);

        // Example: a moveSpeed of 0.5, an adjustment of 0.1, a delta of 1 and a frame of 0.02 s
        // add 0.012 to movementT. Clamp01 pins the player at the endpoints.
        float moveSpeed = IsWearingSantaHat ? invincibilityMoveSpeed : this.moveSpeed + SkiGameController.instance.difficultyManager.GetMoveSpeedAdjustment();
        movementT += normalizedDelta * moveSpeed * Time.deltaTime;
        movementT = Mathf.Clamp01(movementT);

        transform.position = Vector3.Lerp(leftMovementPosition + appliedMovementPositionOffset, rightMovementPosition + appliedMovementPositionOffset, movementT);
        fakeSpeedForAnimation = Mathf.MoveTowards(fakeSpeedForAnimation, normalizedDelta, fakeSpeedChangeRate * Time.deltaTime);
    }

    public void MoveLeft()
    {
        movementDetected = true;
        Move(-1f);
    }

    public void MoveRight()
    {
        movementDetected = true;
        Move(1f);
    }

    protected void SetZToZDepth()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, zRenderDepth);
    }

    public void Jump()
    {
        movementDetected = true;
        // movementDetected is set even when the jump is refused, for example mid-jump, while
        // jumping is disabled, or in the main hat phase.
        if (jumpingEnabled && !isJumping && !IsWearingSantaHat)
        {
            StartCoroutine(PerformJump());
        }
    }

    /// <summary>
    /// Colliders are off from takeoff until jumpExitTime has passed. After that comes recovery: the
    /// colliders are back on, but movement stays locked through jumpRecoveryTime plus any penalty.
    /// </summary>
    protected IEnumerator PerformJump()
    {
        movementEnabled = false;
        isJumping = true;

        // Semi-transparent while airborne; alpha returns to 1 on landing.
        playerSprite.color = HelperAlpha.SetAlphaValue(playerSprite.color, 0.4f);

        animator.SetTrigger("TriggerJump");
        animator.SetBool("IsJumping", true);

        if (snowEffects)
        {
            snowEffects.StopGroundEffects();
        }
        hitCollider.enabled = false;
        collideWithObstacles = false;
        collideWithItems = false;

        // Example: with an accumulator of 0.8 at takeoff and an increase of 1, it becomes 1.8.
        // Against a threshold of 1.5, that adds a 0.3 s wait after recovery, because decay is
        // paused while isJumping.
        jumpPenaltyAccumulator += jumpPenaltyIncrease;
        jumpPenaltyAccumulator = Mathf.Min(jumpPenaltyAccumulator, jumpPenaltyMax);

        SkiGameController.instance.sfxManager.PlayJumpSound();
        SkiGameController.instance.difficultyManager.DifficultyIncreaseOnJump();

        yield return PausableWaitForSeconds.Wait(jumpStartTime);
        // The hold phase is lengthened by the difficulty manager's jump duration increase.
        yield return PausableWaitForSeconds.Wait(jumpHoldTime + SkiGameController.instance.difficultyManager.GetJumpDurationIncrease());

        animator.SetBool("IsJumping", false);

        yield return PausableWaitForSeconds.Wait(jumpExitTime);
        // From here on, Move no longer uses lastMoveDirection, so the player stops drifting.
        isInJumpRecovery = true;

        hitCollider.enabled = true;
        collideWithObstacles = true;
        collideWithItems = true;

        playerSprite.color = HelperAlpha.SetAlphaValue(playerSprite.color, 1f);

        if (snowEffects)
        {
            snowEffects.ResumeGroundEffects();
        }

        if (snowEffects)
        {
            snowEffects.JumpLandingBurst();
        }

        yield return PausableWaitForSeconds.Wait(jumpRecoveryTime);

        if (enableJumpPenalty && jumpPenaltyAccumulator > jumpPenaltyThreshold)
        {
            float delay = Mathf.Max(jumpPenaltyAccumulator - jumpPenaltyThreshold, 0f);
            yield return PausableWaitForSeconds.Wait(delay);
        }

        // Cleared last, so lastMoveDirection stays frozen and penalty decay stays off until the
        // whole jump, including the penalty, is over.
        movementEnabled = true;
        isJumping = false;
        isInJumpRecovery = false;
    }

    public virtual void HitObstacle()
    {
        StartCoroutine(PerformImpactSequence());
    }

    protected virtual IEnumerator PerformImpactSequence()
    {
        // The stun locks control and obstacle collision; item collection stays on. After stunTime,
        // control and the hit collider return, but collideWithObstacles stays false through
        // stunRecoveryTime as a short grace period.
        movementEnabled = false;
        jumpingEnabled = false;
        collideWithObstacles = false;
        hitCollider.enabled = false;

        // The color before the hit is captured so it can be restored. Any change another sequence
        // makes to playerSprite.color meanwhile is overwritten at the end.
        Color tempColor = playerSprite.color;
        animator.SetTrigger("TriggerHit");
        playerSprite.color = stunColor;

        SetPlayerSpritesRendererColor(HelperAlpha.SetAlphaValue(stunColor, 1f));

        if (snowEffects)
        {
            snowEffects.SnowExplosionBurst();
        }

        SkiGameController.instance.sfxManager.PlayHitSound();
        yield return PausableWaitForSeconds.Wait(stunTime);
        movementEnabled = true;
        jumpingEnabled = true;
        hitCollider.enabled = true;

        // During recovery, the original color is shown with stunColor's alpha; the full original
        // returns afterwards.
        playerSpriteRenderer.color = playerSprite.color = HelperAlpha.SetAlphaValue(tempColor, stunColor.a);
        SetPlayerSpritesRendererColor(HelperAlpha.SetAlphaValue(tempColor, stunColor.a));
        yield return PausableWaitForSeconds.Wait(stunRecoveryTime);

        collideWithObstacles = true;
        playerSpriteRenderer.color = playerSprite.color = tempColor;
        SetPlayerSpritesRendererColor(tempColor);
    }

    public virtual void SnowballMode()
    {
        StartCoroutine(PerformSnowballSequence());
    }

    protected IEnumerator PerformSnowballSequence()
    {
        // Nothing here re-enables control or collision; only ResetPlayerState restores them.
        movementEnabled = false;
        jumpingEnabled = false;
        collideWithObstacles = false;
        collideWithItems = false;
        hitCollider.enabled = false;

        animator.SetTrigger("TriggerSnowballState");

        if(snowEffects)
        {
            snowEffects.SnowExplosionBurst();
        }

        SkiGameController.instance.sfxManager.PlayHitSound();
        SkiGameController.instance.EnterGameOverState();

        yield return PausableWaitForSeconds.Wait(snowballModeWait);

        float t = 0f;

        // Points opposite the level scroll direction, scaled by offsetDistance.
        Vector3 offsetPosition = -SkiGameController.instance.LevelScrollDirection * offsetDistance;

        // t / rollOffScreenTime goes from 0 to about 1. Move, called each frame from Update,
        // applies the offset. If the game is paused, the loop stops and EndGame runs straight
        // away.
        while (t < rollOffScreenTime && !SkiGameController.instance.isPaused)
        {
            t += Time.deltaTime;
            appliedMovementPositionOffset = Vector3.Slerp(Vector3.zero, offsetPosition, t / rollOffScreenTime);

            yield return new WaitForEndOfFrame();
        }

        SkiGameController.instance.EndGame();
    }

    public virtual void BecomeInvincible()
    {
        // During the main phase a pickup only adds invincibilityExtraTime. Otherwise, including
        // during mercy, the coroutine restarts from the beginning with a full invincibilityTime.
        if (IsWearingSantaHat)
        {
            invincibilityTimeAccumulator += invincibilityExtraTime;
            return;
        }

        if (invincibilityCoroutine != null)
        {
            StopCoroutine(invincibilityCoroutine);
        }
        invincibilityCoroutine = StartCoroutine(ActivateSantaHat());
    }

    protected virtual IEnumerator ActivateSantaHat()
    {
        isInvincible = true;
        isInvincibleMercy = false;

        // Swaps in the larger item collider for a wider pickup area; hitCollider is left
        // unchanged.
        itemCollider.enabled = false;
        itemColliderBig.enabled = true;
            
        animator.SetTrigger("TriggerSantaState");
        animator.SetBool("SantaStateActive", true);

        if (snowEffects)
        {
            snowEffects.SnowExplosionBurst();
        }

        if (snowEffects)
        {
            snowEffects.SetToSantaModeSprayParticles();
        }

        ColorFlashAnimation(1f, invincibilityStartFlashColor);
        SkiGameController.instance.sfxManager.PlaySantaHatSound();
        yield return PausableWaitForSeconds.Wait(invincibilityTime);

        // Each pass waits out the pending extra seconds, zeroing them before yielding, so a pickup
        // during the wait adds another pass. Example: with invincibilityTime 5, a pickup at 3 s
        // adding 2 means a further 2 s wait after the first 5.
        while (invincibilityTimeAccumulator > 0f)
        {
            var wait = PausableWaitForSeconds.Wait(invincibilityTimeAccumulator);
            invincibilityTimeAccumulator = 0f;
            yield return wait;
        }

        // Mercy phase: isInvincible stays true while IsWearingSantaHat turns false, and the normal
        // item collider returns.
        isInvincibleMercy = true;

        animator.SetBool("SantaStateActive", false);

        itemCollider.enabled = true;
        itemColliderBig.enabled = false;

        // The flash runs for the whole mercy duration.
        ColorFlashAnimation(invincibilityMercyTime, invincibilityMercyFlashColor);

        if (snowEffects)
        {
            snowEffects.JumpLandingBurst();
        }

        if (snowEffects)
        {
            snowEffects.SetToNormalSprayParticles();
        }

        yield return PausableWaitForSeconds.Wait(invincibilityMercyTime);
        isInvincibleMercy = false;
        isInvincible = false;
    }

    /// <summary>
    /// Only one flash runs at a time. A new flash stops the previous one, whose last tint stays
    /// until the new one's first write.
    /// </summary>
    public void ColorFlashAnimation(float duration, Color color)
    {
        if(colorFlashCoroutine != null)
        {
            StopCoroutine(colorFlashCoroutine);
        }
        colorFlashCoroutine = StartCoroutine(PlayerSpriteColorFlashAnimation(duration, color));
    }

    /// <summary>
    /// Fades the tint alpha linearly from color.a to 0 over duration, counting only frames where
    /// the game is not paused. Example: with a duration of 0.5, after 0.25 s unpaused t is 0.5 and
    /// the alpha is half of color.a. Ends by clearing the tint.
    /// </summary>
    public IEnumerator PlayerSpriteColorFlashAnimation(float duration, Color color)
    {
        float time = duration;
        while (true)
        {
            if (!SkiGameController.instance.isPaused)
            {
                time -= Time.deltaTime;
            }
            float t = Mathf.InverseLerp(duration, 0f, time);
            SetPlayerSpritesTintColor(new Color(color.r, color.g, color.b, color.a * (1f - t)));

            if (time <= 0f)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }
        SetPlayerSpritesTintColor(Color.clear);
    }

    /// <summary>
    /// Writes the material property _TintColor, on the per-player material copies made in Start;
    /// SetPlayerSpritesRendererColor sets SpriteRenderer.color instead.
    /// </summary>
    protected virtual void SetPlayerSpritesTintColor(Color color)
    {
        if (playerSpriteRenderer)
        {
            playerSpriteRenderer.material.SetColor("_TintColor", color);
        }

        foreach (SpriteRenderer spriteRenderer in playerSpriteRenderers)
        {
            spriteRenderer.material.SetColor("_TintColor", color);
        }
    }

    protected virtual void SetPlayerSpritesRendererColor(Color color)
    {
        if (playerSpriteRenderer)
        {
            playerSpriteRenderer.color = color;
        }

        foreach (SpriteRenderer spriteRenderer in playerSpriteRenderers)
        {
            spriteRenderer.color = color;
        }
    }
}
