/*
 * Stops the encounter referenced in the inspector each time it is invoked.
 */
using UnityEngine;

public class StopEncounterAction : EventAction {

	public Encounter Encounter;

	protected override void Act(EventActionArgs args = null)
	{
		Encounter.StopEncounter();
	}
}
