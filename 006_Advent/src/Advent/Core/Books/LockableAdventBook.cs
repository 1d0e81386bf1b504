using System;
using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// Book whose pages past a lock stay out of reach until the current calendar day reaches that
    /// lock's threshold.
    /// </summary>
    public class LockableAdventBook : Book
    {
        //Used to specify pages in book that are locked until a day threshold
        [Serializable]
        public class AdventBookLock
        {
            public string PageIDToLock;
            public int dateThreshold;
        }
        public AdventBookLock[] bookLocks;

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Get the max preselected index that a page is allowed to go to.
        /// </summary>
        /// <returns></returns>
        protected override int GetMaxPageNumber()
        {
            // With no locks configured, the base limit applies unchanged.
            if (bookLocks == null || bookLocks.Length <= 0)
            {
                return base.GetMaxPageNumber();
            }
            int currentDay = DateModel.instance.CurrentCalendarDay;
            int maxIndex = -1;
            foreach (AdventBookLock bookLock in bookLocks)
            {
                if (currentDay < bookLock.dateThreshold)
                {
                    var pageNum = PageIDToPageIndex(bookLock.PageIDToLock);
                    if (pageNum != -1)
                    {
                        // Need to round to page number because index could start on an even page (like a book cover) or an odd page (like page on the left side).
                        if (pageNum % 2 == 1)
                        {
                            pageNum--;
                        }
                        if (maxIndex == -1)
                        {
                            maxIndex = pageNum - 1; // we want to allow one page before the lock to show. Can adjust this to two if necessary
                        }
                        else
                        {
                            // When several locks are active, the earliest locked page sets the
                            // limit.
                            maxIndex = Mathf.Min(maxIndex, pageNum - 1);
                        }
                    }
                }
            }
            if (maxIndex != -1)
            {
                // The limit is kept even and never below 0.
                return maxIndex % 2 == 1 ? Mathf.Max(maxIndex - 1, 0) : maxIndex;
            }
            else
            {
                return base.GetMaxPageNumber();
            }
        }

        public bool IsPageIDLocked(string ID)
        {
            return IsPageNumberLocked(PageIDToPageIndex(ID));
        }

        /// <summary>
        /// A page counts as locked if it is at or after any active lock's page. If a lock's ID is
        /// not found, the index is -1, and then every page counts as locked.
        /// </summary>
        public bool IsPageNumberLocked(int pageNumber)
        {
            if (bookLocks == null || bookLocks.Length <= 0)
            {
                return false;
            }
            int currentDay = DateModel.instance.CurrentCalendarDay;
            foreach (AdventBookLock bookLock in bookLocks)
            {
                if (currentDay < bookLock.dateThreshold)
                {
                    var pageNum = PageIDToPageIndex(bookLock.PageIDToLock);
                    if (pageNumber >= pageNum)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
