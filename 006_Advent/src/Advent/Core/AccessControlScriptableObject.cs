using System.Collections.Generic;
using UnityEngine;
using Advent.Core;

namespace Advent.Core
{
    /// <summary>
    /// The default asset file name matches the first Resources name AccessControl.Initialize loads.
    /// </summary>
    [CreateAssetMenu(fileName = "AccessControlConfig", menuName = "ScriptableObjects/Access Control Config", order = 1)]
    public class AccessControlScriptableObject : ScriptableObject
    {
        public List<string> FreemiumAccessableScenes;
        /// <summary>
        /// Applies only to newly created assets.
        /// </summary>
        public int FinalFreemiumDay = 3;
    }
}
