/*
 * Holds parallel per-video lists, all read at the same selection index by VideoScene: stream
 * links, subtitle path, return scene key and background color.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "VideoSceneData", menuName = "ScriptableObjects/Video Scene/Video Scene Data")]
public class VideoSceneData : ScriptableObject
{
    public List<string> HLSLinks;
    
    public List<string> MP4Links;
	
	public List<string> WebMLinks;

    public List<string> SRTLinks;

    /// <summary>
    /// "Homebase" returns to the homebase scene; any other value goes to the main scene.
    /// </summary>
    public List<string> ReturnScenes;

    public List<Vector3> ClickToStartPos;
    public List<bool> ClickToStartOnTwoLines;
    public List<Color> ClickToStartColor;

    public List<bool> ClickToStartGlowBG;
    public List<Color> ClickToStartGlowTint;

    public List<Color> BackgroundColor;
	
	public VideoSceneData() { }
}
