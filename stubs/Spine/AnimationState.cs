// Stand-in for the Spine runtime (Spine): AnimationState with tracks of TrackEntry that play, loop, queue and fire Start/End/Complete/Event (+ the project's GenericEvent).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    // The game's handlers have the older runtime's shapes: (state, trackIndex), (state, trackIndex, loopCount), (state, trackIndex, event).
    public delegate void StartEndDelegate(AnimationState state, int trackIndex);
    public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
    public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

    /// <summary>A fired event: its data, the animation time it was keyed at, and its values.</summary>
    public class Event
    {
        public EventData Data { get; private set; }
        public float Time { get; private set; }
        public int Int;
        public float Float;
        public string String;
        public Event(float time, EventData data) { Time = time; Data = data; }
        public override string ToString() { return Data.Name; }
    }

    /// <summary>The project's own AnimationState.GenericEvent: a handler list (Add/Remove) fired with every Event.</summary>
    public sealed class SpineGenericEvent
    {
        readonly List<EventDelegate> handlers = new List<EventDelegate>();
        public int Count { get { return handlers.Count; } }
        public void Add(EventDelegate handler) { if (handler != null) handlers.Add(handler); }
        public void Remove(EventDelegate handler) { handlers.Remove(handler); }
        public void Clear() { handlers.Clear(); }
        public void Invoke(AnimationState state, int trackIndex, Event e)
        {
            foreach (var h in handlers.ToArray()) h(state, trackIndex, e);
        }
    }

    /// <summary>One animation playing (or queued) on a track.</summary>
    public class TrackEntry
    {
        internal AnimationState state;
        internal TrackEntry next;
        internal bool begun, ended, completedOnce, advanced;
        internal int loopCount;

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop;
        /// <summary>Seconds this entry has played on its track, already scaled by its TimeScale.</summary>
        public float Time;
        /// <summary>Where one pass of the animation ends (its duration when set).</summary>
        public float EndTime;
        public float TimeScale = 1f;
        /// <summary>For a queued entry: the previous entry's Time at which this one starts.</summary>
        public float Delay;

        public event StartEndDelegate Start, End;
        public event CompleteDelegate Complete;
        public event EventDelegate Event;

        public float TrackTime { get { return Time; } set { Time = value; } }
        /// <summary>The time within the animation: wraps when looping, holds at the end otherwise.</summary>
        public float AnimationTime
        {
            get
            {
                if (EndTime <= 0f) return 0f;
                return Loop ? Time % EndTime : Mathf.Min(Time, EndTime);
            }
        }
        /// <summary>True once the animation has reached its end (a looping one at least once).</summary>
        public bool IsComplete { get { return completedOnce || (begun && Time >= EndTime); } }
        /// <summary>The entry queued to play after this one, if any.</summary>
        public TrackEntry Next { get { return next; } }

        internal void OnStart() { Start?.Invoke(state, TrackIndex); }
        internal void OnEnd() { End?.Invoke(state, TrackIndex); }
        internal void OnComplete(int count) { Complete?.Invoke(state, TrackIndex, count); }
        internal void OnEvent(Event e) { Event?.Invoke(state, TrackIndex, e); }

        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    /// <summary>
    /// Plays animations on numbered tracks. SetAnimation replaces a track's entry at once (End on the old one while it
    /// is still the track's current, then Start on the new one). AddAnimation queues an entry that starts when the
    /// previous entry's Time reaches its Delay (a delay &lt;= 0 counts from the previous entry's EndTime).
    /// Update(delta) advances the tracks: events keyed in the animation fire as time passes them, Complete fires
    /// at the end of each pass (every loop when looping).
    /// </summary>
    public class AnimationState
    {
        readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
        public SkeletonData Data { get; private set; }
        public float TimeScale = 1f;

        public event StartEndDelegate Start, End;
        public event CompleteDelegate Complete;
        public event EventDelegate Event;
        /// <summary>The project's handler list, fired together with Event.</summary>
        public readonly SpineGenericEvent GenericEvent = new SpineGenericEvent();

        public AnimationState(SkeletonData data) { Data = data; }


        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
        }

        Animation Find(string animationName)
        {
            if (string.IsNullOrEmpty(animationName)) throw new ArgumentException("animationName cannot be null or empty.", nameof(animationName));
            return Data.AnimationOrPlaceholder(animationName);
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { return SetAnimation(trackIndex, Find(animationName), loop); }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var entry = NewEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { return AddAnimation(trackIndex, Find(animationName), loop, delay); }

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var entry = NewEntry(trackIndex, animation, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = 0f;
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            entry.Delay = delay <= 0f ? Mathf.Max(0f, last.EndTime + delay) : delay;
            last.next = entry;
            return entry;
        }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            return new TrackEntry { state = this, TrackIndex = trackIndex, Animation = animation, Loop = loop, EndTime = animation.Duration };
        }

        /// <summary>Makes the entry the track's current: End on the entry it replaces (queued ones are dropped), then Start.</summary>
        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index) tracks.Add(null);
            var old = tracks.Items[index];
            if (old != null)
            {
                old.next = null;
                FireEnd(old);
                // an End handler may have set another entry on this track: that one ends too, the caller's entry wins
                var now = tracks.Items[index];
                if (now != null && now != old) { now.next = null; FireEnd(now); }
            }
            tracks.Items[index] = entry;
            entry.begun = true;
            entry.OnStart();
            Start?.Invoke(this, index);
        }

        void FireEnd(TrackEntry entry)
        {
            if (entry.ended) return;
            entry.ended = true;
            entry.OnEnd();
            End?.Invoke(this, entry.TrackIndex);
        }

        /// <summary>Ends and removes the track's entry (and drops what was queued after it).</summary>
        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            current.next = null;
            FireEnd(current);
            // an End handler that set a new entry on this track keeps it
            if (tracks.Items[trackIndex] == current) tracks.Items[trackIndex] = null;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
        }

        /// <summary>Advances every track by delta seconds (times this state's and each entry's TimeScale), firing callbacks.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            var playing = tracks.ToArray();
            for (int i = 0; i < playing.Length; i++)
            {
                var entry = playing[i];
                float left = delta;
                while (entry != null && GetCurrent(i) == entry)
                {
                    float from = entry.Time, to = from + left * entry.TimeScale;
                    var next = entry.next;
                    if (next == null || to < next.Delay)
                    {
                        Advance(entry, from, to);
                        break;
                    }
                    // the queued entry starts part-way through this step: finish this one up to its Delay
                    float at = Mathf.Max(from, next.Delay);
                    if (!Advance(entry, from, at)) break;
                    left = entry.TimeScale != 0f ? (to - at) / entry.TimeScale : 0f;
                    if (entry.next != next) continue; // a handler changed the queue
                    SetCurrent(i, next);
                    entry = next;
                }
            }
        }

        /// <summary>
        /// Moves the entry's Time from..to, firing the events keyed in that span and Complete at the end of each pass.
        /// Returns false when a callback replaced or removed the entry.
        /// </summary>
        bool Advance(TrackEntry entry, float from, float to)
        {
            bool first = !entry.advanced; // the first step includes time 0
            entry.advanced = true;
            entry.Time = to;
            float d = entry.EndTime;
            var events = entry.Animation.events;

            if (!entry.Loop || d <= 0f)
            {
                bool pass = !entry.Loop && entry.completedOnce;
                float end = d <= 0f ? 0f : Mathf.Min(to, d);
                if (!pass)
                {
                    foreach (var e in events.ToArray())
                        if ((first ? e.Time >= from : e.Time > from) && e.Time <= end && !FireEvent(entry, e)) return false;
                }
                if (entry.Loop || (!entry.completedOnce && to >= d))
                {
                    entry.completedOnce = true;
                    entry.OnComplete(++entry.loopCount);
                    if (!Alive(entry)) return false;
                    Complete?.Invoke(this, entry.TrackIndex, entry.loopCount);
                    if (!Alive(entry)) return false;
                }
                return true;
            }

            // looping: pass k covers [k*d, (k+1)*d)
            for (int k = (int)Math.Floor(from / d); k * d <= to; k++)
            {
                float start = k * d;
                foreach (var e in events.ToArray())
                {
                    if (e.Time > d) continue;
                    float t = start + e.Time;
                    if ((first ? t >= from : t > from) && t <= to && !FireEvent(entry, e)) return false;
                }
                float endOfPass = start + d;
                if (endOfPass > from && endOfPass <= to)
                {
                    entry.completedOnce = true;
                    entry.OnComplete(++entry.loopCount);
                    if (!Alive(entry)) return false;
                    Complete?.Invoke(this, entry.TrackIndex, entry.loopCount);
                    if (!Alive(entry)) return false;
                }
            }
            return true;
        }

        bool Alive(TrackEntry entry) { return GetCurrent(entry.TrackIndex) == entry; }

        bool FireEvent(TrackEntry entry, Event e)
        {
            entry.OnEvent(e);
            if (!Alive(entry)) return false;
            Event?.Invoke(this, entry.TrackIndex, e);
            if (!Alive(entry)) return false;
            GenericEvent.Invoke(this, entry.TrackIndex, e);
            return Alive(entry);
        }
    }
}
