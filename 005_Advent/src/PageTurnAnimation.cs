/*
 * Plays a page-turn animation over a Book, mirroring the object's X scale for left turns and
 * playing a shuffled page-turn sound for each turn. GoToPage, PrevPage and NextPage set the turn
 * direction, and GoToPage also sets goToPageID, which blocks further requests until ShowSecondPage
 * clears it. ShowFirstPage and then ShowSecondPage complete a turn: the first swaps the visible
 * child under the turning side, and the second makes the real page change in the book. A next or
 * previous request made while a turn is already playing moves the book at once, then restarts or
 * cancels the animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Advent.Core.Books;
using Advent.Core;

public class PageTurnAnimation : MonoBehaviour
{
    public Book book;
    public Animator anim;

    bool pageTurnRight;
    bool isAnimating;

    string goToPageID;

    public AudioClip[] pageTurnSFX;
    int pageTurnSFXIndex;
    int[] pageTurnSFXShuffleArray;

    public void GoToPage(string pageID)
    {
        // While a jump is pending, every new request is ignored until ShowSecondPage clears
        // goToPageID.
        if (!string.IsNullOrWhiteSpace(goToPageID))
            return;

        if (string.IsNullOrWhiteSpace(pageID))
            return;

        // A page ID that the book cannot resolve (index -1) starts no animation.
        if (book.PageIDToPageIndex(pageID) == -1)
            return;

        // Positive X scale plays the turn to the right, and a negative scale mirrors it for a left
        // turn.
        if (transform.localScale.x < 0)
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

        pageTurnRight = true;
        goToPageID = pageID;
        StartAnimation();
    }

    public void PrevPage()
    {
        if (!string.IsNullOrWhiteSpace(goToPageID))
            return;

        // At page 0 there is nothing to animate, so the book handles PrevPage directly.
        if (book.currentPage == 0)
        {
            book.PrevPage();
            return;
        }

        if (transform.localScale.x > 0)
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

        pageTurnRight = false;

        // During a running turn, the book moves back one page immediately; the animation restarts
        // only while currentPage is still above 2, and is cancelled otherwise.
        if (isAnimating)
        {
            book.PrevPage();

            if (book.currentPage > 2)
                StartAnimation();
            else
                CancelAnimation();

            return;
        }

        StartAnimation();
    }

    public void NextPage()
    {
        if (!string.IsNullOrWhiteSpace(goToPageID))
            return;

        // -1 to account for back cover.
        if (book.currentPage >= (book.bookUI.leftPagePosition.childCount - 1) * 2)
        {
            // For example, with 5 children under leftPagePosition the limit is (5 - 1) * 2 = 8, so
            // from page 8 onward the book pages forward without animation.
            book.NextPage();
            return;
        }

        if (transform.localScale.x < 0)
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);

        pageTurnRight = true;

        if (isAnimating)
        {
            // During a running turn, the book moves forward one page immediately, and the
            // animation restarts only while the limit above has not been reached.
            book.NextPage();

            if (book.currentPage < (book.bookUI.leftPagePosition.childCount - 1) * 2)
                StartAnimation();
            else
                CancelAnimation();

            return;
        }

        StartAnimation();
    }

    public void StartAnimation()
    {
        anim.SetTrigger("TurnPage");
        isAnimating = true;
        PlayPageTurnSFX();
    }

    public void CancelAnimation()
    {
        anim.SetTrigger("Cancel");
        isAnimating = false;
    }

    public void PlayPageTurnSFX()
    {
       
        // Each position i swaps with a random position from i to the end, because Range with ints
        // excludes its maximum; this gives a random ordering.
        void Shuffle(int[] list)
        {
            // Loops through array
            for (int i = 0; i < list.Length; i++)
            {
                // Randomize a number between i and max number
                int rnd = UnityEngine.Random.Range(i, list.Length);

                // Swap items
                int temp = list[rnd];
                list[rnd] = list[i];
                list[i] = temp;
            }
        }
        // Clamping keeps the index within 0..Length; reaching Length triggers the reshuffle below.
        pageTurnSFXIndex = Mathf.Clamp(pageTurnSFXIndex, 0, pageTurnSFX.Length);
        if (pageTurnSFX != null && pageTurnSFX.Length > 0)
        {
            if(pageTurnSFXShuffleArray == null)
            {
                // The order array holds 0..n-1, shuffled once on first use. Clips play in that
                // order, and after all n have played the array is reshuffled and reading restarts
                // at 0, so no clip repeats within a pass.
                pageTurnSFXShuffleArray = new int[pageTurnSFX.Length];
                for(int i = 0; i < pageTurnSFX.Length; i++)
                {
                    pageTurnSFXShuffleArray[i] = i;
                }

                Shuffle(pageTurnSFXShuffleArray);
            }

            if (pageTurnSFXIndex >= pageTurnSFX.Length)
            {
                Shuffle(pageTurnSFXShuffleArray);
                pageTurnSFXIndex = 0;
            }
            SFXPlayer.instance.PlayOneShot(pageTurnSFX[pageTurnSFXShuffleArray[pageTurnSFXIndex++]]);
        }
    }

    public void ShowFirstPage()
    {
        if (string.IsNullOrWhiteSpace(goToPageID))
            ShowFirstPage_Adjacent();
        else
            ShowFirstPage_GoTo();
    }

    public void ShowSecondPage()
    {
        isAnimating = false;

        // With no jump target, the book moves one page in the stored direction; otherwise it jumps
        // to the stored ID. Clearing goToPageID afterwards lets requests through again.
        if (string.IsNullOrWhiteSpace(goToPageID))
        {
            if (pageTurnRight)
                book.NextPage();
            else
                book.PrevPage();
        }
        else
        {
            book.GoToPageID(goToPageID);
        }

        goToPageID = null;
    }

    public void ShowFirstPage_Adjacent()
    {
        // Right turns work on the right page container, and left turns on the left one.
        RectTransform page = pageTurnRight ? book.bookUI.rightPagePosition : book.bookUI.leftPagePosition;

        int enabledPage = -1;

        // The first active child counts as the page currently shown, and nothing changes if none
        // is active.
        for (int i = 0; i < page.childCount; i++)
        {
            if (page.GetChild(i).gameObject.activeSelf)
            {
                enabledPage = i;
                break;
            }
        }

        if (enabledPage == -1)
            return;

        if (pageTurnRight)
        {
            // The shown child is hidden and the next one is shown, for example child 2 to child 3.
            if (page.childCount >= enabledPage + 1)
            {
                page.GetChild(enabledPage).gameObject.SetActive(false);
                page.GetChild(enabledPage + 1).gameObject.SetActive(true);
            }
        }
        else
        {
            // The shown child is hidden and the previous one is shown, for example child 2 to
            // child 1.
            if (enabledPage >= 0)
            {
                page.GetChild(enabledPage).gameObject.SetActive(false);
                page.GetChild(enabledPage - 1).gameObject.SetActive(true);
            }
        }
    }

    public void ShowFirstPage_GoTo()
    {
        RectTransform page = pageTurnRight ? book.bookUI.rightPagePosition : book.bookUI.leftPagePosition;

        int enabledPage = -1;

        for (int i = 0; i < page.childCount; i++)
        {
            if (page.GetChild(i).gameObject.activeSelf)
            {
                enabledPage = i;
                break;
            }
        }

        // The book page index is halved to get the child index, so page index 7 selects child 3.
        var newPageIndex = book.PageIDToPageIndex(goToPageID) / 2;

        if (enabledPage == -1)
            return;

        // In both directions the shown child is hidden and the target child is shown.
        if (pageTurnRight)
        {
            page.GetChild(enabledPage).gameObject.SetActive(false);
            page.GetChild(newPageIndex).gameObject.SetActive(true);
        }
        else
        {
            page.GetChild(enabledPage).gameObject.SetActive(false);
            page.GetChild(newPageIndex).gameObject.SetActive(true);
        }
    }
}
