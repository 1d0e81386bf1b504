/*
 * Invokes an assignable callback, if one is set, when this object is destroyed.
 */
using System;
using UnityEngine;

public class OnDestroyEvent : MonoBehaviour
{
    public Action OnDestroyAction;

    void OnDestroy()
    {
        OnDestroyAction?.Invoke();
    }
}
