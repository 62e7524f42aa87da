/*
 * An empty map-point event enum and its hub argument, which carries the event and an optional
 * other actor.
 */
namespace RogulikeMap
{
    public enum MapPointEvents
    {
    }

    public class MapPointEventsArgs : IEventHubArgument<MapPointEvents>
    {
        public MapPointEventsArgs(MapPointEvents e)
        {
            Event = e;
        }

        /// <summary>
        /// OtherActor stays null when the one-argument constructor is used.
        /// </summary>
        public MapPointEventsArgs(MapPointEvents e, IActorBrain otherActor)
        {
            Event = e;
            OtherActor = otherActor;
        }

        public MapPointEvents Event { get; protected set; }

        public IActorBrain OtherActor { get; protected set; }
    }
}
