using UnityEngine;

namespace RogulikeMap
{
    /// <summary>The players' marker on the map: stands on a map point and travels to the next ones.</summary>
    public class MapPlayerManager : MonoBehaviour, IHaveEventHub<MapPlayerManager, PlayerMapEventsArgs, PlayerMapEvents>
    {
        public MapPoint Current;

        private readonly EventHub<MapPlayerManager, PlayerMapEventsArgs, PlayerMapEvents> _eventHub = new EventHub<MapPlayerManager, PlayerMapEventsArgs, PlayerMapEvents>();

        public EventHub<MapPlayerManager, PlayerMapEventsArgs, PlayerMapEvents> EventHub
        {
            get { return _eventHub; }
        }
    }
}
