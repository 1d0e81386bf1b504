using Advent.Core.Books;
using System;
using UnityEngine;

/// <summary>
/// This script is used to adjust the camera bounds for certain books depending upon screen aspect ratio.
///  This is currently used in day 22.
/// </summary>
public class BookCameraBoundsChanger : MonoBehaviour
{
    BookCameraController cameraController;

    public Vector2 defaultWorldLimits;
    public Vector2 smallerWorldLimits;

    // Start is called before the first frame update
    void Start()
    {
        // Requires BookCameraController on the same object and throws if it is missing.
        cameraController = GetComponent<BookCameraController>();
        if (cameraController == null)
        {
            throw new ArgumentException("No BookCameraController detected!");
        }
        /// Aspect heights:
        /// 4:3 = 1.3333
        /// 3:3 = 1.0
        /// 16:9 = 1.7778
        /// 16:10 = 1.6
        /// 21:9 = 2.3333
        double aspectRatio = (float)Screen.width / (float)Screen.height;

        // 1.75 falls between 16:10 (1.6) and 16:9 (1.78), so 16:9 and wider keep the default
        // limits.
        float threshold = 1.75f;

        // Narrower screens, such as 4:3 at 1.33, use smallerWorldLimits.
        if (aspectRatio < threshold) 
        {
            cameraController.worldLimits = smallerWorldLimits;
        }
        else
        {
            cameraController.worldLimits = defaultWorldLimits;
        }
    }
}
