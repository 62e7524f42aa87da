/*
 * Message brain event hookup using the base dispatch unchanged.
 */
using UnityEngine;

public class ActionOnMessageBrainEvent : ActionOnEvent<messagesBrain, MessageBrainEventsArgs, MessageBrainEvents>
{
}
