/*
 * Serializable settings telling a field effect whether to play by itself on Start and OnEnable,
 * whether to play at its own position, and which actor plays it.
 */
using System;

[Serializable]
public class EffectAutoplay
{
	public bool Use;
	public bool UseEffectPosition;
	public ActorBrain Actor;

	public EffectAutoplay()
	{

	}
}
