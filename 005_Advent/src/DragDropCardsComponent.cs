using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Routes pointer and drag events to the CardComponent under the pointer, and moves one shared
/// dragged card with the pointer.
/// </summary>
public class DragDropCardsComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    /// <summary>
    /// The initial position of the card.
    /// </summary>
    Vector3 _startPosition = Vector3.zero;

    /// <summary>
    /// Distance between the card and the mouse.
    /// </summary>
    Vector3 _offsetToMouse = Vector3.zero;

   /// <summary>
   /// Distance between the card and the camera.
   /// </summary>
   float _zDistanceToCamera = 0;

    /// <summary>
    /// Dragged GameObject instance.
    /// </summary>
    public static GameObject DraggedInstance;

    /// <summary>
    /// The pointer or mouse game object.
    /// </summary>
    GameObject pointerObject;

    void Start() {
    }

    void Update() {
    }

    /// <summary>
    /// Cleared first so a press that hits no eligible card leaves the drag handlers with nothing to
    /// act on.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        pointerObject = null;

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);
        for (int index = 0; index < raycastResults.Count; index++) {
            CardComponent cardComponent = raycastResults[index].gameObject.GetComponent<CardComponent>();
            if (cardComponent != null) {
                // A stack's blank place outside the talon is skipped unless a card is already selected, so the
                // raycast falls through to the next hit object.
                if (cardComponent.stack is SolitaireEngine.Talon || cardComponent.card.rank != SolitaireEngine.Rank.Unknown || CardComponent.SelectedInstance != null) {
                    pointerObject = raycastResults[index].gameObject;
                    cardComponent.OnPointerDown();
                    break;
                }
            }
        }

        // Check if the pointer has hit an object.
        if (pointerObject == null) {
            return;
        }

        // This is called when the dragging is started.
        // Save the initial position.
        _startPosition = pointerObject.transform.position;

        // Save the initial z value of the position.
        _zDistanceToCamera = Mathf.Abs(_startPosition.z  - Camera.main.transform.position.z);

        // Calculate the distance between the mouse and the position of the object in orthographic mode.
        this._offsetToMouse = _startPosition - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera));
    }

    /// <summary>
    /// Uses the hovered list rather than a fresh raycast, with the same place rule as OnPointerDown.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        pointerObject = null;

        for (int index = 0; index < eventData.hovered.Count; index++) {
            CardComponent cardComponent = eventData.hovered[index].GetComponent<CardComponent>();
            if (cardComponent != null) {
                if (cardComponent.stack is SolitaireEngine.Talon || cardComponent.card.rank != SolitaireEngine.Rank.Unknown || CardComponent.SelectedInstance != null) {
                    pointerObject = eventData.hovered[index];
                    cardComponent.OnPointerUp();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// If the pressed card refuses to start a drag, the first card in its stack that accepts is
    /// dragged instead.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        // Check if the pointer has hit an object.
        if (pointerObject != null) {
            CardComponent cardComponent = pointerObject.GetComponent<CardComponent>();
            if (cardComponent != null) {
                if (cardComponent.OnBeginDrag()) {
                    DraggedInstance = pointerObject;
                }
                else {
                    foreach (SolitaireEngine.Card card in cardComponent.stack.cards) {
                        if (card.gameObject.GetComponent<CardComponent>().OnBeginDrag()) {
                            DraggedInstance = card.gameObject;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A second touch freezes the drag, so multi-touch does not make the card jump between fingers.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
        // Check if the Input has registered more than one touch
        if (Input.touchCount > 1 || DraggedInstance == null) {
            return;  
        }

        // Move the dragged object to the mouse position
        DraggedInstance.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera)) + _offsetToMouse;
    }

    public void OnEndDrag(PointerEventData eventData) {
        // If there is no dragged object, there is no need to process more logic flow.
        if (DraggedInstance == null) {
            return;
        }

        CardComponent cardComponent = DraggedInstance.GetComponent<CardComponent>();
        if (cardComponent != null) {
            cardComponent.OnEndDrag();
        }

        // Empty the static reference to the dragged instance.
        DraggedInstance = null;
        // Resetting the offset keeps a stale grab offset out of the next drag.
        _offsetToMouse = Vector3.zero;
    }
}
