/*
 * Player map event hookup using the base dispatch unchanged.
 */
using UnityEngine;
using RogulikeMap;

public class ActionOnPlayerMapEvent : ActionOnEvent<MapPlayerManager, PlayerMapEventsArgs, PlayerMapEvents>
{
}
