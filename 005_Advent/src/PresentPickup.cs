/*
 * A present pickup whose sprite and point value come from the game's present table, chosen again
 * on each reset. While the player wears the Santa hat, a static locked type makes every present
 * reset during that time the same type. Without the hat the lock clears and each present picks
 * freely.
 */
using UnityEngine;

public class PresentPickup : ItemPickup
{
    private SpriteRenderer spriteRenderer;

    private int presentType;

    private static int lockedType;

    [SerializeField]
    private PresentTypeData defaultType;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public override void Init(LevelObjectPool pool)
    {
        base.Init(pool);
        // Calling Awake here gets spriteRenderer before any reset needs it, even if Unity has not
        // yet run Awake on this object.
        Awake();
    }

    public void BecomeRandomPresent()
    {
        PresentTypeData data;
        // If the present table is missing or empty, indexing throws and defaultType is used
        // instead.
        try
        {
            SelectPresentType();
            data = SkiGameController.instance.presents[presentType];
        }
        catch (System.Exception)
        {
            data = defaultType;
        }
        spriteRenderer.sprite = data.sprite;

        value = data.pointValue;
    }

    void SelectPresentType()
    {
        if (!SkiGameController.instance.player.IsWearingSantaHat)
        {
            lockedType = -1;
            presentType = Random.Range(0, SkiGameController.instance.presents.Length);
            return;
        }

        if (lockedType == -1) { lockedType = Random.Range(0, SkiGameController.instance.presents.Length); }

        presentType = lockedType;
    }

    public override void ResetPoolableObject()
    {
        base.ResetPoolableObject();
        BecomeRandomPresent();
    }

    protected override void HandlePlayerTriggerCollision(Collider2D collision, Player player)
    {
        if (player.collideWithItems)
        {
            SkiGameController.instance.CollectPresent(this, presentType);
            SkiGameController.instance.sfxManager.PlayPresentCollectSound();
            ReturnToPool();
        }
    }
}
