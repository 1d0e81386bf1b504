using UnityEngine;

//this class is for getting the real world size of the screen and camera view

public class ScreenSize
{
    /// <summary>
    /// Doubles the top edge's world y, which equals the visible height only when the camera view is
    /// centred on the origin.
    /// </summary>
    public static float GetScreenToWorldHeight
    {
        get
        {
            Vector2 topRight = new Vector2(1, 1);

            return Camera.main.ViewportToWorldPoint(topRight).y *2  ;
        }
    }

    public static float GetScreenToWorldWidth
    {
        get
        {
            Vector2 topRight = new Vector2(1, 1);

            // Likewise assumes the view is centred horizontally on x = 0.
            return Camera.main.ViewportToWorldPoint(topRight).x *2;
        }
    }
}
