/*
 * Base for pooled level objects. Unity's stay callbacks pass player contacts to the abstract
 * handlers that subclasses implement, unless the game is paused or in tutorial mode. GetInstance
 * hands an object out: it re-enables colliders and activates the object. ReturnToPool takes it
 * back: it resets the object, parks it under the pool's storage transform, deactivates it and
 * raises the static ReturnedToPool event. TemporaryDisable turns colliders off for three pausable
 * seconds.
 */
using System.Collections;
using UnityEngine;
using Utils;

public abstract class LevelObject : MonoBehaviour, IPoolable
{
    protected LevelObjectPool pool;
    public bool insidePool = false;
    public bool randomlyFlipX = false;

    /// <summary>
    /// Being static, this event reports every object of any subclass returning to any pool.
    /// </summary>
    public static System.Action<LevelObject> ReturnedToPool;

    protected abstract void HandlePlayerTriggerCollision(Collider2D collision, Player player);
    protected abstract void HandlePlayerCollision(Collision2D collision, Player player);

    public LevelObjectPool Pool
    {
        get
        {
            return pool;
        }
    }

    public virtual void OnTriggerStay2D(Collider2D collision)
    {
        if (SkiGameController.instance.isPaused) { return; }
        if (SkiGameController.instance.tutorialModeEnabled) { return; }
        // Triggers match the Player tag on the collider's attached rigidbody, while solid
        // collisions below match a GameObject named Player.
        if (collision.attachedRigidbody.CompareTag("Player"))
        {
            HandlePlayerTriggerCollision(collision, SkiGameController.instance.player);
        }
    }

    //made virtual so children can override
    public virtual void OnCollisionStay2D(Collision2D collision)
    {
        if (SkiGameController.instance.isPaused) { return; }
        if (SkiGameController.instance.tutorialModeEnabled) { return; }

        if (collision.collider.gameObject.name == "Player")
        {
            HandlePlayerCollision(collision, SkiGameController.instance.player);
        }
    }


    public void TemporaryDisable()
    {
        StartCoroutine(temporaryDisableWait());
    }
    IEnumerator temporaryDisableWait()
    {
        DisableColliders();
        yield return PausableWaitForSeconds.Wait(3);
        EnableColliders();
    }

    public void EnableColliders()
    {
        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (Collider2D collider in colliders)
        {
            collider.enabled = true;
        }
    }

    public void DisableColliders()
    {
        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (Collider2D collider in colliders)
        {
            collider.enabled = false;
        }
    }

    public virtual IPoolable GetInstance()
    {
        EnableColliders();
        gameObject.SetActive(true);
        insidePool = false;
        return this;
    }

    public virtual void Init(LevelObjectPool pool)
    {
        this.pool = pool;
    }

    public virtual void ResetPoolableObject()
    {
        // When enabled, each reset negates the x scale with even odds. The facing after a reset
        // therefore also depends on earlier flips.
        if (!randomlyFlipX) { return; }

        if (Random.value > 0.5f)
        {
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
    }

    public virtual void ReturnToPool()
    {
        // The insidePool flag turns repeated calls into no-ops, so the object is not reset or
        // handed back to the pool a second time.
        if (insidePool)
            return;

        ResetPoolableObject();

        pool.ReturnToPool(this);
        transform.parent = pool.storageTransform;
        gameObject.SetActive(false);
        insidePool = true;

        ReturnedToPool?.Invoke(this);
    }
}
