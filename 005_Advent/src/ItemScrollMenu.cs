/*
 * Drives a scroll list from arrow buttons by setting the ScrollRect's velocity directly. On close
 * it hides the menu, then runs any callbacks attached to onCloseActions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ItemScrollMenu : MonoBehaviour
{

    public ScrollRect ScrollingContent;
    [SerializeField]
    private float scrollVelocity = 1000;

    public UnityAction onCloseActions;

    public void OnCloseButton() {
        gameObject.SetActive(false);

        if (onCloseActions != null){
            onCloseActions();
        }
    }

    public void ArrowUp(){
        ScrollingContent.velocity = new Vector2(0, -scrollVelocity);
    }

    public void ArrowDown(){
        ScrollingContent.velocity = new Vector2(0, scrollVelocity);
    }
}
