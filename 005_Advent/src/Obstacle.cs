/*
 * Reports a hit to the game on solid contact when the player is neither invincible nor ignoring
 * obstacles. A reset re-enables colliders that were turned off earlier.
 */
using UnityEngine;

public class Obstacle : LevelObject
{
    public override void ResetPoolableObject()
    {
        base.ResetPoolableObject();
        EnableColliders();
    }

    protected override void HandlePlayerCollision(Collision2D collision, Player player)
    {
        if (!player.isInvincible && player.collideWithObstacles)
        {
            SkiGameController.instance.HitObstacle(this);
        }
    }

    protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
    {

    }
}
