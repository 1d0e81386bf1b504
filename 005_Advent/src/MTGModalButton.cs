/*
 * Stores the page number in Book.JumpToPageOnStart, then navigates using the required
 * SceneNavigationComponent.
 */
using UnityEngine;

[RequireComponent(typeof(Advent.Core.SceneNavigationComponent))]
public class MTGModalButton : MonoBehaviour
{
    public int pageNumber;

    public void GoToBookPage()
    {
        Advent.Core.Books.Book.JumpToPageOnStart = pageNumber;
        GetComponent<Advent.Core.SceneNavigationComponent>().GoToScene();
    }
}
