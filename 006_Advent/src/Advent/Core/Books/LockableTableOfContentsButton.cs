/*
 * Makes a table-of-contents button respect page locks. For a plain Book it uses the base behavior;
 * otherwise it asks the LockableAdventBook whether its page ID is locked for the current day.
 * Unlocked entries navigate to the page and show the active text. Locked entries show the locked
 * text and can't be clicked. The lock state is read once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    /// <summary>
    /// A script that lets UI buttons to a specific page within the book.
    /// </summary>
    public class LockableTableOfContentsButton : TableOfContentsButton
    {
        public GameObject activeText;
        public GameObject lockedText;
        protected override void Start()
        {
            Button button = GetComponent<Button>();
            // This is an exact type comparison, so any subclass of Book, such as
            // LockableAdventBook, takes the lock-aware branch.
            if (book.GetType() == typeof(Book))
            {
                base.Start();
            }
            else
            {
                var lockableBook = book as LockableAdventBook;
                if (!lockableBook.IsPageIDLocked(pageID))
                {
                    button.onClick.RemoveAllListeners();
                    // Unlike the base listener, this one does not play the page-turn sound.
                    button.onClick.AddListener(() =>
                    {
                        lockableBook.GoToPageID(pageID);
                    });
                    if (activeText != default)
                    {
                        activeText?.SetActive(true);
                    }
                    if (lockedText != default)
                    {
                        lockedText?.SetActive(false);
                    }
                    button.interactable = true;
                }
                else
                {
                    if (activeText != default)
                    {
                        activeText.SetActive(false);
                    }
                    if (lockedText != default)
                    {
                        lockedText?.SetActive(true);
                    }

                    button.interactable = false;
                }
            }
        }
    }
}
