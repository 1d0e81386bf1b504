/*
 * Gives managers that are not components empty Initialize and Dispose hooks to override.
 */
namespace Templates.Whimsy.Games
{
    using UnityEngine;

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
