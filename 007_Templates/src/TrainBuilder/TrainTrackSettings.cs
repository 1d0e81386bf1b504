/*
 * One track segment for TrainController: draw order, facing, entry and end positions, and scale.
 */
using System;
using UnityEngine;

namespace TrainBuilder
{
    [Serializable]
    public class TrainTrackSettings
    {
        public int SiblingIndex;
        public TrainTrackDirection TrackDirection;
        public Vector3 StartPosition;
        public Vector3 EndPosition;
        public float Scale;
    }
}
