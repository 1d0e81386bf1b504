using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    /// <summary>
    /// A script that lets UI buttons to a specific page within the book.
    /// </summary>
    public class TableOfContentsButton : MonoBehaviour
    {
        public Book book;
        public string pageID;

        protected virtual void Start()
        {
            Button button = GetComponent<Button>();
            // Removes listeners set in the scene, so a click only jumps and plays the page-turn
            // sound.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => {
                book.GoToPageID(pageID);
                book.PlaySound_PageTurn();
            });
        }
    }
}
