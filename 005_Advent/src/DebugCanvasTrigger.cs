using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Script to turn on the debug canvas when the user performs a certain gesture.  Desktop is Ctrl+Shift+D and repeated touches with four or more fingers on iPad.
/// </summary>
public class DebugCanvasTrigger : MonoBehaviour
{
    [Tooltip("The Debug Canvas that should be shown or hidden")]
    public GameObject DebugCanvas;

    [Tooltip("If true, the debug canvas can be opened from a release build.  Should almost always be false.")]
    public bool ShowInRelease;

    private int mobileTouches = 0; //touches counter (for mobile)
    private int mobileTouchThreshold = 7; //number of touches to work with touch interface on mobile
    private bool touchRegistered = false;
    // Start is called before the first frame update
    void Start()
    {
        // Turns off the render pipeline's built-in runtime debug UI.
        DebugManager.instance.enableRuntimeUI = false;
        if (DebugCanvas)
        {
            DebugCanvas.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!DebugCanvas) return; // if the canvas isn't hooked up, don't bother

        // Take keyboard input to trigger the debug screen.  (The D is meant to line up with "Debug")
        // are ctrl, shift and d down?
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.LeftShift))
        {
            // Only the left Ctrl and Shift keys count. This check runs before the hide check, so
            // holding D and G together shows the canvas.
            SetDebugCanvasVisibility(true);
            return;
        }

        // Ctrl+Shift+G hides the debug screen
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.G) && Input.GetKey(KeyCode.LeftShift))
        {
            SetDebugCanvasVisibility(false);
            return;
        }

        // Detect four finger touches if on iPad for pressing the debug button
        if (SystemInfo.deviceType == DeviceType.Handheld) //only do this check if the device is mobile
        {
            if (Input.touchCount >= 4)
            {
                if (!touchRegistered) //if we haven't already registered this touch gesture
                {
                    mobileTouches++; //keep track of how many times this touch has been registered...
                    // Each separate gesture of four or more fingers counts once. The seventh
                    // gesture toggles the canvas and restarts the count.
                    if (mobileTouches >= (mobileTouchThreshold)) //if the number of touches is high enough...
                    {
                        SetDebugCanvasVisibility(!DebugCanvas.activeInHierarchy);
                        mobileTouches = 0; //reset the touch counter
                    }
                }

                touchRegistered = true;
            }
            else if (Input.touchCount == 2)  //Keep this condition in here, otherwise we'd open the touch menu up every time we come back to the app
            {
                // Re-arming needs exactly two fingers. Lifting all fingers leaves the gesture
                // registered, so further four-finger touches are not counted.
                touchRegistered = false;
            }
        }
    }

    private void SetDebugCanvasVisibility(bool show)
    {
        // Show and hide both do nothing in a release build unless ShowInRelease is set.
        if (Debug.isDebugBuild || ShowInRelease)
            DebugCanvas.SetActive(show);
    }
}
