/*
 * Mission objective event hookup using the base dispatch unchanged.
 */
using UnityEngine;

public class ActionOnMissionObjectiveEvent : ActionOnEvent<MissionObjective, MissionObjectiveEventsArgs, MissionObjectiveEvents>
{
}
