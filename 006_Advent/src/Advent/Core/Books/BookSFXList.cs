using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// Generic Book SFX list class where we can add audioclip sounds
    /// </summary>
    public class BookSFXList : MonoBehaviour
    {
        /// <summary>
        /// Clip played when a page turns.
        /// </summary>
        public AudioClip pageTurn;
    }
}
