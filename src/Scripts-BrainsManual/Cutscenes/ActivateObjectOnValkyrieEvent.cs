/*
 * The Valkyrie-event form of the activate-on-event handler, keyed by ValkyrieEvents.
 */
using UnityEngine;

public class ActivateObjectOnValkyrieEvent: ActivateObjectOnEvent<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>{}
