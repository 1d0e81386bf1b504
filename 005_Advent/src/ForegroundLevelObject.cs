/*
 * Scenery level object that ignores player contact, both solid and trigger.
 */
using UnityEngine;

public class ForegroundLevelObject : LevelObject
{
    protected override void HandlePlayerCollision(Collision2D collision, Player player) { }
    protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player) { }
}
