/// <summary>
/// An object that a LevelObjectPool hands out and takes back: GetInstance makes a new copy for
/// the pool, Init tells it its pool, ResetPoolableObject readies it for reuse and ReturnToPool
/// gives it back.
/// </summary>
public interface IPoolable
{
    IPoolable GetInstance();
    void Init(LevelObjectPool pool);
    void ResetPoolableObject();
    void ReturnToPool();
}
