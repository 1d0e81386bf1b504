/*
 * Scrolls the x texture offset of each quad's material on every unpaused frame outside tutorial
 * mode, optionally scaled by the current game scroll speed relative to the first difficulty level.
 */
using UnityEngine;

public class ScrollingBackgroundTexture : MonoBehaviour
{
    [System.Serializable]
    public class ScrollingQuad
    {
        public MeshRenderer renderer;
        public float  scrollSpeed;
        public bool affectedByGameScrollSpeed;
    }

    public ScrollingQuad[] scrollingBGs;

    void Update()
    {
        if (SkiGameController.instance.isPaused) return;
        if (SkiGameController.instance.tutorialModeEnabled) return;

        float baseSpeed = SkiGameController.instance.difficultyLevels[0].scrollSpeed;
        float currSpeed = SkiGameController.instance.GetCurrentScrollSpeedSmooth();
        // e.g. a base speed of 2 and a current speed of 3 give 1.5, so affected quads scroll 50%
        // faster.
        float scrollSpeedMultiplier = currSpeed / baseSpeed;

        foreach (var scrollingBG in scrollingBGs)
        {
            float newXOffset = scrollingBG.renderer.material.mainTextureOffset.x;

            //Scroll the texture
            newXOffset += scrollingBG.scrollSpeed * Time.deltaTime * (scrollingBG.affectedByGameScrollSpeed ? scrollSpeedMultiplier : 1);

            // Whole-unit steps keep the offset within -1 to 1 while leaving its fractional part
            // unchanged.
            while (newXOffset > 1)
            {
                newXOffset -= 1f;
            }

            while (newXOffset < -1)
            {
                newXOffset += 1f;
            }

            scrollingBG.renderer.material.mainTextureOffset = new Vector2(newXOffset, 0);
        }
    }
}
