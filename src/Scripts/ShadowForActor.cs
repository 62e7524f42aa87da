/*
 * Keeps a shadow object flat on the ground under an actor and shrinks it as the followed point
 * rises. Start picks the point to follow by mode, either this transform or a BoneFollower, and
 * registers the component as its ActorBrain's actorShadow. Update then rescales every other frame,
 * re-applies the flat rotation and pins the shadow at height 0.01.
 */
using UnityEngine;

public class ShadowForActor : MonoBehaviour
{

    public GameObject shadow;
    public ShadowFallowType fallowType;
    public bool IsParentRotating = true;
    public float scallerDivide = 3;
    public bool RotateTo90 = true;

    [Tooltip("If left empty searches for a first bone follower ")]
    [SerializeField]
    BoneFollower boneFollower;
    Transform _hitboxTransform;

    Vector3 baseScale;
    /// <summary>
    /// Offset added to this transform's position in Transform mode; Start zeroes its y.
    /// </summary>
    Vector3 basePivot = Vector3.zero;
    Transform _shadowTransform;
    Transform _transform;
    bool _shadowTransformDifferentFromTransform;
    bool _boneFollowerFound;
    bool _flipUpdate;

    /// <summary>
    /// Euler angles that lay the shadow flat.
    /// </summary>
    static readonly Vector3 SHADOW_ROTATION = new Vector3(90, 0, 0);

    public enum ShadowFallowType
    {
        Transform,
        BoneFallower,
        Hitbox,
    }

    void Awake()
    {
        _transform = transform;
        _shadowTransform = shadow.transform;

        if (RotateTo90)
        {
            _shadowTransform.eulerAngles = SHADOW_ROTATION;
        }

        _shadowTransformDifferentFromTransform = _transform != _shadowTransform;
    }

    void Start()
    {        
        // The scale captured here is the full size that Update multiplies down.
        baseScale = _shadowTransform.localScale;

        if (fallowType == ShadowFallowType.Hitbox)
        {
            // Hitbox mode expects an ActorBrain above this object and a HitBox under it, and takes
            // the BoneFollower from the hit box's parent.
            ActorBrain b = GetComponentInParent<ActorBrain>();
            var hitBox = b.GetComponentInChildren<HitBox>();
            boneFollower = hitBox.transform.parent.GetComponent<BoneFollower>();
            _boneFollowerFound = boneFollower != null;
            b.actorShadow = this;
        }
        else if (fallowType == ShadowFallowType.BoneFallower)
        {
            if (boneFollower == null)
            {
                // Siblings are searched first, then the grandparent's whole subtree;
                // GetComponentInChildren also checks the parent object itself.
                boneFollower = SearchSiblings();
            }

            if (boneFollower == null)
            {
                boneFollower = SearchCousins();
            }

            if (boneFollower == null)
            {
                Debug.LogErrorFormat("Unable to find bone follower for shadow in: {0}", _transform.parent.name);
            }else
            {
                _boneFollowerFound = true;
            }

            ActorBrain actorBrain = GetComponentInParent<ActorBrain>();

            if (actorBrain != null)
            {
                actorBrain.actorShadow = this;
            }
        }


        if (fallowType == ShadowFallowType.Transform)
        {
            var pivotPos = _shadowTransform.localPosition;
            pivotPos.y = 0;
            basePivot = pivotPos;

            ActorBrain actorBrain = GetComponentInParent<ActorBrain>();

            if (actorBrain != null)
            {
                actorBrain.actorShadow = this;
            }
        }
    }

    //search for bone follower component amongst siblings
    BoneFollower SearchSiblings()
    {
        if (_transform.parent != null)
        {
            return _transform.parent.GetComponentInChildren<BoneFollower>();
        }

        return null;
    }

    //search for bone follower component amongst cousins
    BoneFollower SearchCousins()
    {
        if (_transform.parent != null && _transform.parent.parent != null)
        {
            return _transform.parent.parent.GetComponentInChildren<BoneFollower>();
        }

        return null;
    }

    void Update()
    {
        // The flag alternates each frame, so scale is recomputed every second frame while rotation
        // and position update every frame.
        _flipUpdate = !_flipUpdate;

        if (_flipUpdate)
        {
            float y;

            // Bone modes fall back to this transform's height when no BoneFollower was found.
            if (fallowType == ShadowFallowType.BoneFallower || fallowType == ShadowFallowType.Hitbox)
            {
                if (_boneFollowerFound)
                {
                    y = boneFollower.gameObject.transform.position.y;
                }
                else
                {
                    y = _transform.position.y;
                }                
            }
            else
            {
                y = _transform.position.y;
            }

            float SS = y / scallerDivide;
            float shadowModSacler = 1f;

            // The factor is 1/(SS+0.9) above SS 0.1 and 1 otherwise; at SS 0.1 both give 1, so
            // there is no jump. Example: y 3 with scallerDivide 3 gives SS 1 and a factor of
            // 1/1.9, about 0.53 of baseScale.
            if (SS > 0.1f)
            {
                shadowModSacler = 1f / (SS + 0.9f);
            }

            _shadowTransform.localScale = baseScale * shadowModSacler;
        }
        if (IsParentRotating && RotateTo90)
        {
            _shadowTransform.eulerAngles = SHADOW_ROTATION;
        }

        Vector3 position;

        // In Transform mode with a separate shadow object, the shadow follows this transform plus
        // basePivot; otherwise it keeps its own x and z.
        if (fallowType == ShadowFallowType.Transform && _shadowTransformDifferentFromTransform)
        {
            position = _transform.position + basePivot;
        }
        else
        {
            position = _shadowTransform.position;
        }

        position.y = 0.01f;
        _shadowTransform.position = position;
    }

    public void HideShadow()
    {
        shadow.gameObject.SetActive(false);
        // Deactivating this object also stops Update until ShowShadow reactivates it.
        gameObject.SetActive(false);
    }

    public void ShowShadow()
    {
        shadow.gameObject.SetActive(true);
        gameObject.SetActive(true);
    }
}
