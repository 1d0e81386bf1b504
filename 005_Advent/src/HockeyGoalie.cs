/*
 * Swings the goalie back and forth along direction on a sine wave in FixedUpdate, easing toward a
 * higher speed after each IncreaseSpeed call. Touching objects named LeftBoundary or RightBoundary
 * raises the matching events, and hitting the puck calls its OnGoalieCollided.
 */
using UnityEngine;
using UnityEngine.Events;

public class HockeyGoalie : MonoBehaviour
{
    public Vector3 direction;
    public bool pauseMovement = true;
    public float amplitude = 2.5f;
    public float speed = 1f;
    public float speedIncrement = .025f;
    private float startSpeed;
    private float targetSpeed;
    public float theta = 0f;
    public UnityEvent onLeftBoundaryTouched;
    public UnityEvent onRightBoundaryTouched;

    public UnityEvent onReset;
    private void Start()
    {
        startSpeed = speed;
    }
    private void FixedUpdate()
    {
        if(pauseMovement)
        {
            return;
        }
        
        theta += Time.fixedDeltaTime * speed;
        // With amplitude 2.5 and direction (1, 0, 0), theta = π/2 places the goalie at x = 2.5.
        transform.localPosition = amplitude * direction * Mathf.Sin(theta);
        // Speed moves toward targetSpeed by a fixed-step fraction each tick. From 1 toward 1.025
        // with a step of 0.02, it becomes 1.0005.
        SetFrequencySmoothly(Mathf.Lerp(speed, targetSpeed, Time.fixedDeltaTime));
    }

    /// <summary>
    /// Wrapping theta into one turn keeps it small without changing sin(theta), so the position
    /// does not jump.
    /// </summary>
    public void SetFrequencySmoothly(float newFrequency)
    {
        float phaseAngle = theta % (2 * Mathf.PI);
        theta = phaseAngle;
        speed = newFrequency;
    }
    
    public void Reset()
    {
        transform.localPosition = Vector3.zero;
        pauseMovement = true;
        speed = startSpeed;
        targetSpeed = startSpeed;
        theta = 0f;
        onReset?.Invoke();
    }

    public void IncreaseSpeed()
    {
        targetSpeed += speedIncrement;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.name == "LeftBoundary")
        {
            onLeftBoundaryTouched?.Invoke();
        }
        if (other.transform.name == "RightBoundary")
        {
            onRightBoundaryTouched?.Invoke();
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
