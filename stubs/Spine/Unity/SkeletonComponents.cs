// Stand-in for spine-unity (Spine.Unity): SkeletonDataAsset, SkeletonRenderer/SkeletonAnimation/SkeletonGraphic components that own a Skeleton and AnimationState and play it each frame, BoneFollower, [SpineAnimation].
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>The skeleton asset: holds the SkeletonData that the start or a test defines (no art files here).</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData data;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (data == null) data = new SkeletonData(name);
            return data;
        }

        // ---- builders (stand-in only) ----
        public Animation AddAnimation(string animationName, float duration, params (float time, string eventName)[] events)
        {
            return GetSkeletonData(true).AddAnimation(animationName, duration, events);
        }
        public Skin AddSkin(string skinName) { return GetSkeletonData(true).AddSkin(skinName); }
    }

    /// <summary>Owns a Skeleton built from its skeletonDataAsset (in Awake, or again when the asset is changed) and shows it through the MeshRenderer.</summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skeletonInstance;
        SkeletonDataAsset builtFrom;
        Material applied, beneath;

        /// <summary>The project's material override: drawn instead of the skeleton's own material while set.</summary>
        public Material overrideMaterial { get; set; }

        public bool valid { get { return skeletonInstance != null; } }
        public Skeleton skeleton { get { EnsureInitialized(); return skeletonInstance; } }
        public Skeleton Skeleton { get { return skeleton; } }

        protected virtual void Awake() { Initialize(false); }

        /// <summary>Builds the skeleton from the asset (an empty SkeletonData when none is set); overwrite rebuilds it.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            builtFrom = skeletonDataAsset;
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData(name);
            skeletonInstance = new Skeleton(data);
        }

        protected void EnsureInitialized()
        {
            if (!valid || !ReferenceEquals(builtFrom, skeletonDataAsset)) Initialize(true);
        }

        public void SetMaterialOvveride(Material material) { overrideMaterial = material; }
        public void ResetOvverideMaterial() { overrideMaterial = null; }

        /// <summary>Rebuilds what is drawn now instead of at the end of the frame.</summary>
        public void InvokeRebuild()
        {
            if (valid) skeletonInstance.UpdateWorldTransform();
            ApplyMaterial();
        }

        protected virtual void LateUpdate() { ApplyMaterial(); }

        /// <summary>Puts the override material on the MeshRenderer, and the one it replaced back once the override is gone.</summary>
        void ApplyMaterial()
        {
            var r = GetComponent<MeshRenderer>();
            if (r == null) return;
            var wanted = overrideMaterial;
            if (applied != null && r.sharedMaterial == applied)
            {
                if (wanted == applied) return;
                r.sharedMaterial = beneath;
            }
            applied = null;
            if (wanted != null)
            {
                beneath = r.sharedMaterial;
                r.sharedMaterial = wanted;
                applied = wanted;
            }
        }
    }

    /// <summary>A SkeletonRenderer with an AnimationState advanced by Time.deltaTime * timeScale in each Update.</summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
        /// <summary>Whether the inspector's starting animation (AnimationName) loops.</summary>
        public bool loop;
        [SerializeField] string _animationName;
        AnimationState stateInstance;

        public AnimationState state { get { EnsureInitialized(); return stateInstance; } }
        public AnimationState AnimationState { get { return state; } }

        /// <summary>The animation on track 0; setting it plays that animation there (looping per `loop`), or clears the track when empty.</summary>
        public string AnimationName
        {
            get
            {
                if (!valid) return _animationName;
                var entry = stateInstance.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                _animationName = value;
                var s = state;
                var entry = s.GetCurrent(0);
                if (entry != null && entry.Animation.Name == value && entry.Loop == loop) return;
                if (string.IsNullOrEmpty(value)) s.ClearTrack(0);
                else s.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            stateInstance = new AnimationState(skeleton.Data);
            if (!string.IsNullOrEmpty(_animationName)) stateInstance.SetAnimation(0, _animationName, loop);
        }

        void Update() { Update(Time.deltaTime); }

        /// <summary>Advances the animation state by deltaTime * timeScale (firing its callbacks) and poses the skeleton.</summary>
        public void Update(float deltaTime)
        {
            var s = state;
            s.Update(deltaTime * timeScale);
            skeleton.UpdateWorldTransform();
        }
    }

    /// <summary>The UI form of a skeleton: a Skeleton and AnimationState from skeletonDataAsset, advanced each Update.</summary>
    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        Skeleton skeletonInstance;
        AnimationState stateInstance;
        SkeletonDataAsset builtFrom;

        public bool IsValid { get { return skeletonInstance != null; } }
        public Skeleton Skeleton { get { EnsureInitialized(); return skeletonInstance; } }
        public AnimationState AnimationState { get { EnsureInitialized(); return stateInstance; } }

        void Awake() { Initialize(false); }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            builtFrom = skeletonDataAsset;
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData(name);
            skeletonInstance = new Skeleton(data);
            stateInstance = new AnimationState(data);
        }

        void EnsureInitialized()
        {
            if (!IsValid || !ReferenceEquals(builtFrom, skeletonDataAsset)) Initialize(true);
        }

        void Update() { Update(Time.deltaTime); }

        public void Update(float deltaTime)
        {
            AnimationState.Update(deltaTime * timeScale);
            skeletonInstance.UpdateWorldTransform();
        }
    }

    /// <summary>Keeps this transform on a bone of a skeleton: each frame, after the skeletons have updated.</summary>
    public class BoneFollower : MonoBehaviour
    {
        /// <summary>The skeleton to follow; when empty, the nearest SkeletonRenderer in the parents.</summary>
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followBoneRotation = true;
        Bone bone;
        bool warned;

        public Bone Bone { get { return bone; } }

        void LateUpdate()
        {
            if (skeletonRenderer == null) skeletonRenderer = GetComponentInParent<SkeletonRenderer>();
            if (skeletonRenderer == null || string.IsNullOrEmpty(boneName)) return;
            var skeleton = skeletonRenderer.skeleton;
            if (bone == null || bone.Skeleton != skeleton || bone.Data.Name != boneName) bone = skeleton.FindBone(boneName);
            if (bone == null)
            {
                if (!warned) { warned = true; Debug.LogWarning("[Spine] BoneFollower: bone not found: " + boneName); }
                return;
            }
            var t = skeletonRenderer.transform;
            transform.position = t.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
            if (followBoneRotation) transform.rotation = t.rotation * Quaternion.Euler(0f, 0f, bone.WorldRotationX);
        }
    }

    /// <summary>Marks a string field as an animation name of the skeleton found in dataField (inspector only).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : PropertyAttribute
    {
        public string startsWith = "";
        public string dataField = "";
        public SpineAnimation(string startsWith = "", string dataField = "")
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
        }
    }
}
