// Stand-in for UnityEngine's audio (AudioSource, AudioClip, AudioListener) and UnityEngine.Audio's mixer: no sound is made; a source
// plays for its clip's length of (unscaled) simulated time, a clip knows its length, a mixer keeps its groups and parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        // A blank clip (a placeholder or a Resources answer) lasts one second.
        int _samples = 44100, _frequency = 44100, _channels = 2;
        AudioDataLoadState _loadState = AudioDataLoadState.Loaded;

        AudioClip() { }

        public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }
        public int samples { get { return _samples; } }
        public int frequency { get { return _frequency; } }
        public int channels { get { return _channels; } }
        public AudioDataLoadState loadState { get { return _loadState; } }
        public bool LoadAudioData() { return _loadState == AudioDataLoadState.Loaded; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the frequency is checked here, unlike Unity, which also throws when
            // lengthSamples or channels is not positive.
            if (frequency <= 0) throw new ArgumentException("Frequency must be positive.");
            return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
        }

        // A clip made from downloaded or file bytes: WAV and MP3 give their real length; data that is neither fails to load.
        internal static AudioClip FromBytes(string name, byte[] data, AudioType type)
        {
            var clip = new AudioClip { name = name ?? "" };
            if (data == null || data.Length == 0 || !AudioLength.TryRead(data, type, out clip._samples, out clip._frequency, out clip._channels))
            {
                clip._samples = 0;
                clip._loadState = AudioDataLoadState.Failed;
            }
            return clip;
        }
    }

    // Reads a clip's length from a WAV header or by walking MP3 frames.
    static class AudioLength
    {
        public static bool TryRead(byte[] d, AudioType type, out int samples, out int frequency, out int channels)
        {
            samples = 0; frequency = 44100; channels = 2;
            if (d.Length >= 12 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F' && d[8] == 'W' && d[9] == 'A' && d[10] == 'V' && d[11] == 'E')
                return ReadWav(d, out samples, out frequency, out channels);
            if (type == AudioType.WAV) return false;
            return ReadMp3(d, out samples, out frequency, out channels);
        }

        static int U16(byte[] d, int i) { return d[i] | d[i + 1] << 8; }
        static int U32(byte[] d, int i) { return d[i] | d[i + 1] << 8 | d[i + 2] << 16 | d[i + 3] << 24; }

        static bool ReadWav(byte[] d, out int samples, out int frequency, out int channels)
        {
            samples = 0; frequency = 0; channels = 0;
            int blockAlign = 0;
            for (int i = 12; i + 8 <= d.Length;)
            {
                int size = U32(d, i + 4);
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                if (id == "fmt " && i + 24 <= d.Length) { channels = U16(d, i + 10); frequency = U32(d, i + 12); blockAlign = U16(d, i + 20); }
                else if (id == "data" && blockAlign > 0) { samples = Math.Min(size, d.Length - i - 8) / blockAlign; return frequency > 0; }
                if (size < 0) break;
                i += 8 + size + (size & 1);
            }
            return false;
        }

        static readonly int[] Mpeg1Rates = { 44100, 48000, 32000 };
        static readonly int[,] Bitrates =
        {
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 },   // MPEG-1 layer I
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },      // MPEG-1 layer II
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },       // MPEG-1 layer III
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },      // MPEG-2/2.5 layer I
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 },           // MPEG-2/2.5 layer II and III
        };

        static bool ReadMp3(byte[] d, out int samples, out int frequency, out int channels)
        {
            samples = 0; frequency = 0; channels = 0;
            int i = 0;
            if (d.Length >= 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3')
                i = 10 + (d[6] << 21 | d[7] << 14 | d[8] << 7 | d[9]);
            int frames = 0;
            while (i + 4 <= d.Length)
            {
                if (d[i] != 0xFF || (d[i + 1] & 0xE0) != 0xE0) { if (frames > 0) break; i++; continue; }
                int version = (d[i + 1] >> 3) & 3, layer = (d[i + 1] >> 1) & 3;
                int brIndex = d[i + 2] >> 4, srIndex = (d[i + 2] >> 2) & 3, padding = (d[i + 2] >> 1) & 1;
                if (version == 1 || layer == 0 || brIndex == 0 || brIndex == 15 || srIndex == 3) { if (frames > 0) break; i++; continue; }
                bool mpeg1 = version == 3;
                int rate = Mpeg1Rates[srIndex] >> (version == 3 ? 0 : version == 2 ? 1 : 2);
                int row = mpeg1 ? 3 - layer : layer == 3 ? 3 : 4;
                int bitrate = Bitrates[row, brIndex] * 1000;
                int perFrame = layer == 3 ? 384 : layer == 2 || mpeg1 ? 1152 : 576;
                int size = layer == 3 ? (12 * bitrate / rate + padding) * 4 : perFrame / 8 * bitrate / rate + padding;
                if (size <= 4) break;
                if (frames == 0) { frequency = rate; channels = (d[i + 3] >> 6) == 3 ? 1 : 2; }
                samples += perFrame;
                frames++;
                i += size;
            }
            return frames > 0;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _volume = 1f;
        bool _playing, _paused;
        // Unscaled simulated time at which the clip's start is (or would be) heard: time = now - _startTime.
        float _startTime, _pausedAt, _oneShotEnd = -1f;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Sound runs on real time in Unity, so the source follows unscaled simulated time.
        static float Now { get { return Time.unscaledTime; } }
        float Speed { get { return Math.Abs(pitch) > 1e-4f ? Math.Abs(pitch) : 1f; } }
        float Elapsed { get { return ((_paused ? _pausedAt : Now) - _startTime) * Speed; } }

        public bool isPlaying
        {
            get
            {
                if (_oneShotEnd > Now) return true;
                if (!_playing || _paused || _clip == null) return false;
                if (!loop && Elapsed >= _clip.length) { _playing = false; return false; }
                return true;
            }
        }
        public float time
        {
            get
            {
                if (!_playing || _clip == null || _clip.length <= 0f) return 0f;
                float t = Math.Max(0f, Elapsed);
                return loop ? t % _clip.length : Math.Min(t, _clip.length);
            }
            set { _startTime = (_paused ? _pausedAt : Now) - Math.Max(0f, value) / Speed; }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (_clip == null) return;
            _playing = true;
            _paused = false;
            _startTime = Now + Math.Max(0f, delay);
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored in this stub, unlike Unity, which scales the one-shot's volume by
        /// it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) _oneShotEnd = Math.Max(_oneShotEnd, Now + clip.length / Speed);
        }
        public void Stop() { _playing = false; _paused = false; _oneShotEnd = -1f; }
        public void Pause() { if (_playing && !_paused) { _paused = true; _pausedAt = Now; } }
        public void UnPause() { if (_paused) { _paused = false; _startTime += Now - _pausedAt; } }
        // Nothing is heard, so the output is silence.
        public void GetOutputData(float[] samples, int channel) { if (samples != null) Array.Clear(samples, 0, samples.Length); }

        void OnEnable() { if (playOnAwake && _clip != null) Play(); }
        void OnDisable() { Stop(); }
    }

    public sealed class AudioListener : Behaviour
    {
        static float _volume = 1f;
        public static float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixer _mixer;
        internal string _path;
        internal AudioMixerGroup() { }
        public AudioMixer audioMixer { get { return _mixer; } }
    }

    // A mixer asset: its groups (paths under "Master") and its exposed parameters.
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> _params = new Dictionary<string, float>();

        protected AudioMixer() { AddGroup("Master"); }

        AudioMixerGroup AddGroup(string path)
        {
            var g = new AudioMixerGroup { name = path.Substring(path.LastIndexOf('/') + 1), _mixer = this, _path = path };
            _groups.Add(g);
            return g;
        }

        // Groups whose path ("Master/BGM") holds subPath. A mixer here is always a blank one standing for the scene's mixer asset,
        // so a group asked for by a plain name that it lacks is added under Master, as that asset holds it.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var key = (subPath ?? "").Trim('/');
            var found = _groups.Where(g => ("/" + g._path).Contains("/" + key)).ToArray();
            if (found.Length == 0 && key.Length > 0 && key.IndexOf('/') < 0) found = new[] { AddGroup("Master/" + key) };
            return found;
        }

        /// <summary>
        /// Any name is stored and true is returned in this stub, unlike Unity, which returns false
        /// for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { _params[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return _params.TryGetValue(name, out value); }
    }
}
