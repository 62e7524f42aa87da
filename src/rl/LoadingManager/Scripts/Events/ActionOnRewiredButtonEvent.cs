/*
 * Rewired button event hookup using the base dispatch unchanged.
 */
using UnityEngine;
using RogulikeMap;
using TMPro;

public class ActionOnRewiredButtonEvent : ActionOnEvent<RewiredButton, RewiredButtonEventsArgs, RewiredButtonEvents>
{
}
