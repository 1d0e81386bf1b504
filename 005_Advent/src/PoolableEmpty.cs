using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Lower-level subclass that usually holds the scenery or hazard objects.
/// </summary>
public class PoolableEmpty : MonoBehaviour, IPoolable {
    /// <summary>
	/// Pool containing this object.
	/// </summary>
	protected LevelObjectPool pool;

    /// <summary>
	/// True if this object is currently inside its parent pool.
	/// </summary>
	public bool insidePool = false;

    /// <summary>
	/// Removes this object from a pool, returning an instance of it. This object is reused.
	/// </summary>
	/// <returns></returns>
	public IPoolable GetInstance() {
		gameObject.SetActive(true);
		insidePool = false;

		return this;
	}

    /// <summary>
	/// Initializes this object with a pool reference.
	/// </summary>
	/// <param name="pool"></param>
	public void Init(LevelObjectPool pool) {
		this.pool = pool;
    }

    /// <summary>
	/// Does nothing.
	/// </summary>
	public void ResetPoolableObject() {
	}

    /// <summary>
	/// Returns this object to its parent pool.
	/// </summary>
	public void ReturnToPool() {
		// Guards against returning twice, which would add the object to the pool twice.
		if(insidePool) {
            return;
        }
		pool.ReturnToPool(this);
                transform.parent = pool.storageTransform;
		gameObject.SetActive(false);
		insidePool = true;
	}
}
