/*
 * A debug navigation button that labels itself "Go to" plus its page ID. If no text is assigned,
 * it uses a child TMP text. On click it jumps the book to that page, with no lock check or sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    /// <summary>
    /// A script that lets UI buttons to a specific page within the book.
    /// </summary>
    public class TestTableOfContentsButton : MonoBehaviour
    {
        public Book book;
        public TMPro.TMP_Text text;
        public string pageID;
        public bool showSpecificDayThreshold;

        private void Start()
        {
            if(text == null)
            {
                text = GetComponentInChildren<TMPro.TMP_Text>();
            }
            Button button = GetComponent<Button>();
            text.text = "Go to \"" + pageID + "\"";
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                book.GoToPageID(pageID);
            });
        }
    }
}
