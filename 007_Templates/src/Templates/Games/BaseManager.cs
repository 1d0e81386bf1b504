/*
 * Base for plain-class managers, giving empty Initialize and Dispose hooks to override.
 */
namespace Templates.Games
{
    public abstract class BaseManager : IManager
    {
        public virtual void Initialize()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
