/*
 * Map experience slider event hookup using the base dispatch.
 */
using UnityEngine;

public class ActionOnMapExpEvent : ActionOnEvent<MapExpSlider, GloryBarEventArgs, GloryBarEvents>
{
}
