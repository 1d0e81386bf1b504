/*
 * Counts as a collected item, plays the present sound and also raises the bonus item event, then
 * returns to the pool.
 */
using UnityEngine;

public class SuperBonusItem : ItemPickup
{
    protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
    {
        if (player.collideWithItems)
        {
            SkiGameController.instance.CollectItem(this);
            SkiGameController.instance.sfxManager.PlayPresentCollectSound();
            BonusItem.OnBonusItemCollected(); // increment bonus item too

            ReturnToPool();
        }
    }
}
