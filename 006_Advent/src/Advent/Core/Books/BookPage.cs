using UnityEngine;
namespace Advent.Core.Books
{
    /// <summary>
    /// Base for pages that can be looked up by pageID.
    /// </summary>
    public class BookPage : MonoBehaviour
    {
        public string pageID;

        /** Cached RectTransform component for convinience. */
        public RectTransform rectTransform;
    }
}
