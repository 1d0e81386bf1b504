using System.Collections.Generic;

using UnityEngine;


namespace Advent.Core.Books {
  /// <summary>
  /// Books are a native function included in Adventure Core, which allows you to create full blown scenes revolving around a book
  /// </summary>
  public class Book : MonoBehaviour {

    /// <summary>
    /// Values of 0 or below are ignored at start, so page 0 cannot be requested this way.
    /// </summary>
    public static int JumpToPageOnStart = -1; //Set this to an easily accessible page number to jump to.
                                              // This will override the jump to page set in the editor
                                              // This will be reset back to -1

    public enum BookInitialState {
      Open,
      Closed
    };

    public bool enableFrontCover = true;
    public bool enableBackCover = false;

    public BookInitialState initialState = BookInitialState.Closed; //Do you start with the book open, or closed on its cover?
    public bool automaticallyScaleByAspectRatio = true;
    public BookUIElements bookUI;

    [HideInInspector]
    public int currentPage;
    protected bool bookOpened = false;

    protected List<BookPage> bookPages = new List<BookPage>();

    //Optional Sound Extension
    BookSFXList bookSFXList = null;

    protected virtual void Start() {
      GatherPages();

      if (initialState == BookInitialState.Open) {
        Open();
      } else {
        Close();
      }

      // Runs after Open or Close, so the jump overrides the initial state and always shows the
      // open book.
      if (Book.JumpToPageOnStart > 0) {
        GoToPage(JumpToPageOnStart);
        //Reset back to -1 to
        //prevent subsequent changes if we make adjustments
        Book.JumpToPageOnStart = -1;
      }
      //Find the Book SFX List component from the book, if it exists
      this.bookSFXList = this.gameObject.GetComponent<BookSFXList>();
    }

    protected virtual void Update() {
      if (automaticallyScaleByAspectRatio) {
        ScaleBookByAspectRatio();
      }
    }

    /// <summary>
    /// GoToPage shows the pages, so the cover must be shown after it or it would stay hidden.
    /// </summary>
    public void Close() {
      bookOpened = false;
      GoToPage(0);
      GoToCoverPage();
    }

    public void Open() {
      bookOpened = true;
      ExitCoverPage();
      GoToPage(0);
    }

    public void Toggle() {
      if (bookOpened) {
        Close();
      } else {
        Open();
      }
    }

    public void GoToCoverPage() {
      bookUI.coverPage.gameObject.SetActive(true);
      bookUI.backCoverPage.gameObject.SetActive(false);
      bookUI.bookGameObject.SetActive(false);
    }

    public void GoToBackCoverPage() {
      bookUI.coverPage.gameObject.SetActive(false);
      bookUI.backCoverPage.gameObject.SetActive(true);
      bookUI.bookGameObject.SetActive(false);
    }

    public void ExitCoverPage() {
      bookUI.coverPage.gameObject.SetActive(false);
      bookUI.backCoverPage.gameObject.SetActive(false);
      bookUI.bookGameObject.SetActive(true);
    }

    public void PlaySound_PageTurn() {

    }

    public virtual void NextPage() {
      int maxPageNumber = GetMaxPageNumber();

      // At the last spread, with a back cover enabled, Next shows the back cover instead of
      // advancing.
      if (currentPage == maxPageNumber && enableBackCover) {
        GoToBackCoverPage();
      } else {
        // Pages advance by a spread of two, so a left page index is always even.
        int nextPageNumber = Mathf.Min((currentPage + 2), maxPageNumber);
        GoToPage(nextPageNumber);
        PlaySound_PageTurn();
      }
    }

    public virtual void PrevPage() {
      if (currentPage == 0 && enableFrontCover) {
        GoToCoverPage();
      } else {
        int prevPageNumber = Mathf.Max((currentPage - 2), 0);
        GoToPage(prevPageNumber);
        PlaySound_PageTurn();
      }
    }

