/*
 * Base pickup that ignores solid collisions. On a trigger contact, while the player collects
 * items, it reports itself to the game, plays the item sound and goes back to its pool. Subclasses
 * replace the trigger handler.
 */
using UnityEngine;

public class ItemPickup : LevelObject
{
    public int value;

    [Header("Dynamic Difficulty Field")]
    public float currentDifficultyIncrease = 0f;
    public float minimumDifficultyIncrease;

    protected override void HandlePlayerCollision(Collision2D collision, Player player)
    {

    }

    protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
    {
        if (player.collideWithItems)
        {
            SkiGameController.instance.CollectItem(this);
            SkiGameController.instance.sfxManager.PlayItemCollectSound();
            ReturnToPool();
        }
    }
}
