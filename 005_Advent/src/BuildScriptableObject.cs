using UnityEngine;

/// <summary>
/// Stores the build data
/// </summary>
[CreateAssetMenu(menuName = "Build Number Scriptable Object")]
public class BuildScriptableObject : ScriptableObject
{
    /// <summary>
    /// A new asset reads "0" until the build number is written.
    /// </summary>
    [SerializeField] public string BuildNumber = "0";
}
