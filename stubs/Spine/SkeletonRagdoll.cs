// Stand-in for spine-unity's SkeletonRagdoll module (the members the game calls).
using UnityEngine;

namespace Spine.Unity.Modules
{
    /// <summary>Turns a skeleton into rigidbodies: Apply starts the ragdoll, Remove ends it.</summary>
    public class SkeletonRagdoll : MonoBehaviour
    {
        public Rigidbody RootRigidbody { get; private set; }

        public bool IsActive { get; private set; }

        /// <summary>
        /// This only adds one Rigidbody to this object, while spine-unity builds a body for each
        /// bone.
        /// </summary>
        public void Apply()
        {
            if (RootRigidbody == null)
            {
                RootRigidbody = GetComponent<Rigidbody>() ?? gameObject.AddComponent<Rigidbody>();
            }
            IsActive = true;
        }

        public void Remove()
        {
            IsActive = false;
        }
    }
}
