/*
 * Pins a UI element over a world-space target every frame. The target's position is projected to
 * screen pixels and converted into the canvas's local space, and the UI can optionally be resized
 * to the target's 2D collider bounds. Start caches the canvas rect, main camera and collider, and
 * disables the component if the target, UI element or camera is missing. SetTarget and
 * SetUIElement let other code retarget it while it runs.
 */
using DG.Tweening;
using UnityEngine;

public class WorldToScreenUI2D : MonoBehaviour
{
    [Header("References")]
    public Transform targetGameObject;
    public RectTransform uiElement;
    public Canvas uiCanvas;
    
    [Header("Settings")]
    public bool hideWhenOffScreen = true;
    public bool matchSize = true;
    
    private RectTransform canvasRect;
    private Camera mainCamera;
    private Collider2D targetCollider;

    private void Start()
    {
        if (uiCanvas != null)
        {
            canvasRect = uiCanvas.GetComponent<RectTransform>();
        }
        
        mainCamera = Camera.main;
        
        if (targetGameObject == null || uiElement == null || mainCamera == null)
        {
            // A disabled component gets no Update calls, so nothing tries to project with missing
            // references.
            enabled = false;
            return;
        }

        targetCollider = targetGameObject.GetComponent<Collider2D>();
    }

    private void Update()
    {
        if (targetGameObject == null || uiElement == null)
            return;

        UpdateUIPositionAndSize();
    }

    private void UpdateUIPositionAndSize()
    {
        Vector3 worldPosition = targetGameObject.position;
        Vector3 screenPos = mainCamera.WorldToScreenPoint(worldPosition);

        // Only x and y are tested, and the screen edges count as on screen.
        bool isOnScreen = (screenPos.x >= 0 && screenPos.x <= Screen.width &&
                          screenPos.y >= 0 && screenPos.y <= Screen.height);

        if (hideWhenOffScreen && !isOnScreen)
        {
            uiElement.gameObject.SetActive(false);
            return;
        }

        uiElement.gameObject.SetActive(true);
        
        Vector2 localPoint;
        // The null camera argument treats the point as a screen-space overlay position;
        // localPosition is then relative to the element's parent.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPos, null, out localPoint);
        uiElement.localPosition = localPoint;

        if (matchSize)
        {
            UpdateUISize();
        }
        
    }

    private void UpdateUISize()
    {
        if (targetCollider != null)
        {
            Vector2 colliderSize = targetCollider.bounds.size;
            
            // bounds.size is the world-space box around the collider, so the opposite corners lie
            // half that size on either side of the target's position.
            Vector3 bottomLeft = targetGameObject.position - (Vector3)(colliderSize * 0.5f);
            Vector3 topRight = targetGameObject.position + (Vector3)(colliderSize * 0.5f);

            Vector3 screenBottomLeft = mainCamera.WorldToScreenPoint(bottomLeft);
            Vector3 screenTopRight = mainCamera.WorldToScreenPoint(topRight);

            Vector2 screenSize = new Vector2(
                screenTopRight.x - screenBottomLeft.x,
                screenTopRight.y - screenBottomLeft.y
            );

            // Convert to local canvas space (accounting for canvas scale)
            Vector2 canvasScale = canvasRect.localScale;
            // Dividing by the canvas scale turns pixels into canvas units: a 100-pixel span on a
            // canvas scaled 0.5 gives a sizeDelta of 200.
            Vector2 localSize = new Vector2(
                screenSize.x / canvasScale.x,
                screenSize.y / canvasScale.y
            );

            uiElement.sizeDelta = localSize;
        }
    }

    public void ForceUpdate()
    {
        UpdateUIPositionAndSize();
    }

    public void SetTarget(Transform newTarget)
    {
        targetGameObject = newTarget;
        if (targetGameObject != null)
        {
            // The collider is looked up again because UpdateUISize sizes from the new target's own
            // Collider2D; if there is none, the size is left as it was.
            targetCollider = targetGameObject.GetComponent<Collider2D>();
        }
    }

    public void SetUIElement(RectTransform newUIElement)
    {
        uiElement = newUIElement;
    }

    public bool IsTargetOnScreen()
    {
        if (targetGameObject == null)
            return false;

        Vector3 screenPos = mainCamera.WorldToScreenPoint(targetGameObject.position);
        return (screenPos.x >= 0 && screenPos.x <= Screen.width &&
                screenPos.y >= 0 && screenPos.y <= Screen.height);
    }

    public void SetSizeMatching(bool enabled)
    {
        matchSize = enabled;
    }
}
