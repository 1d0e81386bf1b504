/*
 * When collected, reports itself to the game, makes the player invincible and returns to the pool.
 * The hat sound plays only if the player was already invincible.
 */
using UnityEngine;

public class SantaHat : ItemPickup
{
    protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
    {
        if (player.collideWithItems)
        {
            if (player.isInvincible) SkiGameController.instance.sfxManager.PlaySantaHatSound();
            SkiGameController.instance.CollectSantaHat(this);
            player.BecomeInvincible();
            ReturnToPool();
        }
    }
}
