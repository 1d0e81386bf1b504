/*
 * Awake is empty, so this component changes nothing at runtime.
 */
using UnityEngine;

public class EnableSixtyFramesPerSecond : MonoBehaviour {
    private void Awake() {
    }
}
