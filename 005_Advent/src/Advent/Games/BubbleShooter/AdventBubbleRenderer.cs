using System.Collections.Generic;
using DTT.BubbleShooter;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
    /// <summary>
    /// Implementation of <see cref="IAdventBubbleRenderer"/>.
    /// </summary>
    public class AdventBubbleRenderer : IAdventBubbleRenderer
    {
        /// <summary>
        /// <see cref="Sprite"/> by <see cref="Color"/> dictionary.
        /// </summary>
        private readonly Dictionary<Color, SpriteInfo> _spriteDictionary;

        /// <summary>
        /// Creates a new instance of <see cref="AdventBubbleRenderer"/>.
        /// </summary>
        /// <param name="dict">The <see cref="Sprite"/> by <see cref="Color"/> dictionary.</param>
        public AdventBubbleRenderer(Dictionary<Color, SpriteInfo> dict)
        {
            // Keeps the caller's dictionary itself, so later changes to it affect rendering.
            _spriteDictionary = dict;
        }

        /// <inheritdoc />
        public void Render(Bubble bubble, AdventBubbleController controller)
        {
            // Gets the sprite by color.
            ColoredBubble coloredBubble = bubble as ColoredBubble;
            // The bubble must be a ColoredBubble whose colour is a key in the dictionary.
            // Otherwise the cast yields null or the lookup throws.
            controller.SpriteRenderer.sprite = _spriteDictionary[coloredBubble.Color].sprite;
        }
    }
}
