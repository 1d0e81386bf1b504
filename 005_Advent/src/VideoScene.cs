/*
 * The static selection is set by PrepareVideoScene before this scene loads. On Awake it copies
 * that index's links, subtitle path, background color and video index from sceneData into the
 * AVPro helper canvas, then initializes it and wires the return button. Afterwards the selection
 * is reset to -1.
 */
using UnityEngine;
using UnityEngine.UI;

using Advent.Core;

public class VideoScene : MonoBehaviour
{
    public Button returnButton;
    public AVProHelperCanvas aVProHelperCanvas;
    public VideoSceneData sceneData;

    static int videoSceneSelection = -1;

    void Awake()
    {
        ConsumeVideoSceneData();
    }

    void ConsumeVideoSceneData()
    {
        // An unset selection (-1) falls back to index 1, so opening the scene without
        // PrepareVideoScene shows the second entry.
        int progress = videoSceneSelection < 0 ? 1 : videoSceneSelection;

        AssignVideoData(progress);

        videoSceneSelection = -1;
    }

    public static void PrepareVideoScene(int selection)
    {
        videoSceneSelection = selection;
    }

    /// <summary>
    /// progress must be a valid index in every list used here, or the indexer throws.
    /// </summary>
    void AssignVideoData(int progress)
    {
        aVProHelperCanvas.HLS_Link = sceneData.HLSLinks[progress];
        aVProHelperCanvas.MP4_Link = sceneData.MP4Links[progress];
        aVProHelperCanvas.WebM_Link = sceneData.WebMLinks[progress];
        
        aVProHelperCanvas.SRT_SubPath = sceneData.SRTLinks[progress];

        aVProHelperCanvas.mainCamera.backgroundColor = sceneData.BackgroundColor[progress];

        aVProHelperCanvas.videoIndex = progress;

        // This must run after the links are assigned, since it opens whichever link matches the
        // stored streaming option.
        aVProHelperCanvas.VideoPlayerInitialize();

        SelectReturnScene(sceneData.ReturnScenes[progress]);
    }

    void SelectReturnScene(string key)
    {
        // Old listeners are cleared so repeated assignment never stacks several navigation calls
        // on one click.
        returnButton.onClick.RemoveAllListeners();

        if(key == "Homebase")
        {
            returnButton.onClick.AddListener(() => SceneNavigator.GoToHomebase(SceneTransitionType.Fade));
        }
        else
        {
            returnButton.onClick.AddListener(() => SceneNavigator.GoToMainScene(SceneTransitionType.Fade));
        }
    }
}
