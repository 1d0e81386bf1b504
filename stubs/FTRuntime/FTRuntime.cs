// Stand-in for FTRuntime, the Flash (SWF) animation runtime (vendor): a clip keeps its tint and
// current frame; a clip controller plays its clip's frames on the engine clock at the clip's frame
// rate and, when the last frame has played, raises OnStopPlayingEvent (loop mode Once) or starts
// over and raises OnRewindPlayingEvent (loop mode Loop). Nothing is drawn.
using System;
using UnityEngine;

namespace FTRuntime
{
    public class SwfClip : MonoBehaviour
    {
        public int frameCount = 1;
        public float frameRate = 24f;
        public int currentFrame { get; set; }
        public Color tint { get; set; } = Color.white;
    }

    public class SwfClipController : MonoBehaviour
    {
        public enum LoopModes { Once, Loop }
        public LoopModes loopMode = LoopModes.Once;
        public event Action<SwfClipController> OnStopPlayingEvent;
        public event Action<SwfClipController> OnRewindPlayingEvent;
        public bool isPlaying { get; private set; }
        public SwfClip clip => GetComponent<SwfClip>();
        float frameTime;

        public void GotoAndPlay(int frame) { clip.currentFrame = frame; frameTime = 0f; isPlaying = true; }
        public void GotoAndStop(int frame) { clip.currentFrame = frame; isPlaying = false; }
        public void Play(bool rewind = false) { if (rewind) clip.currentFrame = 0; frameTime = 0f; isPlaying = true; }
        public void Stop(bool rewind) { isPlaying = false; if (rewind) clip.currentFrame = 0; }

        void Update()
        {
            if (!isPlaying) return;
            frameTime += Time.deltaTime * clip.frameRate;
            while (frameTime >= 1f && isPlaying)
            {
                frameTime -= 1f;
                if (clip.currentFrame + 1 < clip.frameCount) clip.currentFrame++;
                else if (loopMode == LoopModes.Loop) { clip.currentFrame = 0; OnRewindPlayingEvent?.Invoke(this); }
                else { isPlaying = false; OnStopPlayingEvent?.Invoke(this); }
            }
        }
    }
}
