/*
 * Map point event hookup using the base dispatch unchanged.
 */
using UnityEngine;
using RogulikeMap;

public class ActionOnMapPointEvent : ActionOnEvent<MapPoint, MapPointEventsArgs, MapPointEvents>
{
}
