/*
 * Introduction event hookup using the base dispatch with equality matching.
 */
using UnityEngine;

public class ActionOnIntroductionEvent : ActionOnEvent<IntroductionManager, EventHubArgument<IntroductionEvents>, IntroductionEvents>
{
	protected override bool EventsEqual( IntroductionEvents a, IntroductionEvents b )
	{
		return a == b;
	}
}
