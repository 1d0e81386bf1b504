using UnityEngine;

namespace Advent.Games.BubbleShooter
{
    /// <summary>
    /// Carries a shot bubble along its direction. It is disabled at rest; the trajectory tracer
    /// only counts bubbles whose movement is disabled. A moving bubble comes to rest when it
    /// touches a bubble at rest.
    /// </summary>
    public class AdventBubbleMovement : MonoBehaviour
    {
        [SerializeField]
        private float speed = 15f;

        [SerializeField]
        private float bubbleRadius = 0.3f;

        private Vector2 _direction;

        public void Initialize(Vector2 direction)
        {
            _direction = direction.normalized;
            enabled = true;
        }

        private void Update()
        {
            transform.position += (Vector3)(_direction * speed * Time.deltaTime);
            foreach (AdventBubbleMovement other in FindObjectsOfType<AdventBubbleMovement>())
            {
                if (other != this && !other.enabled && Vector2.Distance(other.transform.position, transform.position) <= bubbleRadius * 2f)
                {
                    enabled = false;
                    return;
                }
            }
        }
    }
}
