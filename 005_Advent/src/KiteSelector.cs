/*
 * Opens a scene chosen by tapping a world object. A release outside UI that lands within 0.3
 * viewport units of its press is raycast into the 2D physics scene. The hit collider's object name
 * is then passed to SceneNavigator as the scene to open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Advent.Core;

public class KiteSelector : MonoBehaviour
{
    private Vector2 MouseDownPos;
    private float clickThreshold = .3f;

    void Update()
    {
        // This check comes first, so a press over UI does not update MouseDownPos, and a release
        // over UI opens nothing.
        if (IsPointerOverUIObject()) return;

        // DETECT MOUSE DOWN START POSITION
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 downPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            MouseDownPos = new Vector2(downPos.x, downPos.y);
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 upPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            Vector2 MouseUpPos = new Vector2(upPos.x, upPos.y);
            // A distance of 0.3 in viewport units is 30 percent of the screen's width or height.
            if (Vector2.Distance(MouseDownPos, MouseUpPos) > clickThreshold)
            {
                // DRAG! EXIT OUT
                return;
            }

            Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(touchPos.x, touchPos.y), Vector2.zero);
            Debug.Log("Lifting mouse");

            // RaycastHit2D converts to true only when a collider was hit.
            if (hit)
            {
                Debug.Log(hit.collider.gameObject.name);
                // the selected object's name is the scene to open
                SceneNavigator.GoToScene(hit.collider.gameObject.name);
            }
        }
    }

    /// <summary>
    /// Returns 'true' if we touched or hovering on Unity UI element.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // A result from any raycaster counts as being over UI.
        return results.Count > 0;
    }
}
