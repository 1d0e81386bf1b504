/*
 * Turns a click or tap on a world object into a scene change. Press and release positions are
 * compared in viewport space. If they are close enough, the object under the pointer is found with
 * a 2D raycast and its name is used as the scene to load. Input over UI is ignored.
 */
using Advent.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SnowmanSelector : MonoBehaviour
{
    private Vector2 MouseDownPos;
    /// <summary>
    /// Measured in viewport units, where the screen spans 0 to 1. A press at (0.5, 0.5) released at
    /// (0.6, 0.5) moves 0.1 and counts as a click.
    /// </summary>
    private float clickThreshold = 0.3f;
    private void Update()
    {
        if (IsPointerOverUIObject())
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mousePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            MouseDownPos = new Vector2(mousePos.x, mousePos.y);
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 mousePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            Vector2 mouseUpPos = new Vector2(mousePos.x, mousePos.y);
            if (Vector2.Distance(MouseDownPos, mouseUpPos) > clickThreshold)
            {
                return;
            }

            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero direction turns the raycast into a point test at the pointer's world
            // position.
            var hit = Physics2D.Raycast(new Vector2(worldPos.x, worldPos.y), Vector2.zero);
            Debug.Log("Lifting mouse");
            if (hit)
            {

                Debug.Log(hit.collider.gameObject.name);

                SceneNavigator.GoToScene(hit.collider.gameObject.name, Advent.Core.SceneTransitionType.Default);

            }

        }
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
