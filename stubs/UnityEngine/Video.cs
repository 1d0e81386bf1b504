// Stand-in for Unity's VideoPlayer: playback is timed on the engine's clock (frames advance at the
// clip's frame rate, loopPointReached at its end); nothing is decoded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>
        /// Both are settable here, with fixed defaults of 300 frames at 30 per second; in Unity
        /// they are read-only and come from the imported clip.
        /// </summary>
        public ulong frameCount { get; set; } = 300;
        public double frameRate { get; set; } = 30;
        public double length => frameCount / frameRate;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        static readonly List<VideoPlayer> playing = new List<VideoPlayer>();
        static VideoPlayer()
        {
            StandIn.StandInHooks.OnFrame += () =>
            {
                foreach (var vp in playing.ToArray())
                {
                    if (vp == null) { playing.Remove(vp); continue; }
                    if (!vp.isActiveAndEnabled) continue;
                    vp.time += Time.deltaTime;
                    if (vp.clip != null && vp.time >= vp.length) { vp.time = vp.length; playing.Remove(vp); vp.loopPointReached?.Invoke(vp); }
                }
            };
            StandIn.StandInHooks.OnReset += () => playing.Clear();
        }

        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
        public double time { get; set; }
        public long frame { get => (long)Math.Round(time * frameRate); set => time = frameRate > 0 ? value / frameRate : 0; }
        public ulong frameCount => clip?.frameCount ?? 0;
        public float frameRate => (float)(clip?.frameRate ?? 0);
        public double length => clip?.length ?? 0;
        public bool isPrepared { get; private set; }
        public bool isPlaying => playing.Contains(this);
        public bool isPaused { get; private set; }
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        readonly Dictionary<ushort, bool> mute = new Dictionary<ushort, bool>();

        /// <summary>Prepared on the next frame, once a clip is set.</summary>
        public void Prepare() => StandIn.Engine.WhenDone(System.Threading.Tasks.Task.CompletedTask, () => { if (this == null || clip == null) return; isPrepared = true; prepareCompleted?.Invoke(this); });
        public void Play() { isPrepared = clip != null; isPaused = false; if (!playing.Contains(this)) playing.Add(this); }
        public void Pause() { playing.Remove(this); isPaused = true; }
        public bool GetDirectAudioMute(ushort trackIndex) => mute.TryGetValue(trackIndex, out bool m) && m;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => this.mute[trackIndex] = mute;
    }
}
