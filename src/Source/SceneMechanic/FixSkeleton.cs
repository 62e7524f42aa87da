/*
 * When the application regains focus, waits one frame and then forces the SkeletonRenderer on this
 * object to rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FixSkeleton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    IEnumerator OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            yield return null;
            var skeleton = GetComponent<SkeletonRenderer>();
            skeleton.InvokeRebuild();
        }
    }
}
