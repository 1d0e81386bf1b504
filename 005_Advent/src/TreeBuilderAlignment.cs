using UnityEngine;
public class TreeBuilderAlignment : MonoBehaviour
{
    public Transform tree;  
    public SpriteRenderer treeBG;  

    private Sprite lastSpriteChecked;

    void Update()
    {
        AlignTreeToBottomCenter(); 
    }

    /// <summary>
    /// Repositions only when the background sprite changes, so running it each frame costs little.
    /// </summary>
    public void AlignTreeToBottomCenter()
    {
        if (tree == null) { return; }
        if (treeBG == null) { return; }

        // Unchanged sprites skip the work, so moving the background alone does not realign the
        // tree.
        if (treeBG.sprite == lastSpriteChecked)
        {
            return; 
        }

        // Check if the sprite is valid
        if (treeBG.sprite != null)
        {
            Bounds spriteBounds = treeBG.bounds;

            // Offset is half the width left and the full height up from this object, e.g. bounds 4
            // by 6 give (-2, 6, 0).
            Vector3 bottomCenterOffset = new Vector3(-spriteBounds.size.x / 2, spriteBounds.size.y, 0);

            // Update the tree's position by adding the calculated offset to the background's position
            tree.position = transform.position + bottomCenterOffset;
        }

        // Recorded even when null, so a removed sprite is not checked again each frame.
        lastSpriteChecked = treeBG.sprite;
    }
}
