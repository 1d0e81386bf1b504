/*
 * Holds serialized references to a book's root object, front and back covers, left and right page
 * position anchors, and its navigation buttons; it has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    public class BookUIElements : MonoBehaviour
    {
        public GameObject bookGameObject;
        public RectTransform coverPage;
        public RectTransform backCoverPage;
        public RectTransform leftPagePosition;
        public RectTransform rightPagePosition;
        public Button prevButton;
        public Button nextButton;
        public Button closeButton;
        public Button coverOpenButton;
        public Button backCoverCloseButton;
        public Button backCoverPrevButton;
    }
}
