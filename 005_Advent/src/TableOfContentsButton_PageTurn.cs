/*
 * Replaces the base button's click handlers. A click goes through the animated GoToPage when a
 * PageTurnAnimation is assigned, and straight to the book otherwise. Either way the book's
 * page-turn sound plays.
 */
using Advent.Core.Books;
using UnityEngine;
using UnityEngine.UI;

public class TableOfContentsButton_PageTurn : TableOfContentsButton
{
    public PageTurnAnimation anim;

    protected override void Start()
    {
        Button b = GetComponent<Button>();

        b.onClick.RemoveAllListeners();
        b.onClick.AddListener(() =>
        {
            if(anim != null)
            {
                anim.GoToPage(pageID);
            }
            else
            {
                book.GoToPageID(pageID);
            }

            book.PlaySound_PageTurn();
        });
    }
}
