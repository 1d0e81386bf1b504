/*
 * Holds camera position data as a ScriptableObject asset: a default starting position plus a list
 * pairing scene names with the camera positions stored for them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    [System.Serializable]
    public class ReturnCameraPositionData
    {
        public string SceneName;
        public Vector3 CameraPosition;
    }

    [CreateAssetMenu(fileName = "CameraStartingPositionsConfig", menuName = "ScriptableObjects/Camera Starting Positions Config", order = 3)]
    public class CameraPositionsConfig : ScriptableObject
    {
        public Vector3 DefaultStartingPosition;
        public List<ReturnCameraPositionData> ReturnCameraPositions;
    }
}
