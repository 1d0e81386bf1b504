/*
 * Extension methods for the direct children of an object: one copies them into a new list, and the
 * other destroys them all.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HelperChildren
{

    //Grab all children into a list
    public static List<GameObject> GetChildren(this GameObject go)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in go.transform) children.Add(child.gameObject);
        return children;
    }

    //Destroy All Children
    public static Transform DestroyAllChildren(this Transform transform)
    {
        // Destroy takes effect at the end of the frame, so the loop is not disturbed.
        foreach (Transform child in transform) GameObject.Destroy(child.gameObject);
        return transform;
    }
}
