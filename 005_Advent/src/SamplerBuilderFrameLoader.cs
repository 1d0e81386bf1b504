/*
 * Shows one of five frame objects chosen by a 1-based index: LoadFrameWithIndex hides every
 * assigned frame first, then activates the requested one. An index outside 1 to 5 leaves all
 * frames hidden and logs a warning.
 */
using UnityEngine;

public class SamplerBuilderFrameLoader : MonoBehaviour
{
    [SerializeField] private GameObject frame1;
    [SerializeField] private GameObject frame2;
    [SerializeField] private GameObject frame3;
    [SerializeField] private GameObject frame4;
    [SerializeField] private GameObject frame5;

    public virtual void LoadFrameWithIndex(int index)
    {
        // Hiding first is what leaves a single frame visible; for example, loading index 3 after
        // index 1 hides frame1 and shows frame3.
        DisableAllFrames();

        EnableFrameWithIndex(index);
    }

    protected void DisableAllFrames()
    {
        // Unity's object bool check skips frames left unassigned in the inspector or destroyed.
        if (frame1)
        {
            frame1.SetActive(false);
        }

        if (frame2)
        {
            frame2.SetActive(false);
        }

        if (frame3)
        {
            frame3.SetActive(false);
        }

        if (frame4)
        {
            frame4.SetActive(false);
        }

        if (frame5)
        {
            frame5.SetActive(false);
        }
    }

    protected void EnableFrameWithIndex(int index)
    {
        Debug.Log("EnableFrameWithIndex: " + index);

        // Indices are 1-based: 1 maps to frame1 and 5 maps to frame5.
        switch (index)
        {
            case 1:
                frame1.SetActive(true);
                break;
            case 2:
                frame2.SetActive(true);
                break;
            case 3:
                frame3.SetActive(true);
                break;
            case 4:
                frame4.SetActive(true);
                break;
            case 5:
                frame5.SetActive(true);
                break;
            // Zero, negative values and values above 5 land here, so after LoadFrameWithIndex no
            // frame is visible.
            default:
                Debug.LogWarning("Could not load frame with index " + index);
                break;
        }
    }
}
