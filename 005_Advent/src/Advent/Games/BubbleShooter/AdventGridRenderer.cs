using DTT.BubbleShooter;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
    /// <summary>
    /// Renders bubbles of the grid: the sprite comes from the manager's colour dictionary, and the
    /// bubble is moved by the given offset.
    /// </summary>
    public class AdventGridRenderer : MonoBehaviour
    {
        [SerializeField]
        private BubbleShooterManager _manager;

        private IAdventBubbleRenderer _bubbleRenderer;

        public void Render(Bubble bubble, AdventBubbleController controller, Vector3 offset)
        {
            if (_bubbleRenderer == null)
            {
                _bubbleRenderer = new AdventBubbleRenderer(_manager.SpriteDictionary);
            }
            _bubbleRenderer.Render(bubble, controller);
            controller.transform.position += offset;
        }
    }
}
