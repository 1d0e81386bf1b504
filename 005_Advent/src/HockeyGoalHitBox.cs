/*
 * Raises onGoal when a collider tagged Player enters this trigger; other colliders are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class HockeyGoalHitBox : MonoBehaviour
{
    public UnityEvent onGoal;
    private void OnTriggerEnter(Collider other)
    {
        if(other.transform.tag == "Player")
        {
            onGoal.Invoke();
        }
    }
}
