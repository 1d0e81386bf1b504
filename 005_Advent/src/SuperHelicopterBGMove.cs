/*
 * Moves the background layer's line, the game's level scroll positions and a cloud particle system
 * between cached ground positions and offset ones as super mode turns on and off. animT climbs
 * toward 1 in super mode and falls toward 0 otherwise, holding still while paused. Each frame
 * every target is lerped through an animation curve of it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SuperHelicopterBGMove : MonoBehaviour
{
    public ScrollingBackgroundSpriteLayer bgLayer;
    public Vector3 bgOffset;
    private Vector3 cachedBGLevelStart;
    private Vector3 cachedBGLevelEnd;

    public SkiGameController gameController;
    public Vector3 enviroOffset;
    private Vector3 cachedEnviroLevelStart;
    private Vector3 cachedEnviroLevelEnd;
    public Camera mainCamera;
    public Vector3 CachedLevelStart { get { return cachedEnviroLevelStart; } }
    public ParticleSystem bigClouds;
    public float cloudsOffScreenY;
    /// <summary>
    /// x is half the camera's view width plus cloudsDistanceFromCameraEdge, y is 0 and z is the
    /// clouds' own local z; e.g. size 5, aspect 1.6 and distance 5 give x 13.
    /// </summary>
    public Vector3 CloudOnScreenPosition => new Vector3(mainCamera.orthographicSize * mainCamera.aspect + cloudsDistanceFromCameraEdge, 0f, bigClouds.transform.localPosition.z);

    public float cloudsDistanceFromCameraEdge = 5f;
    public float animationSpeed = 1f;

    public bool superMode;
    bool cloudsOffScreen;

    float animT;
    /// <summary>
    /// The curve input is animT itself in super mode and 1 - animT otherwise, so leaving super mode
    /// restarts each curve from its start.
    /// </summary>
    private float AnimT
    {
        get
        {
            if (superMode) return animT;
            return 1f - animT;
        }
    }

    [Header("Animation Curves (Ascend into clouds)")]
    public AnimationCurve bgDescendCurve;
    public AnimationCurve enviroDescendCurve;
    public AnimationCurve cloudDescendCurve;

    [Header("Animation Curves (Descend into ground)")]
    public AnimationCurve bgAscendCurve;
    public AnimationCurve enviroAscendCurve;
    public AnimationCurve cloudAscendCurve;

    void Start()
    {
        // Cached once here; every later position is computed from these values, not from the
        // current ones.
        cachedEnviroLevelStart = gameController.startingLevelScrollPosition;
        cachedEnviroLevelEnd = gameController.endingLevelScrollPosition;

        cachedBGLevelStart = bgLayer.startPos;
        cachedBGLevelEnd = bgLayer.endPos;
    }

    public void EnableSuperMode()
    {
        superMode = true;
        bigClouds.Play();
    }

    public void DisableSuperMode()
    {
        superMode = false;
        // Clearing the flag lets Update stop the clouds again once animT falls back to 0.
        cloudsOffScreen = false;
    }

    /// <summary>
    /// Snaps the positions back at once. animT is set to 0, so Update holds the ground positions
    /// and stops the clouds.
    /// </summary>
    public void DisableSuperModeInstant()
    {
        DisableSuperMode();
        animT = 0f;

        bgLayer.startPos = cachedBGLevelStart;
        bgLayer.endPos = cachedBGLevelEnd;

        gameController.startingLevelScrollPosition = cachedEnviroLevelStart;
        gameController.endingLevelScrollPosition = cachedEnviroLevelEnd;
    }

    public void Update()
    {
        var timeScale = SkiGameController.instance.isPaused ? 0 : 1;

        //Animate animT
        if (superMode)
        {
            animT = Mathf.Clamp01(animT + (animationSpeed * Time.deltaTime * timeScale));
        }
        else
        {
            animT = Mathf.Clamp01(animT - (animationSpeed * Time.deltaTime * timeScale));
        }

        //Compute cloud position on screen
        var cloudsOnScreenPos = new Vector3(mainCamera.orthographicSize * mainCamera.aspect + cloudsDistanceFromCameraEdge, cloudsOffScreenY, bigClouds.transform.localPosition.z);
        // The two cloud points share x and z; the first uses y cloudsOffScreenY and this one uses
        // y 0.
        var cloudsOffScreenPos = new Vector3(cloudsOnScreenPos.x, 0, cloudsOnScreenPos.z);

        if (superMode)
        {
            // In super mode positions move from the cached ground values toward the offset ones as
            // the curve rises; e.g. a curve value of 0.5 puts startPos halfway to
            // cachedBGLevelStart + bgOffset.
            bgLayer.startPos = MoveToPositionWithCurve(cachedBGLevelStart, cachedBGLevelStart + bgOffset, bgDescendCurve, AnimT);
            bgLayer.endPos = MoveToPositionWithCurve(cachedBGLevelEnd, cachedBGLevelEnd + bgOffset, bgDescendCurve, AnimT);

            gameController.startingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelStart, cachedEnviroLevelStart + enviroOffset, bgDescendCurve, AnimT);
            gameController.endingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelEnd, cachedEnviroLevelEnd + enviroOffset, bgDescendCurve, AnimT);

            bigClouds.transform.localPosition = MoveToPositionWithCurve(cloudsOnScreenPos, cloudsOffScreenPos, cloudDescendCurve, AnimT);
        }
        else
        {
            // Out of super mode the lerp runs from offset back to cached using 1 - animT, so at
            // animT 0 each target sits at its cached position if the curve ends at 1.
            bgLayer.startPos = MoveToPositionWithCurve(cachedBGLevelStart + bgOffset, cachedBGLevelStart, bgAscendCurve, AnimT);
            bgLayer.endPos = MoveToPositionWithCurve(cachedBGLevelEnd + bgOffset, cachedBGLevelEnd, bgAscendCurve, AnimT);

            gameController.startingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelStart + enviroOffset, cachedEnviroLevelStart, bgAscendCurve, AnimT);
            gameController.endingLevelScrollPosition = MoveToPositionWithCurve(cachedEnviroLevelEnd + enviroOffset, cachedEnviroLevelEnd, bgAscendCurve, AnimT);

            bigClouds.transform.localPosition = MoveToPositionWithCurve(cloudsOffScreenPos, cloudsOnScreenPos, cloudAscendCurve, AnimT);
        }

        // cloudsOffScreen makes this fire once per return to 0; an exact 0 is reached because
        // Clamp01 clamps.
        if(animT == 0 && !cloudsOffScreen)
        {
            cloudsOffScreen = true;
            bigClouds.Stop();
        }
    }

    Vector3 MoveToPositionWithCurve(Vector3 pos, Vector3 goal, AnimationCurve curve, float t)
    {
        // Vector3.Lerp clamps, so curve values outside 0 to 1 stop at the end points.
        return Vector3.Lerp(pos, goal, curve.Evaluate(t));
    }
}
