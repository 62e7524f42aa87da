/*
 * An empty player map event enum and its hub argument, which carries the event and an optional
 * other actor.
 */
namespace RogulikeMap
{
    public enum PlayerMapEvents
    {
    }

    public class PlayerMapEventsArgs : IEventHubArgument<PlayerMapEvents>
    {
        public PlayerMapEventsArgs(PlayerMapEvents e)
        {
            Event = e;
        }

        /// <summary>
        /// OtherActor stays null when the one-argument constructor is used.
        /// </summary>
        public PlayerMapEventsArgs(PlayerMapEvents e, IActorBrain otherActor)
        {
            Event = e;
            OtherActor = otherActor;
        }

        public PlayerMapEvents Event { get; protected set; }

        public IActorBrain OtherActor { get; protected set; }
    }
}
