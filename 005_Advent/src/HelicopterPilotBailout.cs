using UnityEngine;

// class dedicated to the end-of-game bailout animation for this game
public class HelicopterPilotBailout : MonoBehaviour
{
    public GameObject pilot;
    public Vector3 launchSpeed;
    public Vector3 damping;
    public float gravity;
    public Vector2 driftRotation;
    public float rotAnimSpeed;

    private float rotAnimTimer;

    private Vector3 velocity;

    public void TriggerBailout()
    {
        ResetPilot();
        // Unparenting after the reset keeps the pilot at the helicopter's spot but frees it from
        // the helicopter's movement for the fall.
        pilot.transform.SetParent(null);
        pilot.SetActive(true);
    }

    public void ResetPilot()
    {
        // Starting velocity is a fixed launch vector; each bailout starts from the same launch
        // speed because ResetPilot always reloads it.
        velocity = launchSpeed;
        pilot.transform.SetParent(transform);
        pilot.transform.localPosition = Vector3.zero;
        pilot.transform.rotation = Quaternion.identity;
        pilot.SetActive(false);
        rotAnimTimer = 0;
    }

    public void Update()
    {
        if(!pilot.activeSelf)
        {
            return;
        }

        // Falling out of bounds check
        if(pilot.transform.position.y < -15)
        {
            // Falling below y = -15 hides the pilot and reparents it, which stops further updates
            // until the next bailout.
            ResetPilot();
        }

        // Gravity
        velocity += gravity * Time.deltaTime * Vector3.down;    // Gravity
        // Damping scales with the current velocity, so x and y decay toward zero over time; z is
        // left undamped.
        velocity -= new Vector3(velocity.x * damping.x * Time.deltaTime, velocity.y * damping.y * Time.deltaTime, 0);  // Horizontal and vertical (y-axis) damping for velocity

        // Apply Motion
        pilot.transform.position += velocity * Time.deltaTime;

        // Rotating as a kind of drift animation
        rotAnimTimer += rotAnimSpeed * Time.deltaTime;
        // Sin ranges -1..1, so the lerp factor ranges -0.5..1.5 and the angle overshoots both
        // ends; at factor 0.5 it sits halfway between x and y.
        pilot.transform.rotation = Quaternion.Euler(0, 0, Mathf.LerpUnclamped(driftRotation.x, driftRotation.y, Mathf.Sin(rotAnimTimer) + 0.5f));   // +0.5f present to bias towards driftRotation.y value instead of driftRotation.x


    } // End of Update()

}
