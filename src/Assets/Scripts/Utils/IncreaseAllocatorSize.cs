/*
 * Doubles the temp allocator's requested size once at Start, based on its current size.
 */
using UnityEngine;
using UnityEngine.Profiling;
public class IncreaseAllocatorSize : MonoBehaviour {
	// Use this for initialization
	void Start () {
        uint oldTempAllocatorSize = Profiler.GetTempAllocatorSize();
        Profiler.SetTempAllocatorRequestedSize(oldTempAllocatorSize * 2);
	}
	
}
