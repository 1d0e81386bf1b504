using UnityEngine;
using Utils;

/// <summary>
/// Obstacle that plays an Impact animation on hit, or a Destroy animation when destructable.
/// </summary>
public class AnimatedObstacle : Obstacle
{

    [SerializeField]
    public Animator animator;

    [SerializeField]
    public bool destructable; //Will immediately be destroyed when player hits

    private bool destroyed = false;

    public bool playImpactSoundIfPlayerInvincible = false;

    protected override void HandlePlayerCollision(Collision2D collision, Player player)
    {
        if (player.collideWithObstacles && !destroyed)
        {
            //prevent possible exploit of repeated trigger where if ground touches obstacle very quickly a few times player will die
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) //only respond to trigger if in idle state
            {

                if (!destructable)
                {
                    animator.SetTrigger("Impact");
                }
                else
                {
                    animator.SetTrigger("Destroy");
                }

                if (destructable)
                {
                    // Colliders are switched off at once so the player passes through while
                    // Destroy plays; the flag blocks later hits.
                    DisableColliders();
                    destroyed = true;
                }

                // Obstacle.HandlePlayerCollision skips the hit for an invincible player, so this
                // is the only hit sound then.
                if (playImpactSoundIfPlayerInvincible && player.isInvincible)
                {
                    SkiGameController.instance.sfxManager.PlayHitSound();
                }
            }
        }
        // Runs on every contact, outside the Idle check, so damage still goes through the base
        // rules.
        base.HandlePlayerCollision(collision, player);
    }

    /// <summary>
    /// Obstacle's reset turns the colliders back on; clearing the flag lets a reused destructable
    /// obstacle be hit again.
    /// </summary>
    public override void ResetPoolableObject()
    {
        base.ResetPoolableObject();
        destroyed = false;
    }
}
