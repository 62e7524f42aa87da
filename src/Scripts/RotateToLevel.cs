/*
 * In the GU_Garden region, sets a 1-degree local roll about z, both on Start and whenever the
 * object is enabled; without a GameGod instance nothing changes.
 */
using UnityEngine;

public class RotateToLevel : MonoBehaviour {
    
	void Start () {

        if (GameGod.I != null)
        {
            if (GameGod.I.Level.RegionName == RegionNames.GU_Garden)
            {
                transform.localRotation = Quaternion.Euler(0, 0, 1);
            }
        }
	}

    void OnEnable()
    {
        if (GameGod.I != null)
        {
            if (GameGod.I.Level.RegionName == RegionNames.GU_Garden)
            {
                transform.localRotation = Quaternion.Euler(0, 0, 1);
            }
        }
    }
}
