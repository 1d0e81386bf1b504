/*
 * Slides an opponent sideways until it touches a boundary, then eases it a little past that
 * boundary and waits. The next Activate sends it the other way. The Move coroutine handle guards
 * against a second start. EndMovement stops Move and clears the handle. Hitting the puck calls its
 * OnGoalieCollided.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HockeyOpponent : MonoBehaviour
{
    public float turnOffset = 0.5f;
    public float turnDuration = 1f;
    public float moveSpeed;
    public float moveStartDelay = 1f;
    public bool reachedLeftBoundary = false;

    public UnityEvent onMoveLeftStart;
    public UnityEvent onMoveRightStart;
    public UnityEvent onLeftBoundaryTouched;
    public UnityEvent onRightBoundaryTouched;

    private Coroutine movementCoroutine;

    [ContextMenu("Activate")]
    public void Activate()
    {
        // Only one Move may run at a time. After touching LeftBoundary, reachedLeftBoundary is
        // true, so the next move goes right.
        if(movementCoroutine != null)
        {
            return;
        }

        movementCoroutine = StartCoroutine(Move(!reachedLeftBoundary, moveSpeed));
    }

    private IEnumerator Move(bool goLeft, float speed)
    {
        // The offset is added once per physics step, so speed is distance per fixed update rather
        // than per second.
        Vector3 movement = new Vector3(speed * (goLeft ? -1 : 1), 0f, 0f);

        if (goLeft) {

            onMoveLeftStart.Invoke();
        }
        else {
            onMoveRightStart.Invoke();

        }

        yield return new WaitForSeconds(moveStartDelay);

        while (true)
        {
            transform.position += movement;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Stopping Move and clearing its handle here is what allows Activate to start a new run.
    /// </summary>
    private IEnumerator EndMovement(Vector3 target, float duration)
    {
        if (movementCoroutine != null)
        {
            StopCoroutine(movementCoroutine);
            movementCoroutine = null;
        }

        Vector3 startPosition = transform.position;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            float t = elapsedTime / duration;
            transform.position = Vector3.Lerp(startPosition, target, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.name == "LeftBoundary")
        {
            onLeftBoundaryTouched.Invoke();
            // The target is turnOffset further in the direction of travel, and the next Activate
            // heads back.
            StartCoroutine(EndMovement(transform.position - new Vector3(turnOffset, 0f, 0f), turnDuration));
            reachedLeftBoundary = true;
        }

        if (other.transform.name == "RightBoundary")
        {
            onRightBoundaryTouched.Invoke();
            StartCoroutine(EndMovement(transform.position + new Vector3(turnOffset, 0f, 0f), turnDuration));
            reachedLeftBoundary = false;
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.transform.tag == "Player")
        {
            other.gameObject.GetComponent<HockeyDragAndShoot>().OnGoalieCollided();
        }
    }

    
}
