/*
 * The soul-event form of the activate-on-event handler, keyed by SoulEvents.
 */
using UnityEngine;

public class ActivateObjectOnSoulEvent : ActivateObjectOnEvent<VikingSoul, SoulEventArgs, SoulEvents>{}
