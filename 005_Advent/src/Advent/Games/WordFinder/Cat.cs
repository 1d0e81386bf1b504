/*
 * Places the object at catXPositionPercent of the camera's visible width, capped at maxXValue; a
 * width of 16 gives 16 × 0.922 − 8 ≈ 6.75.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.WordFinder
{
    public class Cat : MonoBehaviour
    {
        [SerializeField]
        float catXPositionPercent = 0.9221154f;
        [SerializeField]
        float maxXValue = 7.5f;

        private void Start()
        {
            Camera camera = Camera.main;
            float width = 2f * camera.orthographicSize * camera.aspect;
            float x = width * catXPositionPercent - width / 2f;
            x = Mathf.Min(maxXValue, x);

            transform.position = new Vector3(x, transform.position.y, transform.position.z);
        }
    }
}
