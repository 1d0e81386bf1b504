// Stand-in for the FTRuntime package (the Flash clip player): a clip keeps its tint and current
// frame; a controller plays its clip's frames on the engine's clock and raises the rewind event when
// a looping clip starts over, the stop event when a one-shot clip reaches its end. Nothing is drawn.
using System;
using UnityEngine;

namespace FTRuntime
{
    public class SwfClip : MonoBehaviour
    {
        public Color tint { get; set; } = Color.white;
        public int frameCount { get; set; } = 24;
        public int currentFrame { get; set; }
    }

    public class SwfClipController : MonoBehaviour
    {
        public enum LoopModes { Once, Loop }
        public LoopModes loopMode = LoopModes.Loop;
        public float frameRate = 24f;
        public event Action<SwfClipController> OnStopPlayingEvent;
        public event Action<SwfClipController> OnRewindPlayingEvent;
        float frameTime;
        public SwfClip clip => GetComponent<SwfClip>() ?? gameObject.AddComponent<SwfClip>();
        public bool isPlaying { get; private set; }

        public void Play(bool rewind) { if (rewind) clip.currentFrame = 0; Play(); }
        public void Play() { isPlaying = true; frameTime = 0; }
        public void Stop(bool rewind) { isPlaying = false; if (rewind) clip.currentFrame = 0; }
        public void GotoAndPlay(int frame) { clip.currentFrame = frame; Play(); }
        public void GotoAndStop(int frame) { clip.currentFrame = frame; isPlaying = false; }

        void Update()
        {
            if (!isPlaying) return;
            frameTime += Time.deltaTime * frameRate;
            for (; frameTime >= 1f && isPlaying; frameTime -= 1f)
            {
                if (clip.currentFrame + 1 < clip.frameCount) { clip.currentFrame++; continue; }
                if (loopMode == LoopModes.Loop) { clip.currentFrame = 0; OnRewindPlayingEvent?.Invoke(this); }
                else { isPlaying = false; OnStopPlayingEvent?.Invoke(this); }
            }
        }
    }
}
