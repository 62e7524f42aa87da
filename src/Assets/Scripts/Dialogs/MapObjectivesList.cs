/*
 * A ScriptableObject asset that holds the ordered list of objectives MapObjectivesManager reads.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ObjectivesList", menuName = "RoguliteWorld/Objectives List", order = 1)]
public class MapObjectivesList : ScriptableObject {
	public List<MapObjective> objectives;
}
