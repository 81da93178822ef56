// Stand-in for UnityEngine.Video (VideoPlayer, VideoClip): no picture is made; a player prepares on the next frame and plays its
// clip's length of simulated time, counting frames and firing its events.
using System;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public sealed class VideoClip : Object
    {
        // A blank clip (a placeholder) is one second of 1280x720 at 30 frames a second.
        internal double _length = 1.0, _frameRate = 30.0;
        internal uint _width = 1280, _height = 720;

        VideoClip() { }

        public double length { get { return _length; } }
        public double frameRate { get { return _frameRate; } }
        public ulong frameCount { get { return (ulong)Math.Round(_length * _frameRate); } }
        public uint width { get { return _width; } }
        public uint height { get { return _height; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        VideoClip _clip;
        string _url = "";
        bool _fromUrl, _prepared, _preparing, _playing, _paused, _startPending;
        double _time;

        public VideoClip clip { get { return _clip; } set { if (_clip != value) Stop(); _clip = value; _fromUrl = false; } }
        // A video at a URL is not read: it counts as one second long.
        public string url { get { return _url; } set { if (_url != value) Stop(); _url = value ?? ""; _fromUrl = true; } }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public RenderTexture targetTexture { get; set; }

        public bool isPrepared { get { return _prepared; } }
        public bool isPlaying { get { return _playing && !_paused; } }

        double Length { get { return _fromUrl ? (_url.Length > 0 ? 1.0 : 0.0) : _clip != null ? _clip.length : 0.0; } }
        double FrameRate { get { return !_fromUrl && _clip != null ? _clip.frameRate : 30.0; } }
        public double length { get { return Length; } }
        public ulong frameCount { get { return (ulong)Math.Round(Length * FrameRate); } }
        public double time { get { return _time; } set { _time = Math.Max(0.0, Math.Min(value, Length)); } }
        // Like Unity: -1 while nothing is prepared (before playing and once a non-looping video has ended).
        public long frame
        {
            get { return _prepared ? Math.Min((long)(_time * FrameRate), Math.Max(0L, (long)frameCount - 1)) : -1L; }
            set { time = value / FrameRate; }
        }

        public void Prepare()
        {
            if (_prepared || _preparing || Length <= 0.0) return;
            _preparing = true;
            _time = 0.0;
        }
        public void Play()
        {
            if (Length <= 0.0) return;
            if (_paused) { _paused = false; return; }
            if (_playing) return;
            _startPending = true;
            if (_prepared) BeginPlayback(); else Prepare();
        }
        public void Pause() { if (_playing) _paused = true; else Prepare(); }
        public void Stop()
        {
            _playing = _paused = _startPending = _preparing = _prepared = false;
            _time = 0.0;
        }

        void BeginPlayback() { _startPending = false; _playing = true; _paused = false; }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        void Update()
        {
            if (_preparing)
            {
                _preparing = false;
                _prepared = true;
                prepareCompleted?.Invoke(this);
                if (_startPending) BeginPlayback();
                return;
            }
            if (!_playing || _paused) return;
            _time += Time.deltaTime;
            if (_time + 1e-6 < Length) return;
            if (isLooping)
            {
                _time %= Length;
                loopPointReached?.Invoke(this);
                return;
            }
            _time = Length;
            _playing = false;
            loopPointReached?.Invoke(this);
            // Unity leaves a finished player with nothing prepared, unless a handler played it again.
            if (!_playing && !_startPending) _prepared = false;
        }
    }
}
