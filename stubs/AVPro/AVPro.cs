// Stand-in for the AVPro Video media player (and its demo player UI): it keeps what is opened and
// raises the player events its listeners take, on the engine's frames: ReadyToPlay the frame after
// OpenMedia, Started on Play (or on open with autoPlay), FinishedPlaying when the Player or a test
// calls Finish. Nothing is decoded or shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPersistentDataFolder }
    public enum ErrorCode { None = 0, LoadFailed = 100, DecodeFailed = 200 }

    public class MediaPath
    {
        public string Path { get; }
        public MediaPathType PathType { get; }
        public MediaPath(string path, MediaPathType pathType) { Path = path; PathType = pathType; }
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error }
    }

    public class MediaPlayer : MonoBehaviour
    {
        public MediaPlayerEvent Events { get; } = new MediaPlayerEvent();
        public MediaPath MediaPath { get; private set; }
        public MediaPath SubtitlesPath { get; private set; }
        public bool SideloadSubtitles { get; set; }
        public bool IsPlaying { get; private set; }
        public bool IsOpen => MediaPath != null;
        bool autoPlay;

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            MediaPath = path;
            IsPlaying = false;
            this.autoPlay = autoPlay;
            StandIn.Engine.WhenDone(System.Threading.Tasks.Task.CompletedTask, () =>
            {
                if (this == null || MediaPath != path) return;
                Raise(MediaPlayerEvent.EventType.ReadyToPlay);
                if (this.autoPlay) Play();
            });
            return true;
        }
        public bool EnableSubtitles(MediaPath path) { SubtitlesPath = path; return true; }
        public void CloseMedia() { if (MediaPath != null) Raise(MediaPlayerEvent.EventType.Closing); MediaPath = null; IsPlaying = false; }
        public void Play() { if (MediaPath == null) return; IsPlaying = true; Raise(MediaPlayerEvent.EventType.Started); }
        public void Pause() => IsPlaying = false;
        public void Rewind(bool pause) { if (pause) IsPlaying = false; }
        /// <summary>Driven by the Player or a test: the media has played to its end.</summary>
        public void Finish() { IsPlaying = false; Raise(MediaPlayerEvent.EventType.FinishedPlaying); }
        void Raise(MediaPlayerEvent.EventType type) => Events.Invoke(this, type, ErrorCode.None);
    }
}

namespace RenderHeads.Media.AVProVideo.Demos
{
    /// <summary>The demo player's control bar; ReturnGlobalUI (an addition of the app's copy) shows it again.</summary>
    public class MediaPlayerUI : MonoBehaviour
    {
        public GameObject GlobalUI;
        public void ReturnGlobalUI() { if (GlobalUI != null) GlobalUI.SetActive(true); }
    }
}
