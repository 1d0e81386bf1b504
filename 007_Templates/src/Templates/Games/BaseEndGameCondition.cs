/*
 * Abstract predicate that decides from a T-typed input whether the game has ended.
 */
namespace Templates.Games
{
    public abstract class BaseEndGameCondition<T>
    {
        public abstract bool IsTrue(T dto);
    }
}
