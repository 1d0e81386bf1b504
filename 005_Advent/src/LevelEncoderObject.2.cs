using UnityEngine;

/// <summary>
/// Holds 'parent' value that determines whether or not it should spawn another sibling when moved in the level designer. 
/// </summary>
public class LevelEncoderObject : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// True for palette originals, which are copied rather than moved; copies are set to false.
    /// </summary>
    public bool parent = true;
    public float easyFreq;
    public float mediumFreq;
    public float hardFreq;
    #endregion
}
