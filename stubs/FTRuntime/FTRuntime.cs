// Stand-in for FTRuntime, the Flash (SWF) animation runtime (vendor): a clip controller that plays
// its clip's frames on the engine clock at the clip's frame rate and raises OnStopPlayingEvent
// when the last frame has played. Nothing is drawn.
using System;
using UnityEngine;

namespace FTRuntime
{
    public class SwfClip : MonoBehaviour
    {
        public int frameCount = 1;
        public float frameRate = 24f;
        public int currentFrame { get; set; }
    }

    public class SwfClipController : MonoBehaviour
    {
        public event Action<SwfClipController> OnStopPlayingEvent;
        public bool isPlaying { get; private set; }
        public SwfClip clip => GetComponent<SwfClip>();
        float frameTime;

        public void GotoAndPlay(int frame) { clip.currentFrame = frame; frameTime = 0f; isPlaying = true; }
        public void GotoAndStop(int frame) { clip.currentFrame = frame; isPlaying = false; }
        public void Play(bool rewind = false) { if (rewind) clip.currentFrame = 0; frameTime = 0f; isPlaying = true; }

        void Update()
        {
            if (!isPlaying) return;
            frameTime += Time.deltaTime * clip.frameRate;
            while (frameTime >= 1f && isPlaying)
            {
                frameTime -= 1f;
                if (clip.currentFrame + 1 >= clip.frameCount) { isPlaying = false; OnStopPlayingEvent?.Invoke(this); }
                else clip.currentFrame++;
            }
        }
    }
}
