/*
 * Gives itself a random tint from a fixed four-color palette. When collected, it reports itself to
 * the game as an item, plays the bonus sound, raises the static bonus event and returns to its
 * pool.
 */
using System;
using UnityEngine;

public class BonusItem : ItemPickup
{

    public static Color[] colors =
    {
        new Color(0,1,1),
        new Color(1,0.6f,0),
        new Color(1,0.5f,1),
        new Color(0.6f,1,0)
    };


    // event for collecting a bonus item
    public static event System.Action OnBonusItemCollectedEvent;

    private void Awake()
    {
        var spriteRenderer = GetComponent<SpriteRenderer>();

        // Awake runs once per object, so a pooled instance keeps this tint each time it is reused.
        if (spriteRenderer != null) { spriteRenderer.color = colors[UnityEngine.Random.Range(0, colors.Length)]; }

    }

    protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
    {
        if (player.collideWithItems)
        {
            SkiGameController.instance.CollectItem(this);
            SkiGameController.instance.sfxManager.PlayBonusItemSound();

            OnBonusItemCollected();
            ReturnToPool();
        }
    }

    public static void OnBonusItemCollected()
    {
        OnBonusItemCollectedEvent?.Invoke();
    }

}
