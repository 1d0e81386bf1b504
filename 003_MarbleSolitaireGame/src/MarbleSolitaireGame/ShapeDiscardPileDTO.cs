/*
 * Data for a discard pile shape: the base class holds a Center that is never serialized, and the
 * circle variant adds inspector fields for direction, slide speed, radius, marble angle and start
 * angle, with defaults of 0.5, 415, 11 and -90.
 */
using System;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public abstract class ShapeDiscardPileDTO
    {
        [NonSerialized]
        public Vector2 Center;
    }

    [Serializable]
    public class CircleDiscardPileDTO : ShapeDiscardPileDTO
    {
        public enum MovingDirectionType
        {
            Left,
            Right
        }

        public MovingDirectionType MovingDirection;
        public float SlideSpeed = 0.5f;
        public float Radius = 415f;
        public float MarbleAngle = 11f;
        public float AngleStart = -90f;
    }
}
