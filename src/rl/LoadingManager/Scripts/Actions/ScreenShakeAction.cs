/*
 * Shakes the main camera using a named preset. A missing preset name is logged, and a camera
 * without the shake component is silently ignored.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class ScreenShakeAction : EventAction
{
	public string ShakePresetName;

	protected override void Act( EventActionArgs args = null )
	{
		if(string.IsNullOrEmpty(ShakePresetName))
		{
			Debug.LogErrorFormat( "ShakePresetName not set in: {0}", gameObject.name );
			return;
		}

		ProCamera2DShake camShake = Camera.main.GetComponent<ProCamera2DShake>();
		if(camShake != null)
		{
			camShake.ShakeUsingPreset( ShakePresetName );
		}
	}
}
