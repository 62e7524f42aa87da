// Stand-in for Unity's video player (UnityEngine.Video): plays a clip or a url for its length (a url's from the MP4 header), fires started / loopPointReached / errorReceived.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public class VideoClip : Object
    {
        /// <summary>Seconds.</summary>
        public double length;
    }

    /// <summary>
    /// Runs on real time (unscaled). The host's frame loop doesn't call it, so it catches up whenever it is read: play on awake when its
    /// object is seen active, stop when seen inactive or disabled, and the loop point (events included) once the length has passed.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoSource source;
        public bool playOnAwake = true, isLooping;
        [SerializeField] string m_Url = "";
        [SerializeField] VideoClip m_Clip;

        bool playing, paused, observedActive;
        double playhead;
        float anchor;
        static readonly Dictionary<string, double> urlLengths = new Dictionary<string, double>();

        public string url { get { return m_Url; } set { Sync(); m_Url = value; source = VideoSource.Url; Halt(); } }
        public VideoClip clip { get { return m_Clip; } set { Sync(); m_Clip = value; source = VideoSource.VideoClip; Halt(); } }

        /// <summary>Seconds of the clip, or of the url's MP4 (0 when it can't be read).</summary>
        public double length { get { return source == VideoSource.Url ? UrlLength(m_Url, out _) : m_Clip != null ? m_Clip.length : 0.0; } }
        public double time { get { Sync(); return Position(); } set { Sync(); playhead = value; anchor = Time.unscaledTime; } }
        public bool isPlaying { get { Sync(); return playing && !paused; } }

        double Position() { return playing && !paused ? playhead + (Time.unscaledTime - anchor) : playhead; }
        void Fold() { playhead = Position(); anchor = Time.unscaledTime; }
        void Halt() { playing = paused = false; playhead = 0.0; }

        void Sync()
        {
            bool live = !destroyed && gameObject != null && isActiveAndEnabled;
            if (!live)
            {
                if (observedActive) Halt();
                observedActive = false;
                return;
            }
            if (!observedActive)
            {
                observedActive = true;
                if (playOnAwake) Begin();
            }
            if (!playing || paused) return;
            double len = length, pos = Position();
            if (len <= 0.0 || pos < len) return;
            if (isLooping)
            {
                int loops = (int)Math.Min(Math.Floor(pos / len), 1000);
                playhead = pos - Math.Floor(pos / len) * len;
                anchor = Time.unscaledTime;
                for (int i = 0; i < loops; i++) loopPointReached?.Invoke(this);
            }
            else
            {
                playing = false;
                playhead = len;
                loopPointReached?.Invoke(this);
            }
        }

        void Begin()
        {
            string error = null;
            if (source == VideoSource.VideoClip && m_Clip == null) return;
            if (source == VideoSource.Url) UrlLength(m_Url, out error);
            if (error != null)
            {
                Debug.LogWarning("VideoPlayer cannot play " + (source == VideoSource.Url ? m_Url : "") + ": " + error);
                errorReceived?.Invoke(this, error);
                return;
            }
            if (paused) { paused = false; anchor = Time.unscaledTime; return; }
            playing = true;
            paused = false;
            playhead = 0.0;
            anchor = Time.unscaledTime;
            started?.Invoke(this);
        }

        /// <summary>Starts from the beginning, or resumes when paused.</summary>
        public void Play()
        {
            Sync();
            if (!observedActive) { Debug.LogWarning("Cannot Play a disabled VideoPlayer"); return; }
            if (playing && !paused) return;
            Begin();
        }
        public void Pause() { Sync(); if (playing && !paused) { Fold(); paused = true; } }
        public void Stop() { Sync(); Halt(); }

        /// <summary>An MP4's duration from its movie header (moov/mvhd); error says why there is none.</summary>
        static double UrlLength(string url, out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(url)) { error = "No url"; return 0.0; }
            if (urlLengths.TryGetValue(url, out var known)) { if (known <= 0.0) error = "Unreadable video"; return known; }
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            double length = 0.0;
            try
            {
                if (path.Contains("://")) error = "Only local files can be read";
                else if (!File.Exists(path)) error = "File not found";
                else
                {
                    using (var stream = File.OpenRead(path))
                    using (var reader = new BinaryReader(stream))
                        length = FindMovieLength(reader, stream.Length);
                    // The length is read only from an MP4-style moov/mvhd box, so a file without
                    // one, such as a WebM, gives an error in this stub, while Unity plays WebM
                    // files as well.
                    if (length <= 0.0) error = "No MP4 movie header";
                }
            }
            catch (IOException e) { error = e.Message; }
            catch (UnauthorizedAccessException e) { error = e.Message; }
            urlLengths[url] = length;
            return length;
        }

        static double FindMovieLength(BinaryReader reader, long end)
        {
            var stream = reader.BaseStream;
            while (stream.Position + 8 <= end)
            {
                long start = stream.Position;
                long size = ReadUInt32(reader);
                string type = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(4));
                if (size == 1) size = (long)ReadUInt64(reader);
                else if (size == 0) size = end - start;
                if (size < 8) return 0.0;
                if (type == "moov") return FindMovieLength(reader, start + size);
                if (type == "mvhd")
                {
                    int version = reader.ReadByte();
                    reader.ReadBytes(3);
                    ulong duration;
                    uint timescale;
                    if (version == 1) { ReadUInt64(reader); ReadUInt64(reader); timescale = ReadUInt32(reader); duration = ReadUInt64(reader); }
                    else { ReadUInt32(reader); ReadUInt32(reader); timescale = ReadUInt32(reader); duration = ReadUInt32(reader); }
                    return timescale > 0 ? (double)duration / timescale : 0.0;
                }
                stream.Position = start + size;
            }
            return 0.0;
        }

        static uint ReadUInt32(BinaryReader r) { var b = r.ReadBytes(4); return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]); }
        static ulong ReadUInt64(BinaryReader r) { return (ulong)ReadUInt32(r) << 32 | ReadUInt32(r); }
    }
}
