/*
 * Moves the object from its starting position out to a random target and back, shaped by curve,
 * then picks a new target. Each axis offset lies within plus or minus distance on that axis. speed
 * is the length of one round trip in seconds.
 */
using System;
using UnityEngine;

public class Wiggle : MonoBehaviour {
	public AnimationCurve curve;
	public Vector3 distance;
	public float speed;

	Vector3 startPos;
	Vector3 toPos;
	float timeStart;

	void randomToPos()
	{
		toPos = startPos;
		toPos.x += UnityEngine.Random.Range(-1.0f, 1.0f)*distance.x;
		toPos.y += UnityEngine.Random.Range(-1.0f, 1.0f)*distance.y;
		toPos.z += UnityEngine.Random.Range(-1.0f, 1.0f)*distance.z;
		timeStart = Time.time;
	}


	void Start () {
		startPos = transform.position;
		randomToPos ();
	}

	void Update () {
		// With a linear curve and speed 2, at 1 s time is 0.5 and the object sits at the target;
		// at 1.5 s the second-half blend is 0.5, halfway back.
		float time = (Time.time - timeStart) / speed;
		float curveVal = curve.Evaluate(time);

		if (time > 1) {
			randomToPos();
		} else if (time < 0.5) {
			transform.position = Vector3.Lerp(startPos, toPos, curveVal*2);
		} else {
			transform.position = Vector3.Lerp(toPos, startPos, (curveVal-0.5f)*2);
		}
	}
}
