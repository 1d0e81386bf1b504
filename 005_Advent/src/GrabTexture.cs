/*
 * Renders the assigned camera once into an offscreen texture and shows the result as a sprite,
 * switching the camera on only for that render.
 */
using UnityEngine;
using System.Collections;

public class GrabTexture : MonoBehaviour
{
    public Camera cam;
    public float width = 1080;
    public float height = 1080;

    [HideInInspector]
    public RenderTexture rTex;
    private Texture2D savedOutputImage;
    public SpriteRenderer mySpriteRenderer;


    public IEnumerator Start()
    {
        // The short wait moves the capture past the first frame of Start.
        yield return new WaitForSeconds(0.001f);
        cam.gameObject.SetActive(true);
        GenerateOutputTexture();
        cam.gameObject.SetActive(false);
    }

    public void GenerateOutputTexture()
    {

        // The texture size is clamped to at least 1 pixel, while the aspect below uses the raw
        // fields; 1920 by 1080 gives an aspect of about 1.78.
        int width = (int)Mathf.Max(this.width, 1);
        int height = (int)Mathf.Max(this.height, 1);
        rTex = new RenderTexture(width, height, 16);
        RenderTexture.active = rTex;

        float originalAspect = cam.aspect;
        RenderTexture originalTexture = cam.targetTexture;

        cam.aspect = this.width / this.height;
        cam.targetTexture = rTex;

        cam.Render();
        // The camera's aspect and target are restored before reading, and ReadPixels still copies
        // from rTex because it remains the active render texture.
        cam.aspect = originalAspect;
        cam.targetTexture = originalTexture;

        Texture2D returnedOutputImage = new Texture2D(rTex.width, rTex.height, TextureFormat.RGBA32, false);
        returnedOutputImage.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        returnedOutputImage.Apply();
        Sprite mySprite = Sprite.Create(returnedOutputImage, new Rect(0.0f, 0.0f, returnedOutputImage.width, returnedOutputImage.height), new Vector2(.5f, .5f));

        mySpriteRenderer.sprite = mySprite;
    }
}
