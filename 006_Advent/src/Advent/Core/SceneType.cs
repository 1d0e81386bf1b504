/*
 * Names the scene categories, with OTHER covering any remaining scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core
{
    public enum SceneType
    {
        MAINSCENE,
        HOMEBASE,
        PASTTIME,
        BUILDER,
        VIDEO,
        OTHER
    }
}
