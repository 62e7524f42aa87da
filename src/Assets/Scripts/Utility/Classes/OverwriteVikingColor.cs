/*
 * Waits 0.1 s after start, then applies the colour as hair colour to the first child
 * SkeletonAnimation.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class OverwriteVikingColor : MonoBehaviour {

    public Color color;

    IEnumerator Start ()
    {
        yield return new WaitForSeconds(0.1f);

        SkeletonAnimation skeletonAnm = GetComponentInChildren<SkeletonAnimation>();
        VikingSkeletonUtils.SetHairColor(skeletonAnm, color);
    }
	
}