    public virtual void GoToPage(int selectedPageNumber) {
      // Clamping before rounding down keeps the result within 0 and the last even index.
      selectedPageNumber = Mathf.Clamp(selectedPageNumber, 0, GetMaxPageNumber());

      ExitCoverPage();

      // Every page is hidden first, so only the two of the selected spread end up visible.
      foreach (BookPage page in bookPages) {
        page.gameObject.SetActive(false);
      }

      //Determine our odd or event page
      if (selectedPageNumber % 2 == 1) {
        selectedPageNumber = Mathf.Max((selectedPageNumber - 1), 0);
      }

      this.currentPage = selectedPageNumber;

      //Potentially toggle the next and prev buttons based on page number
      TogglePrevNextButtonsBasedOnPage();

      // Both bounds checks cover an empty book or a final spread with no right page.
      if (this.currentPage < bookPages.Count) {
        //Now that we have determined left and right pages, place them in the proper position
        MovePageToPosition(bookPages[currentPage], bookUI.leftPagePosition);
      }

      // The right page is the odd index directly after the left page.
      if (this.currentPage + 1 < bookPages.Count) {
        //Now that we have determined left and right pages, place them in the proper position
        MovePageToPosition(bookPages[currentPage + 1], bookUI.rightPagePosition);
      }
    }

    public virtual void GoToPageID(string ID) {
      int selectedPageNumber = PageIDToPageIndex(ID);
      if (selectedPageNumber != -1) {
        ExitCoverPage();
        GoToPage(selectedPageNumber);
      } else {
        ExitCoverPage();
        GoToPage(0);
      }
    }



    protected virtual void TogglePrevNextButtonsBasedOnPage() {
      if (enableBackCover) {
        bookUI.nextButton.interactable = true;
      } else {
        int maxPageNumber = GetMaxPageNumber();
        // Without a back cover, Next is disabled on the last spread; the button is also hidden
        // whenever it is not interactable.
        bookUI.nextButton.interactable = !(currentPage == maxPageNumber) ? true : false;

      }
      bookUI.nextButton.gameObject.SetActive(bookUI.nextButton.interactable);

      if (enableFrontCover) {
        bookUI.prevButton.interactable = true;
      } else {
        bookUI.prevButton.interactable = !(currentPage == 0) ? true : false;
      }
      bookUI.prevButton.gameObject.SetActive(bookUI.prevButton.interactable);
    }

    private void ScaleBookByAspectRatio() {
      float aspect = (float)Screen.width / (float)Screen.height;
      float ratioBreakPoint = 1.75f;

      // Screens narrower than 1.75 (e.g. 16:10 at 1.6) shrink the book to 80% so it fits; 16:9 at
      // about 1.78 stays full size.
      if (aspect < ratioBreakPoint) {
        bookUI.bookGameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
      } else {
        bookUI.bookGameObject.transform.localScale = Vector3.one;
      }
    }

    private void GatherPages() {
      //Grab all pages in the book first
      List<BookPage> leftPages = new List<BookPage>();
      foreach (BookPage page in bookUI.leftPagePosition.GetComponentsInChildren<BookPage>(true)) {
        leftPages.Add(page);
      }
      List<BookPage> rightPages = new List<BookPage>();
      foreach (BookPage page in bookUI.rightPagePosition.GetComponentsInChildren<BookPage>(true)) {
        rightPages.Add(page);
      }

      // Interleaves the two lists so bookPages alternates left, right, left...; a surplus on one
      // side is appended in order.
      while (leftPages.Count > 0 || rightPages.Count > 0) {
        if (leftPages.Count > 0) {
          bookPages.Add(leftPages[0]);
          leftPages.RemoveAt(0);
        }
        if (rightPages.Count > 0) {
          bookPages.Add(rightPages[0]);
          rightPages.RemoveAt(0);
        }
      }
    }

    protected void MovePageToPosition(BookPage page, RectTransform pagePosition) {
      page.gameObject.SetActive(true);
      // Reparents the page under its target position and centres it there, so a page can move
      // between sides.
      page.rectTransform.SetParent(pagePosition);
      page.rectTransform.anchoredPosition = new Vector2(0f, 0f);
    }

    public int PageIDToPageIndex(string ID) {
      //Grab all pages in the book
      for (int i = 0; i < bookPages.Count; i++) {
        // IDs are compared without regard to case; a null ID throws.
        if (bookPages[i].pageID.ToUpper() == ID.ToUpper()) {
          //We want pages in even numbers only
          if (i % 2 == 1) {
            return i - 1;
          } else {
            return i;
          }
        }
      }

      return -1;
    }



    protected virtual int GetMaxPageNumber() {
      // Largest even index that is valid, e.g. 5 pages give 4 and 6 pages also give 4; an empty
      // book gives 0.
      return ((Mathf.Max(bookPages.Count - 1, 0)) / 2) * 2;
    }
  }

} // Advent.Core.Books
