using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HelicopterPlayer : Player
{
    [Header("Movement Fields - Helicopter")]

    public bool flapMode;   // option to make helicopter mechanics act like "Flappy Bird" supporting mobile touch, mouse, and key inputs

    public float elevateForce;
    public float superElevateForce;

    // NOTE: flapForce actually used to "reset" the velocity back to a preset value as opposed to applying an upward force in FlapMode
    // to help ensure consistency with consecutive tapping quickly
    public float flapForce;

    public float gravity;
    public float superGravity;

    public float velocity;
    public Vector2 maxVelocity;     // X holds min, Y holds max
    public Vector2 superMaxVelocity; // Y holds max

    public bool startMode;  // signals when it's the beginning of the game so we can ignore downward force of gravity until he "moves"

    // animation to make helicopter's rotor spinning appear to change depending on player input
    private float animationVelocity;
    public float animationVelocitySmoothSpeed;

    private bool hasTouchedScreen;

    [Header("Pilot Objects")]
    public GameObject[] pilotObjects;

    // Head States
    public SpriteRenderer pilotHead;
    public HelicopterPilotSpeechBubble speechBubble;
    public Sprite headIdleSprite;
    public Sprite headHitSprite;
    public Sprite headHappySprite;

    // Must be for SuperBackgroundHandling, add as needed
    [Header("Powerup Mode")]
    public SuperHelicopterBGMove superBGMover;
    public HelicopterBonusModeItemLauncher superBGItemLauncher;
    public PausableSFXPlayer superModeSFX;

    // Bailout Animation
    [Header("Bailout")]
    public HelicopterPilotBailout bailoutAnimation;

    // Virtual Methods

    protected override void Awake()
    {
        base.Awake();

        // Only the movement handler is removed in OnDestroy; ResetState stays subscribed.
        OnPlayerReset += ResetState;
        OnPlayerMovementDetected += ReenableGravity;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        OnPlayerMovementDetected -= ReenableGravity;
    }

    protected void ResetState()
    {
        velocity = 0;

        DisableGravity();

        bailoutAnimation.ResetPilot();

        foreach(SpriteRenderer playerSpriteRenderer in playerSpriteRenderers)
        {
            playerSpriteRenderer.gameObject.SetActive(true);
        }

        if(pilotHead && headIdleSprite)
        {
            pilotHead.sprite = headIdleSprite;
        }

        // Disable possible super effects, add as needed
        if(superBGMover)
        {
            superBGMover.DisableSuperMode();
        }

        if(superBGItemLauncher)
        {
            superBGItemLauncher.TurnOffInstant();
        }

        if(superModeSFX)
        {
            superModeSFX.StopSound();
        }
    }

    protected void DisableGravity()
    {
        startMode = true;
    }

    protected void ReenableGravity()
    {
        if(startMode)
        {
            startMode = false;
        }
    }

    /// <summary>
    /// Animator velocity and depth are updated even while paused so the rotor animation freezes
    /// rather than jumping.
    /// </summary>
    public override void Update()
    {
        animator.SetFloat("Velocity", GetHelicopterAnimationVelocity());
        animator.speed = paused ? 0 : 1;

        SetZToZDepth();

        if (paused)
        {
            return;
        }

        if(SkiGameController.instance.tutorialModeEnabled)
        {
            return;
        }

        movementDetected = false;

        // Mobile Player Input
        if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
        {
            // Any touch over a UI element blocks helicopter input for the whole frame, so tapping
            // buttons does not lift the helicopter.
            bool eventSystemIsPointerOverGameObject = false;
            foreach (Touch t in Input.touches)
            {
                eventSystemIsPointerOverGameObject |= EventSystem.current.IsPointerOverGameObject(t.fingerId);
            }

            bool mouseButtonIsPressedDown;
            bool mouseButtonIsPressed;
            if (!eventSystemIsPointerOverGameObject)
            {
                mouseButtonIsPressedDown = Input.GetMouseButtonDown(0);
                mouseButtonIsPressed = Input.GetMouseButton(0);
            }
            else
            {
                mouseButtonIsPressedDown = mouseButtonIsPressed = false;
            }


            // Flap mode reacts only to the press frame; hold mode reacts every frame the button is
            // held.
            if(flapMode && mouseButtonIsPressedDown)
            {
                MoveElevate();
            }
            else if(!flapMode && mouseButtonIsPressed)
            {
                MoveElevate();
            }
            else
            {
                MoveFallByGravity();
            }

        }
        // App/Editor Player Input
        else
        {
            if(flapMode && Input.GetKeyDown(KeyCode.Space))
            {
                MoveElevate();
            }
            else if(!flapMode && Input.GetKey(KeyCode.Space))
            {
                MoveElevate();
            }
            else
            {
                MoveFallByGravity();
            }
        }

        // The event fires only on frames with elevate input, which is what ends startMode.
        if (movementDetected)
        {
            InvokePlayerMovementDetectedEvent();
        }

        SetZToZDepth();
    }

    // methods to differentiate player input-behavior

    /// <summary>Returns a value from 0-1 to use for the rotor animation based on the helicopter's current velocity</summary>
    private float GetHelicopterAnimationVelocity()
    {
        // Example: with maxVelocity (-2, 2) and velocity 0, velocityT is 0.5; values outside the
        // range clamp to 0 or 1.
        float velocityT = Mathf.InverseLerp(maxVelocity.x, maxVelocity.y, velocity);


        animationVelocity = Mathf.MoveTowards(animationVelocity, velocityT, animationVelocitySmoothSpeed * Time.deltaTime);


        return animationVelocity;
    }

    public void MoveElevate()
    {
        movementDetected = true;

        if(flapMode)
        {
            // Upward speed is cleared before each flap so rapid taps give the same lift rather
            // than stacking.
            if(velocity > 0)
            {
                velocity = 0;
            }

            float expMultiplier = 1;

            velocity += (flapForce * expMultiplier) + (gravity * Time.deltaTime);
        }
        else
        {
            // The gravity term is added back so holding gives net elevateForce, since gravity is
            // presumably negative.
            velocity += ((IsWearingSantaHat ? (superElevateForce + superGravity) : (elevateForce + gravity)) * Time.deltaTime);
        }
        MoveByPhysics();
    }

    public void MoveFallByGravity()
    {
        velocity += (gravity * Time.deltaTime);

        MoveByPhysics();
    }

    public void MoveByPhysics()
    {
        // While in startMode or stunned the helicopter holds still, whatever the input.
        if (!movementEnabled || startMode)
        {
            velocity = 0;
        }

        if (IsWearingSantaHat)
        {
            velocity = Mathf.Clamp(velocity, superMaxVelocity.x, superMaxVelocity.y);
        }
        else
        {
            // Outside super mode the speed limits scale with difficulty, e.g. multiplier 1.5 turns
            // limits (-2, 2) into (-3, 3).
            float scrollSpeedMultiplier = SkiGameController.instance.difficultyManager.GetMoveSpeedAdjustment();

            velocity = Mathf.Clamp(velocity, maxVelocity.x * scrollSpeedMultiplier, maxVelocity.y * scrollSpeedMultiplier);
        }

        movementT += velocity * Time.deltaTime;
        movementT = Mathf.Clamp01(movementT);

        transform.position = Vector3.Lerp(leftMovementPosition + appliedMovementPositionOffset, rightMovementPosition + appliedMovementPositionOffset, movementT);
        
        // Hitting the top or bottom bound zeroes velocity so it does not build up against the
        // edge.
        if(movementT == 0 || movementT == 1)
        {
            velocity = 0;
        }
    }

    public override void HitObstacle()
    {
        StartCoroutine(PerformImpactSequence());
    }

    protected override IEnumerator PerformImpactSequence()
    {
        // Disable Gameplay Interactions
        movementEnabled = false;
        jumpingEnabled = false;

        collideWithObstacles = false;

        hitCollider.enabled = false;

        // Anim Setup
        animator.SetTrigger("TriggerHit");

        // Allow SpeechBubble to show up on impact of obstacle
        if(speechBubble)
        {
            speechBubble.ShowSpeechBubbleAnimation();
        }

        // Placeholder for more visuals once given
        if (pilotHead && headHitSprite)
        {
            pilotHead.sprite = headHitSprite;
        }

        // Audio
        SkiGameController.instance.sfxManager.PlayHitSound();

        // The first flash runs while controls are off; the second runs with control back but
        // obstacles still ignored as recovery grace.
        yield return PausableFlashingAnimation(stunTime, 0.1f);

        // Placeholder for more visuals once given
        if(pilotHead && headIdleSprite)
        {
            pilotHead.sprite = headIdleSprite;
        }

        // Re-Enable Gameplay Interactions
        movementEnabled = true;
        jumpingEnabled = true;

        hitCollider.enabled = true;

        yield return PausableFlashingAnimation(stunRecoveryTime, 0.1f);

        collideWithObstacles = true;
    }

    /// <summary>
    /// A flashing coroutine that is responsive to the game state of being paused or not.
    /// </summary>
    protected IEnumerator PausableFlashingAnimation(float duration, float flashTime)
    {
        float timer = duration;
        float flashTimer = 0;

        bool flashState = false;
        // Colors are cached before flashing so they can be restored exactly at the end.
        Color[] cachedColors = new Color[playerSpriteRenderers.Length];

        for(int i = 0; i < playerSpriteRenderers.Length; i++)
        {
            cachedColors[i] = playerSpriteRenderers[i].color;
        }

        while (true)
        {
            // Decrement Timer, only if game paused state we do not want to disrupt visual feedback for player to know they're invincible
            if (!SkiGameController.instance.isPaused)
            {
                timer -= Time.deltaTime;
            }

            // Safety check to ensure we don't leave the player in a weird visual state
            flashTimer -= Time.deltaTime;
            if(flashTimer < 0)
            {
                flashState = !flashState;

                for (int i = 0; i < playerSpriteRenderers.Length; i++)
                {
                    playerSpriteRenderers[i].color = HelperAlpha.SetAlphaValue(cachedColors[i], flashState ? 0 : 1);
                }

                flashTimer = flashTime;
            }

            // Break out of the loop once we're done with effects that still require unpausability
            if (timer <= 0)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // Safety Reset to values prior to the coroutine - helps avoid a permanent bad state whereby the player is still invisible
        for (int i = 0; i < playerSpriteRenderers.Length; i++)
        {
            playerSpriteRenderers[i].color = cachedColors[i];
        }
    }

    public override void SnowballMode()
    {
        StartCoroutine(PerformBailoutSequence());
    }

    protected IEnumerator PerformBailoutSequence()
    {
        // Disable Gameplay Interactions
        movementEnabled = false;
        jumpingEnabled = false;

        collideWithObstacles = false;
        collideWithItems = false;

        hitCollider.enabled = false;

        // Animation Setup
        animator.SetTrigger("TriggerSnowballState");
        snowEffects.SnowExplosionBurst();

        // Cheerful sound effect for being a Snowball
        SkiGameController.instance.sfxManager.PlayPlayerFinishedSound();

        // Game over is entered before the pilot is hidden and the bailout starts.
        SkiGameController.instance.EnterGameOverState();

        // Disable Helicopter Sprites + Colliders
        foreach(GameObject obj in pilotObjects)
        {
            obj.SetActive(false);
        }

        bailoutAnimation.TriggerBailout();

        yield return PausableWaitForSeconds.Wait(snowballModeWait);

        float t = 0;
        Vector3 offsetPosition = (-SkiGameController.instance.LevelScrollDirection) * offsetDistance;

        // A pause ends this slide early; EndGame then runs with the offset partly applied.
        while (t < rollOffScreenTime && !SkiGameController.instance.isPaused)
        {
            t += Time.deltaTime;

            appliedMovementPositionOffset = Vector3.Slerp(Vector3.zero, offsetPosition, t / rollOffScreenTime);

            yield return new WaitForEndOfFrame();
        }

        SkiGameController.instance.EndGame();
    }

    public override void BecomeInvincible()
    {
        // A second power-up during super mode extends the time instead of restarting the
        // coroutine.
        if (IsWearingSantaHat)
        {
            invincibilityTimeAccumulator += invincibilityExtraTime;
        }
        else
        {
            if(invincibilityCoroutine != null)
            {
                StopCoroutine(invincibilityCoroutine);
            }

            invincibilityCoroutine = StartCoroutine(ActivateSantaHat());
        }
    }

    protected override IEnumerator ActivateSantaHat()
    {
        // Signal for One-Hit Mode
        isInvincible = true;
        isInvincibleMercy = false;

        itemCollider.enabled = false;
        itemColliderBig.enabled = true;

        // Placeholder to allow some visual difference to how the player character feels
        if(pilotHead && headHappySprite)
        {
            pilotHead.sprite = headHappySprite;
        }

        // Animation
        animator.SetTrigger("TriggerSantaState");
        animator.SetBool("SantaStateActive", true);
        snowEffects.SnowExplosionBurst();
        snowEffects.SetToSantaModeSprayParticles();
        ColorFlashAnimation(1f, Color.white);

        // Audio
        SkiGameController.instance.sfxManager.PlaySantaHatSound();


        if(superBGMover)
        {
            // Temporarily Disable Movement - Super Mode Setup
            movementEnabled = false;
            // Velocity is preset here but MoveByPhysics zeroes it while movement is disabled; the
            // helicopter is moved by the position animation instead.
            velocity = superMaxVelocity.x;

            superBGMover.EnableSuperMode();

            if(superModeSFX)
            {
                superModeSFX.PlayPausableSound();
            }

            // Wait for BG to slowly change to better fit this mode
            float wait = Mathf.Max(1 / superBGMover.animationSpeed, 0);

            yield return PausableMoveToPositionAnimation(wait, 0.5f, .5f);

            // Re-enable Movement
            movementEnabled = true;
            velocity = maxVelocity.x;

            if (superBGItemLauncher)
            {
                superBGItemLauncher.TurnOn();
            }
        }

        // Normal Game Loop Setup
        yield return PausableWaitForSeconds.Wait(invincibilityTime);

        // Extensions that arrive during a wait are picked up on the next pass; the accumulator is
        // cleared before yielding so none are counted twice.
        while(invincibilityTimeAccumulator > 0)
        {
            // Store and wait until we can clear
            IEnumerator extraWait = PausableWaitForSeconds.Wait(invincibilityTimeAccumulator);

            invincibilityTimeAccumulator = 0;

            yield return extraWait;
        }
        
        // Mercy flag marks the short flashing phase after super mode ends.
        isInvincibleMercy = true;

        if(superBGItemLauncher)
        {
            superBGItemLauncher.TurnOff();
        }

        if (superBGMover)
        {
            superBGMover.DisableSuperMode();

            float wait = Mathf.Max(1 / superBGMover.animationSpeed, 0);

            yield return PausableWaitForSeconds.Wait(wait);
        }

        if (pilotHead && headIdleSprite)
        {
            pilotHead.sprite = headIdleSprite;
        }

        // Animation
        animator.SetBool("SantaStateActive", false);
        itemCollider.enabled = true;
        itemColliderBig.enabled = false;
        ColorFlashAnimation(invincibilityMercyTime, Color.white);
        snowEffects.JumpLandingBurst();
        snowEffects.SetToNormalSprayParticles();

        yield return PausableWaitForSeconds.Wait(invincibilityMercyTime);

        isInvincibleMercy = false;
        isInvincible = false;
    }

    /// <summary>
    /// Moves movementT toward the goal for maxDuration seconds of unpaused time, then snaps to the
    /// goal even if it was not reached.
    /// </summary>
    protected IEnumerator PausableMoveToPositionAnimation(float maxDuration, float goalTPosition, float speed)
    {
        float timer = maxDuration;

        while (true)
        {
            // Pausable Handling
            if (!SkiGameController.instance.isPaused)
            {
                timer -= Time.deltaTime;
            }

            if (!SkiGameController.instance.isPaused)
            {
                movementT = Mathf.MoveTowards(movementT, goalTPosition, speed * Time.deltaTime);
            }

            if (timer <= 0)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        // assume final goal placement on break
        movementT = goalTPosition;
    }
}
