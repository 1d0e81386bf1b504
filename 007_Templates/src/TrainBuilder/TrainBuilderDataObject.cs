/*
 * JSON shape of a saved train: an ordered list of pieces, each naming its texture and size, with
 * CustomVector2 converting sizes into Unity's Vector2.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TrainBuilder
{
    [System.Serializable]
    public class TrainBuilderDataObject
    {
        public List<TrainSetup> Trains;
    }

    [System.Serializable]
    public class TrainSetup
    {
        public string TextureName;
        public CustomVector2 Size;
    }

    [System.Serializable]
    public class CustomVector2
    {
        public float X;
        public float Y;

        public Vector2 GetVector2()
        {
            return new Vector2 { x = this.X, y = this.Y};
        }
    }
}
