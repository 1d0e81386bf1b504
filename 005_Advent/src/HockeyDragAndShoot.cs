/*
 * Turns a mouse or touch drag into a slingshot shot of the puck's Rigidbody. It also records
 * whether that shot scored or was blocked. While the button is held, Update draws an aim line
 * through TrajectoryLine. On release it turns the drag length into a clamped force, pushes the
 * puck opposite to the drag, locks input and raises onTurnEnd. OnGoalieCollided, called by the
 * goalie and opponents on contact, and GoalMade share the blocked and goalMade flags, so a shot
 * counts at most one outcome until Reset clears them.
 */
using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
public class HockeyDragAndShoot : MonoBehaviour
{
    public SpriteRenderer puckSprite;
    public GameObject goalText;
    public GameObject missText;
    public int totalShots;
    public Transform startPosition;
    public Rigidbody rb;
    public bool inArenaBounds = true;
    /// <summary>
    /// The x and y values are the lowest and highest force ratios. The release ratio is clamped
    /// into this range before minDrag is checked, so a minimum at or above minDrag means no release
    /// is dropped.
    /// </summary>
    public Vector2 minMaxPower;
    public float power = 10f;
    /// <summary>
    /// Fraction of the shorter screen side that a drag must cover to give a force ratio of 1.
    /// </summary>
    public float maxDrag;
    public float minDrag = 1f;
    private Camera cam;
    private Vector2 force;
    private Vector3 startPoint;
    private Vector3 endPoint;
    private Vector3 currentPoint;
    public UnityEvent onTurnEnd;
    public bool ignoreDragInput;
    public GameObject puckTrail;
    public float lineScalar = 0.5f;
    public float maxLineLength = 3f;
    public Vector3 trajectoryLineOffset;
    public TrajectoryLine tl;
    public float goalieBlockForce = 4f;
    public bool blocked;
    private bool goalMade;
    /// <summary>
    /// Set once the pointer moves more than 0.2 pixels from startPoint, and cleared on release or
    /// Reset. While set, passing over UI does not interrupt the drag.
    /// </summary>
    private bool dragStarted;
    private void Start()
    {
        cam = Camera.main;
    }
    /// <summary>
    /// Puts the puck back at startPosition and re-enables input for the next turn. Unity also calls
    /// a method with this name in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        blocked = false;
        goalMade = false;
        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        transform.position = rb.position = startPosition.position;
        puckSprite.DOColor(Color.white, 0.5f);
        dragStarted = false;
        tl.EndLine();
        goalText.SetActive(false);
        missText.SetActive(false);
        ignoreDragInput = false;
        ScaleBasedOnYPosition scaleBasedOnYPosition = GetComponentInParent<ScaleBasedOnYPosition>();
        if (scaleBasedOnYPosition)
        {
            scaleBasedOnYPosition.UpdateScale();
        }
        // Clearing the trail keeps it from drawing a streak from where the shot ended to the start
        // position.
        TrailRenderer trailRenderer = puckTrail.GetComponent<TrailRenderer>();
        if (trailRenderer)
        {
        trailRenderer.Clear();
        }
    }
    /// <summary>
    /// Reverses the velocity and scales it, so (0, 3, 0) with a goalieBlockForce of 4 becomes (0,
    /// -12, 0). Setting blocked makes any later GoalMade call on this shot do nothing.
    /// </summary>
    public void OnGoalieCollided()
    {
        blocked = true;
        rb.linearVelocity = rb.linearVelocity * -goalieBlockForce;
        rb.angularVelocity = Vector3.zero;
        missText.SetActive(true);
        goalText.SetActive(false);
        EventManager.instance.DispatchEvent(HockeyShootoutEvents.ShotBlocked);
    }
    /// <summary>
    /// Counts a goal at most once per shot and never after a block, because both flags are cleared
    /// only by Reset.
    /// </summary>
    public void GoalMade()
    {
        if (blocked)
        {
            return;
        }
        if (goalMade)
        {
            return;
        }
        goalText.SetActive(true);
        missText.SetActive(false);
        puckSprite.DOColor(Color.clear, 0.2f);
        goalMade = true;
        EventManager.instance.DispatchEvent(HockeyShootoutEvents.GoalScored);
    }
    private void Update()
    {
        // While the pointer is over UI and no drag has begun, startPoint follows the pointer. A
        // drag held from there is measured from where the pointer left the UI.
        if(IsPointerOverUIObject() && !dragStarted)
        {
            tl.EndLine();
            startPoint = Input.mousePosition;
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (ignoreDragInput)
            {
                return;
            }
            startPoint = Input.mousePosition;
        }

        if(Input.GetMouseButton(0))
        {
            if (ignoreDragInput)
            {
                return;
            }
            currentPoint = Input.mousePosition;
            Vector3 dragVector = currentPoint - startPoint;

            if(dragVector.magnitude > 0.2f)
            {
                dragStarted = true;
            }

            if (dragStarted)
            {
                Vector3 cameraPosition = transform.position;
                // Traced: a drag of (100, 0) with lineScalar 0.5 and maxLineLength 3 gives (50, 0)
                // times 3. The line then ends 150 units to the left of the puck, plus
                // trajectoryLineOffset.
                Vector3 directionalVector = new Vector3(dragVector.x, dragVector.y, 0) * lineScalar;
                float lineLength = Mathf.Min(dragVector.magnitude, maxLineLength);
                Vector3 lineEndPoint = directionalVector * lineLength;
                tl.RenderLine(cameraPosition + trajectoryLineOffset, cameraPosition - lineEndPoint + trajectoryLineOffset);
            }
        }

        if(Input.GetMouseButtonUp(0))
        {
            if (dragStarted)
            {
                endPoint = Input.mousePosition;
                // Start minus end points the shot opposite to the drag.
                Vector3 dragVector = startPoint - endPoint;

                int screenHeight = Mathf.Min(Screen.width, Screen.height);
                // Traced: a 540-pixel drag on a 1080 by 1920 screen with maxDrag 0.5 gives 540 /
                // 540 = 1, which is then clamped into minMaxPower.
                float clampedForce = dragVector.magnitude / (screenHeight * maxDrag);
                clampedForce = Mathf.Clamp(clampedForce, minMaxPower.x, minMaxPower.y);
                Debug.Log("Clamped force: " + clampedForce.ToString());

                Vector3 newForce = dragVector.normalized * power * clampedForce;

                if(clampedForce < minDrag)
                {
                    tl.EndLine();
                    dragStarted = false;
                    return;
                }

                // Zeroing velocity makes the force act from rest. ignoreDragInput blocks further
                // shots until Reset clears it.
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                totalShots++;
                ignoreDragInput = true;

                Vector3 directionalVector = new Vector3(newForce.x, newForce.y, 0f);
                rb.AddForce(directionalVector);
                onTurnEnd.Invoke();
            }

            tl.EndLine();
            dragStarted = false;
        }
    }
    
    /// <summary>
    /// True when any UI element is under the pointer, except when the topmost hit is named
    /// CurrentMoveDisplay, so drags can start over that object.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);
        if (raycastResults.Count > 0)
        {
            if (raycastResults[0].gameObject.name == "CurrentMoveDisplay")
            {
                return false;
            }
        }
        return raycastResults.Count > 0;
    }
}
