using UnityEngine;

namespace Templates.Whimsy.Games
{
    /// <summary>
    /// Contains function that checks whether a given end game condition is met.
    /// </summary>
    public abstract class BaseEndGameCondition<T>
    {
        /// <summary>
        /// Checks if end game condition is met.
        /// </summary>
        public abstract bool IsTrue(T dto);
    }

}
