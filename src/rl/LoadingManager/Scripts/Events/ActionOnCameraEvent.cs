/*
 * Camera-collider event hookup that keeps the base action dispatch and matches events by equality.
 */
using UnityEngine;

public class ActionOnCameraEvent : ActionOnEvent<CameraEventCollider, CameraEventsArgs, CameraEvents>
{
	protected override bool EventsEqual( CameraEvents a, CameraEvents b )
	{
		return a == b;
	}
}
