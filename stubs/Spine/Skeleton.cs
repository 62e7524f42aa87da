// Stand-in for the Spine runtime (Spine): a live Skeleton built from SkeletonData, with bones (world transforms), slots (colour, attachment) and a skin.
using System;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public SkeletonData Data { get; private set; }
        public readonly ExposedList<Bone> Bones = new ExposedList<Bone>(0);
        public readonly ExposedList<Slot> Slots = new ExposedList<Slot>(0);
        public Skin Skin { get; private set; }
        /// <summary>Where the skeleton's root sits in skeleton space.</summary>
        public float X, Y;

        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            Data = data;
            Sync();
            SetToSetupPose();
        }


        /// <summary>Picks up bones and slots the data gained after this skeleton was built.</summary>
        void Sync()
        {
            // The Spine runtime builds bones and slots once, in the constructor. Here each lookup,
            // pose or skin call first adds any the data gained since then.
            for (int i = Bones.Count; i < Data.Bones.Count; i++)
            {
                var bd = Data.Bones.Items[i];
                Bones.Add(new Bone(bd, this, bd.Parent != null ? Bones.Items[bd.Parent.Index] : null));
            }
            for (int i = Slots.Count; i < Data.Slots.Count; i++)
            {
                var sd = Data.Slots.Items[i];
                var slot = new Slot(sd, this, sd.BoneData != null ? Bones.Items[sd.BoneData.Index] : null);
                Slots.Add(slot);
                slot.SetToSetupPose();
            }
        }

        public Bone FindBone(string boneName)
        {
            Sync();
            foreach (var b in Bones) if (b.Data.Name == boneName) return b;
            return null;
        }

        public Slot FindSlot(string slotName)
        {
            Sync();
            foreach (var s in Slots) if (s.Data.Name == slotName) return s;
            return null;
        }

        /// <summary>
        /// A skin name that was never defined is created empty here, with one warning. The Spine
        /// runtime throws ArgumentException for an unknown skin name instead.
        /// </summary>
        public void SetSkin(string skinName) { SetSkin(skinName == null ? null : Data.SkinOrPlaceholder(skinName)); }

        /// <summary>
        /// Switches skin. Slots showing an attachment get the new skin's attachment of the same name, if it has one;
        /// with no skin before, each slot shows its setup attachment from the new skin.
        /// </summary>
        public void SetSkin(Skin newSkin)
        {
            Sync();
            if (newSkin != null)
            {
                foreach (var slot in Slots)
                {
                    string name = Skin != null ? slot.Attachment?.Name : slot.Data.AttachmentName;
                    var attachment = newSkin.GetAttachment(slot.Data.Index, name);
                    if (attachment != null) slot.Attachment = attachment;
                }
            }
            Skin = newSkin;
        }

        /// <summary>The named attachment for a slot: from the current skin, else from the default skin.</summary>
        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            var slot = FindSlot(slotName);
            return slot == null ? null : GetAttachment(slot.Data.Index, attachmentName);
        }

        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            if (attachmentName == null) return null;
            var a = Skin != null ? Skin.GetAttachment(slotIndex, attachmentName) : null;
            return a ?? Data.DefaultSkin.GetAttachment(slotIndex, attachmentName);
        }

        /// <summary>Shows the named attachment in the slot (null: shows nothing).</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            var slot = FindSlot(slotName);
            // An unknown slot is created here, and an unknown attachment is created empty in the
            // default skin, each with one warning. The Spine runtime throws an exception for
            // either case.
            if (slot == null) { Data.SlotOrPlaceholder(slotName); slot = FindSlot(slotName); }
            if (attachmentName == null) { slot.Attachment = null; return; }
            slot.Attachment = GetAttachment(slot.Data.Index, attachmentName) ?? Data.AttachmentPlaceholder(slot.Data.Index, attachmentName);
        }

        public void SetToSetupPose()
        {
            SetBonesToSetupPose();
            SetSlotsToSetupPose();
        }

        public void SetBonesToSetupPose()
        {
            Sync();
            foreach (var b in Bones) b.SetToSetupPose();
            UpdateWorldTransform();
        }

        public void SetSlotsToSetupPose()
        {
            Sync();
            foreach (var s in Slots) s.SetToSetupPose();
        }

        /// <summary>Recomputes every bone's world transform from its local one, parents first.</summary>
        public void UpdateWorldTransform()
        {
            Sync();
            foreach (var b in Bones) b.UpdateWorldTransform();
        }
    }

    public class Bone
    {
        public BoneData Data { get; private set; }
        public Skeleton Skeleton { get; private set; }
        public Bone Parent { get; private set; }
        /// <summary>Local pose, relative to the parent bone.</summary>
        public float X, Y, Rotation, ScaleX = 1f, ScaleY = 1f;
        float a = 1f, b, c, d = 1f, worldX, worldY;
        public float WorldX { get { return worldX; } }
        public float WorldY { get { return worldY; } }
        /// <summary>The bone's x axis direction in skeleton space, in degrees.</summary>
        public float WorldRotationX { get { return Mathf.Atan2(c, a) * Mathf.Rad2Deg; } }

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            Data = data; Skeleton = skeleton; Parent = parent;
            SetToSetupPose();
        }

        public void SetToSetupPose() { X = Data.X; Y = Data.Y; Rotation = Data.Rotation; ScaleX = Data.ScaleX; ScaleY = Data.ScaleY; }

        /// <summary>
        /// Only rotation, scale and position are composed here, and every child inherits all of its
        /// parent's transform. The Spine runtime's bone also applies shear and its inherit mode.
        /// </summary>
        public void UpdateWorldTransform()
        {
            float r = Rotation * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
            float la = cos * ScaleX, lb = -sin * ScaleY, lc = sin * ScaleX, ld = cos * ScaleY;
            if (Parent == null)
            {
                a = la; b = lb; c = lc; d = ld;
                worldX = X + Skeleton.X; worldY = Y + Skeleton.Y;
                return;
            }
            worldX = Parent.a * X + Parent.b * Y + Parent.worldX;
            worldY = Parent.c * X + Parent.d * Y + Parent.worldY;
            a = Parent.a * la + Parent.b * lc; b = Parent.a * lb + Parent.b * ld;
            c = Parent.c * la + Parent.d * lc; d = Parent.c * lb + Parent.d * ld;
        }

        public override string ToString() { return Data.Name; }
    }

    public class Slot
    {
        public SlotData Data { get; private set; }
        public Skeleton Skeleton { get; private set; }
        public Bone Bone { get; private set; }
        public float R = 1f, G = 1f, B = 1f, A = 1f;
        public Attachment Attachment;

        public Slot(SlotData data, Skeleton skeleton, Bone bone) { Data = data; Skeleton = skeleton; Bone = bone; }

        public void SetColor(Color color) { R = color.r; G = color.g; B = color.b; A = color.a; }
        public Color GetColor() { return new Color(R, G, B, A); }

        public void SetToSetupPose()
        {
            R = Data.R; G = Data.G; B = Data.B; A = Data.A;
            Attachment = Data.AttachmentName == null ? null : Skeleton.GetAttachment(Data.Index, Data.AttachmentName);
        }

        public override string ToString() { return Data.Name; }
    }
}
