using System.Collections.Generic;
using UnityEngine;

namespace RogulikeMap
{
    /// <summary>A place on the roguelike map: the level it leads to, where it leads next, and whether it is unlocked.</summary>
    public class MapPoint : MonoBehaviour, IHaveEventHub<MapPoint, MapPointEventsArgs, MapPointEvents>
    {
        public SceneField Level;
        public List<MapPoint> Next = new List<MapPoint>();
        public bool unlocked;

        private readonly EventHub<MapPoint, MapPointEventsArgs, MapPointEvents> _eventHub = new EventHub<MapPoint, MapPointEventsArgs, MapPointEvents>();

        public EventHub<MapPoint, MapPointEventsArgs, MapPointEvents> EventHub
        {
            get { return _eventHub; }
        }
    }
}
