/*
 * Removes its game object once the object has fallen well behind the left edge of play. After a
 * grace period of frames that restarts on each enable, Update checks at most once every
 * CheckEveySeconds, and only on every second frame. It compares the position with GameGlobals'
 * left limit minus destroyDistance and with the camera's left boundary. CleanUp runs once per
 * enable and waits a random number of frames before destroying the object, or returning it through
 * IResetable when returnToObjectPool is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class updateZ : MonoBehaviour
{
    int destroyDistance = 60;
    public bool DebugReporting = true;
    public bool DebugReportingAliveOnly = false;

    public bool returnToObjectPool = false;
    IResetable poolReset;

    /// <summary>
    /// Counted in frames, so it equals 8 seconds only at 60 frames per second.
    /// </summary>
    int IgnoreFirstFrames = 480; // 8 seconds
    float CheckEveySeconds = 2f;

	Transform Transform;
	float _counter;
	bool _cleanedUp;
	bool _flipUpdate;

	void Awake() {
		Transform = transform;
	}

	void OnEnable() {
		IgnoreFirstFrames = 480;
		_cleanedUp = false;
	}

	void Start() {
		_cleanedUp = false;

		if (returnToObjectPool) {
			// poolReset is looked up only here, so returnToObjectPool must already be set when
			// Start runs.
			poolReset = (IResetable)GetComponent(typeof(IResetable));
		}
	}

	void CleanUp() {
		if (_cleanedUp) { return; }

    _cleanedUp = true;
    StartCoroutine(DelayedCleanUp());
	}

IEnumerator DelayedCleanUp() {
	yield return null;

	// The integer Range excludes its maximum, giving 0 to 24 extra frames of wait.
	int randomCleanStart = UnityEngine.Random.Range(0, 25);
	for (int i = 0; i < randomCleanStart; i++) {
		yield return null;
	}

	if (!returnToObjectPool) {
		Destroy(gameObject);
	} else {
		poolReset.ReturnToPool();
	}
}


void Update() {
	if (IgnoreFirstFrames > 0) {
		IgnoreFirstFrames--;
		return;
	}

	_counter += Time.deltaTime;

	_flipUpdate = !_flipUpdate;
	if (_flipUpdate) { return; } // works on every second update

	if (_counter < CheckEveySeconds) { return; ; }
	// Subtracting keeps the overshoot: at 2.3 seconds the counter goes to 0.3 rather than 0.
	_counter -= CheckEveySeconds; // cut to not miss update with float imprecision

	// Example: a left limit of 100 and x of 39 gives 99 < 100, so the object is cleaned up.
	if ((Transform.position.x + destroyDistance) < GameGlobals.Global.ograniczenieLewe) {
		if (DebugReporting) {
			Debug.LogWarningFormat("UpdateZ cleaned up: {0} because it over {1} meters behind the left camera boundary.", gameObject.name, destroyDistance);
		}
		CleanUp();
		return;
	}

	var cameraMain = cameraScript.I;
	if (cameraMain == null) {
		return;
	}

	if (cameraMain.IsBehindLeftBoundary(Transform.position)) {
		CleanUp();
	}
  }
}
