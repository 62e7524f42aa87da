/*
 * Starts the current level's coroutine that loads the additional scene for the configured module
 * stage.
 */
using UnityEngine;

public class LoadAdditionalSceneAction : EventAction
{
	public ExternalModuleStage ExternalModuleStage;

	protected override void Act( EventActionArgs args = null )
	{
		Level level = GameGod.I.Level;
		StartCoroutine( level.LoadAdditionalScene( ExternalModuleStage ) );
	}
}
