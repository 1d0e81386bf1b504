/*
 * A component whose Awake is empty, so attaching it adds no behaviour.
 */
using Advent.Core;
using UnityEngine;

public class SingleApplication : MonoBehaviour {
    void Awake() {

    }
}
