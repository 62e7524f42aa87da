/*
 * A UI entry for one objective. SetTitle fills the label with the objective's localized
 * description and records its status name. Callers such as MapObjectivesManager raise open, close
 * or already-open events on the exposed event hub. The context menu items raise the same events by
 * hand from the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionObjective : MonoBehaviour, IHaveEventHub<MissionObjective, MissionObjectiveEventsArgs, MissionObjectiveEvents> {
	public Text label;
	/// <summary>
	/// Set by SetTitle at runtime, so it is hidden in the inspector. MapObjectivesManager uses it
	/// as the key to remove from the profile.
	/// </summary>
	[HideInInspector]
	public string objectiveName;
	public EventHub<MissionObjective, MissionObjectiveEventsArgs, MissionObjectiveEvents> _eventHub = new EventHub<MissionObjective, MissionObjectiveEventsArgs, MissionObjectiveEvents>();

	public EventHub<MissionObjective, MissionObjectiveEventsArgs, MissionObjectiveEvents> EventHub {
		get {
			return _eventHub;
		}
	}

	public void SetTitle(MapObjective objective) {
		label.text = objective.GetDescritption();
		objectiveName = objective.statusName;
	}


	//TESTS
	[ContextMenu("EventOpen")]
	public void TestEventOpen() {
		this.EventHub.Invoke(this, new MissionObjectiveEventsArgs(MissionObjectiveEvents.EventOpen));
	}
	[ContextMenu("EventClose")]
	public void TestEventClose() {
		this.EventHub.Invoke(this, new MissionObjectiveEventsArgs(MissionObjectiveEvents.EventClose));
	}
	[ContextMenu("EventAlreadyActive")]
	public void TestEventAddActive() {
		this.EventHub.Invoke(this, new MissionObjectiveEventsArgs(MissionObjectiveEvents.EventAlreadyOpen));
	}
}
