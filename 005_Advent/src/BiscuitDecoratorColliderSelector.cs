/*
 * Activates only the collider at a one-based index; index 0 or an out-of-range index deactivates
 * all of them.
 */
using UnityEngine;

public class BiscuitDecoratorColliderSelector : MonoBehaviour
{
    public GameObject[] colliderShapes;

    public void SelectCollider(int index)
    {
        for(int i = 0; i < colliderShapes.Length; i++)
        {
            colliderShapes[i].SetActive(i == (index - 1));
        }
    }
}
