/*
 * Passes animator state entries, through Hidden and Revealed, to OnHidden and OnReveal
 * subscribers.
 */
using System;
using UnityEngine;
public class CardFlipEvents : MonoBehaviour {
    public event Action OnHidden;
    public event Action OnReveal;
    public void Hidden() {
        OnHidden?.Invoke();
    }

    public void Revealed() {
        OnReveal?.Invoke();
    }
}
