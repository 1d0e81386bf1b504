/*
 * Fakes stop motion by keeping the Animator frozen. Once per 1/FPS seconds of fixed time it runs
 * for one fixed step at 60/FPS speed; with FPS 8, it jumps every 0.125 s at speed 7.5.
 */
using UnityEngine;

public class FakeStopMotion : MonoBehaviour {
    public Animator Animator;
    public int FPS = 8;

    private float _time = 0;

    private void FixedUpdate() {
        _time += Time.fixedDeltaTime;

        float fps = 1f / (float)FPS;

        Animator.speed = 0;

        if (_time > fps) {
            _time -= fps;
            Animator.speed = 60 / (float)FPS;
        }
    }
}
