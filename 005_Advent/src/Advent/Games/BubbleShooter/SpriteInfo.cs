using System;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
    /// <summary>
    /// What a bubble colour looks like: its sprite, and the index of the hat controller that the
    /// launcher wears while holding a bubble of that colour.
    /// </summary>
    [Serializable]
    public class SpriteInfo
    {
        public Sprite sprite;
        public int index;
    }
}
