/*
 * On start, rebuilds the objective panel from a list asset by checking each objective against the
 * game profile's active objectives and story statuses. Objectives that are already active are
 * shown at once. After that, those whose closing status has been reached are removed from the
 * profile and closed one by one. Objectives whose opening status is now met are then added to the
 * profile and opened one by one, with a fixed delay before each step. MapObjective reads the
 * profile on every call to answer whether an objective is active, opened or closed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class MapObjectivesManager : MonoBehaviour {
	public MapObjectivesList MapObjective;
	public GameObject objectivePrefab;
	/// <summary>
	/// Seconds waited before each close step and each open step in Refresh.
	/// </summary>
	public float AddintTimeRecursive = 1;

	// Use this for initialization
	void Start() {
		StartCoroutine(Refresh());
	}

	/// <summary>
	/// All objectives are sorted first and animated later, so every already-active entry exists
	/// before any close or open event fires. Example with a delay of 1: two objectives to close and
	/// one to open fire their events at about 1, 2 and 3 seconds.
	/// </summary>
	IEnumerator Refresh() {
		List<MissionObjective> objToDelete = new List<MissionObjective>();
		List<MapObjective> objToOpen = new List<MapObjective>();
		foreach (var objective in MapObjective.objectives) {
			if (objective.isActive) {
				var obj = Instantiate<GameObject>(objectivePrefab, this.transform);
				var mo = obj.GetComponent<MissionObjective>();
				mo.SetTitle(objective);
				// Active objectives get the already-open event instead of the open event, because
				// they were opened on an earlier visit.
				mo.EventHub.Invoke(mo, new MissionObjectiveEventsArgs(MissionObjectiveEvents.EventAlreadyOpen));
				if (objective.isClosed) {
					objToDelete.Add(mo);
				}
				continue;
			} else if (!objective.isActive && objective.isOpened && !objective.isClosed) {
				objToOpen.Add(objective);
			}
		}
		foreach (var mobj in objToDelete) {
			// Uses objectiveName, which SetTitle copied from statusName, so the key that isActive
			// checks is the one removed. The removal happens before the delay and the close event
			// after it.
			GameProfileManager.Instance.gameProfile.activeObjectives.Remove(mobj.objectiveName);
			yield return new WaitForSeconds(AddintTimeRecursive);
			mobj.EventHub.Invoke(mobj, new MissionObjectiveEventsArgs(MissionObjectiveEvents.EventClose));
			continue;
		}

		foreach (var objective in objToOpen) {
			yield return new WaitForSeconds(AddintTimeRecursive);
			// The name is added after the delay, just before the entry is created and its open
			// event is raised.
			GameProfileManager.Instance.gameProfile.activeObjectives.Add(objective.statusName);
			var obj = Instantiate<GameObject>(objectivePrefab, this.transform);
			var mo = obj.GetComponent<MissionObjective>();
			mo.SetTitle(objective);
			mo.EventHub.Invoke(mo, new MissionObjectiveEventsArgs(MissionObjectiveEvents.EventOpen));
			continue;
		}
		yield return null;
	}
}

[System.Serializable]
public class MapObjective {
	public string statusName;
	public StoryStatus storyStatusToOpen;
	public StoryStatus storyStatusToClose;
	[SerializeField]
	string DescritpionKey;
	public string GetDescritption() {
		return LocalizationDictionary.I.Get(DescritpionKey);
	}
	/// <summary>
	/// True when statusName is in the profile's activeObjectives. The list is read on every call,
	/// so the answer changes as Refresh adds or removes names.
	/// </summary>
	public bool isActive { get { return GameProfileManager.Instance.gameProfile.activeObjectives.Contains(statusName); } }
	public bool isOpened {
		get {
			// With no opening status, the objective counts as opened from the start.
			if (string.IsNullOrEmpty((string)storyStatusToOpen) || GameProfileManager.Instance.gameProfile.StoryStatusExists(storyStatusToOpen)) {
				return true;
			}
			return false;
		}
	}
	public bool isClosed {
		get {
			// With no closing status, the objective never closes. Otherwise it closes once that
			// status exists in the profile.
			if (!string.IsNullOrEmpty((string)storyStatusToClose) && GameProfileManager.Instance.gameProfile.StoryStatusExists(storyStatusToClose)) {
				return true;
			}
			return false;
		}
	}
}
