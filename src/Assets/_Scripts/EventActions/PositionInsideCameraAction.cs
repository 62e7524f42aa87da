/*
 * Moves this object horizontally to a random offset from the camera position of one parallax
 * layer. The layer is chosen as a named child of the camera, picked by the exact value of the
 * layer mask.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class PositionInsideCameraAction : EventAction
{
    public LayerMask mask;
    ParallaxSpeedTarget _target;
    public Range rangeFromCenter;

	private ParallaxSpeedTarget GetTarget(string t){
		return ProCamera2D.Instance.transform.Find(t).GetComponent<ParallaxSpeedTarget>();
	}

    protected override void Act(EventActionArgs args = null)
    {
		// Only these exact mask values select a target. Any other value leaves _target as an
		// earlier call set it.
		if (mask.value == 2048)
		{
			_target = GetTarget("ParallaxCamera (0.5)");
		}
		else if (mask.value == 4096)
		{
			_target = GetTarget("ParallaxCamera (0.4)");
		}
		else if (mask.value == 512)
		{
			_target = GetTarget("ParallaxCamera (0.9)");
		}
		else if (mask.value == 1024)
		{
			_target = GetTarget("ParallaxCamera (0.8)");
		}
		else if (mask.value == 8192)
		{
			_target = GetTarget("ParallaxCamera (1.3)");
		}
		else if (mask.value == 134217728)
		{
			_target = GetTarget("ParallaxCamera (1.1)");
		}

        transform.position = new Vector2(_target.CameraPosition.x + rangeFromCenter.RandomValue, _target.CameraPosition.y);
    }
}
