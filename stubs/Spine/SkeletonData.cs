// Stand-in for the Spine runtime (Spine): setup data (SkeletonData, BoneData, SlotData, Skin, Attachment, EventData, Animation) that the start or tests define.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>
    /// A skeleton's setup: bones, slots, skins (Skins[0] is the "default" skin), events and animations.
    /// There are no art files here: the start or a test defines the data with the Add* builders.
    /// A name that was never defined (an animation, skin, slot or attachment asked for by the game) is created
    /// on first use, empty (a zero-length animation, an empty skin), with one warning, so callers keep working.
    /// </summary>
    public class SkeletonData
    {
        public string Name;
        public readonly ExposedList<BoneData> Bones = new ExposedList<BoneData>(0);
        public readonly ExposedList<SlotData> Slots = new ExposedList<SlotData>(0);
        public readonly ExposedList<Skin> Skins = new ExposedList<Skin>(0);
        public readonly ExposedList<EventData> Events = new ExposedList<EventData>(0);
        public readonly ExposedList<Animation> Animations = new ExposedList<Animation>(0);
        public Skin DefaultSkin;

        public SkeletonData() : this("") { }
        public SkeletonData(string name)
        {
            Name = name;
            DefaultSkin = AddSkin("default");
        }

        public BoneData FindBone(string name) { foreach (var b in Bones) if (b.Name == name) return b; return null; }
        public SlotData FindSlot(string name) { foreach (var s in Slots) if (s.Name == name) return s; return null; }
        public Skin FindSkin(string name) { foreach (var s in Skins) if (s.Name == name) return s; return null; }
        public EventData FindEvent(string name) { foreach (var e in Events) if (e.Name == name) return e; return null; }
        public Animation FindAnimation(string name) { foreach (var a in Animations) if (a.Name == name) return a; return null; }

        // ---- builders (stand-in only: what the art files would hold) ----

        /// <summary>Adds a bone at (x, y) with a rotation in degrees, under the named parent (null: a root bone).</summary>
        public BoneData AddBone(string name, string parentName = null, float x = 0f, float y = 0f, float rotation = 0f)
        {
            BoneData parent = null;
            if (parentName != null && (parent = FindBone(parentName)) == null) throw new ArgumentException("Parent bone not found: " + parentName);
            var bone = new BoneData(Bones.Count, name, parent) { X = x, Y = y, Rotation = rotation };
            Bones.Add(bone);
            Bones.TrimExcess();
            return bone;
        }

        /// <summary>Adds a slot on a bone (null: the first bone, if any) whose setup attachment is attachmentName.</summary>
        public SlotData AddSlot(string name, string boneName = null, string attachmentName = null)
        {
            BoneData bone = boneName != null ? FindBone(boneName) : (Bones.Count > 0 ? Bones.Items[0] : null);
            if (boneName != null && bone == null) throw new ArgumentException("Bone not found: " + boneName);
            var slot = new SlotData(Slots.Count, name, bone) { AttachmentName = attachmentName };
            Slots.Add(slot);
            Slots.TrimExcess();
            if (attachmentName != null && DefaultSkin.GetAttachment(slot.Index, attachmentName) == null)
                DefaultSkin.SetAttachment(slot.Index, attachmentName, new Attachment(attachmentName));
            return slot;
        }

        public Skin AddSkin(string name)
        {
            var skin = FindSkin(name);
            if (skin != null) return skin;
            skin = new Skin(name);
            Skins.Add(skin);
            Skins.TrimExcess();
            return skin;
        }

        public EventData AddEvent(string name, int intValue = 0, float floatValue = 0f, string stringValue = null)
        {
            var data = FindEvent(name);
            if (data == null) { data = new EventData(name); Events.Add(data); Events.TrimExcess(); }
            data.Int = intValue; data.Float = floatValue; data.String = stringValue;
            return data;
        }

        /// <summary>Adds an animation of the given duration with events at the given times (event data created if new).</summary>
        public Animation AddAnimation(string name, float duration, params (float time, string eventName)[] events)
        {
            var animation = FindAnimation(name);
            if (animation == null) { animation = new Animation(name, duration); Animations.Add(animation); Animations.TrimExcess(); }
            else animation.Duration = duration;
            foreach (var e in events) animation.AddEvent(e.time, FindEvent(e.eventName) ?? AddEvent(e.eventName));
            return animation;
        }

        // ---- names the data never defined ----
        readonly HashSet<string> warned = new HashSet<string>();
        void Warn(string what, string name)
        {
            if (warned.Add(what + "/" + name))
                Debug.LogWarning("[Spine] " + what + " not found in skeleton data '" + Name + "': " + name + " (created empty)");
        }
        internal Animation AnimationOrPlaceholder(string name)
        {
            var a = FindAnimation(name);
            if (a != null) return a;
            Warn("Animation", name);
            return AddAnimation(name, 0f);
        }
        internal Skin SkinOrPlaceholder(string name)
        {
            var s = FindSkin(name);
            if (s != null) return s;
            Warn("Skin", name);
            return AddSkin(name);
        }
        internal SlotData SlotOrPlaceholder(string name)
        {
            var s = FindSlot(name);
            if (s != null) return s;
            Warn("Slot", name);
            return AddSlot(name);
        }
        internal Attachment AttachmentPlaceholder(int slotIndex, string name)
        {
            Warn("Attachment", Slots.Items[slotIndex].Name + "/" + name);
            var a = new Attachment(name);
            DefaultSkin.SetAttachment(slotIndex, name, a);
            return a;
        }
    }

    public class BoneData
    {
        public readonly int Index;
        public readonly string Name;
        public readonly BoneData Parent;
        public float X, Y, Rotation, ScaleX = 1f, ScaleY = 1f, Length;
        public BoneData(int index, string name, BoneData parent) { Index = index; Name = name; Parent = parent; }
        public override string ToString() { return Name; }
    }

    public class SlotData
    {
        public readonly int Index;
        public readonly string Name;
        public readonly BoneData BoneData;
        public float R = 1f, G = 1f, B = 1f, A = 1f;
        /// <summary>The attachment shown in the setup pose (null: none).</summary>
        public string AttachmentName;
        public SlotData(int index, string name, BoneData boneData) { Index = index; Name = name; BoneData = boneData; }
        public override string ToString() { return Name; }
    }

    /// <summary>Something drawn in a slot (a region or mesh in the art); here only its name.</summary>
    public class Attachment
    {
        public string Name { get; private set; }
        public Attachment(string name) { Name = name; }
        public override string ToString() { return Name; }
    }

    /// <summary>A named set of attachments keyed by slot index and attachment name.</summary>
    public class Skin
    {
        readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
        public string Name { get; private set; }
        public Skin(string name) { Name = name; }
        public void SetAttachment(int slotIndex, string name, Attachment attachment) { attachments[(slotIndex, name)] = attachment; }
        public Attachment GetAttachment(int slotIndex, string name)
        {
            return name != null && attachments.TryGetValue((slotIndex, name), out var a) ? a : null;
        }
        public override string ToString() { return Name; }
    }

    public class EventData
    {
        public string Name { get; private set; }
        public int Int;
        public float Float;
        public string String;
        public EventData(string name) { Name = name; }
        public override string ToString() { return Name; }
    }

    /// <summary>An animation: a name, a duration and the events keyed on its timeline (kept sorted by time).</summary>
    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();
        public string Name { get; private set; }
        public float Duration;
        public Animation(string name, float duration) { Name = name; Duration = duration; }

        /// <summary>Keys an event at the given time; its values start as the event data's.</summary>
        public Event AddEvent(float time, EventData data)
        {
            var e = new Event(time, data) { Int = data.Int, Float = data.Float, String = data.String };
            int i = events.Count;
            while (i > 0 && events[i - 1].Time > time) i--;
            events.Insert(i, e);
            return e;
        }
        public override string ToString() { return Name; }
    }
}
