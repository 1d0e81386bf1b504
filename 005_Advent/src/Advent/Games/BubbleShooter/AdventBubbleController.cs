using DTT.BubbleShooter;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
    /// <summary>
    /// A shot bubble in the scene: the bubble it shows, its sprite, and the movement that carries
    /// it after the shot.
    /// </summary>
    public class AdventBubbleController : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        private BubbleShooterManager _manager;

        private AdventGridRenderer _gridRenderer;

        public SpriteRenderer SpriteRenderer => _spriteRenderer != null ? _spriteRenderer : GetComponent<SpriteRenderer>();

        public AdventBubbleMovement Movement => GetComponent<AdventBubbleMovement>();

        public Bubble Bubble { get; private set; }

        public void Initialize(BubbleShooterManager manager, AdventGridRenderer gridRenderer, Bubble bubble)
        {
            _manager = manager;
            _gridRenderer = gridRenderer;
            Bubble = bubble;
        }
    }
}
