/// <summary>
/// When the player can collect items, this reports a heart to the game, plays its sound, raises
/// player health and returns to the pool.
/// </summary>
public class HealthPickup : ItemPickup
{
    protected override void HandlePlayerTriggerCollision(UnityEngine.Collider2D collision, Player player)
    {
        if (player.collideWithItems)
        {
            SkiGameController.instance.CollectHeart(this);
            SkiGameController.instance.sfxManager.PlayHeartCollectSound();
            player.IncreaseHealth();
            ReturnToPool();
        }
    }
}
