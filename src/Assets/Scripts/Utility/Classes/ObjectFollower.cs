/*
 * Each frame moves this object toward the target by at most maxDistanceDelta units, copying only
 * unlocked axes. With no target it stays put.
 */
using UnityEngine;

public class ObjectFollower : MonoBehaviour
{
    public GameObject target;
    public float maxDistanceDelta;
    public bool lockX; 
    public bool lockY; 
    public bool lockZ;

	// Update is called once per frame
	void Update ()
	{
	    if (target != null)
	    {
	        // The step is limited on all three axes before locking, so a large gap on a locked
	        // axis shortens the step on the others.
	        var pos = Vector3.MoveTowards(transform.position, target.transform.position, maxDistanceDelta);
            var final = transform.position;
	        if (!lockX)
	        {
	            final.x = pos.x;
	        }

	        if (!lockY)
	        {
	            final.y = pos.y;
	        }

	        if (!lockZ)
	        {
	            final.z = pos.z;
	        }

	        transform.position = final;
	    }
	}
}
