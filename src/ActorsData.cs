/*
 * Holds a designer-edited list of actor prefabs as ActorBrain components and finds them by
 * GameObject name. Each lookup scans the whole list. ActorsDataCache wraps one instance and stores
 * successful lookups in dictionaries, so a name that is found costs one scan. GetEntries turns
 * actors that set a PoolName into entries for GameObjectPool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "NewActorsData")]
public class ActorsData : ScriptableObject, GameObjectPool.IObjectPoolEntryProvider
{
    public List<ActorBrain> Actors;

    public ActorsData()
    { }

    public ActorBrain Get(string name)
    {
        // The scan compares GameObject names and returns the first match, so with duplicate names
        // the earlier list entry wins. It returns null when nothing matches.
        return Actors.FirstOrDefault(br => br.name == name);
    }

    public lifeBrain GetBrain(string name)
    {
        var br = Get(name);
        if (br == null)
        {
            Debug.LogErrorFormat("No actor defined for name: {0}", name);
            return null;
        }

        // If the matched prefab has no lifeBrain component, this returns null without logging.
        return br.GetComponent<lifeBrain>();
    }

    public ActorsDataCache GetCache()
    {
        return new ActorsDataCache(this);
    }

    public List<GameObjectPool.ObjectPoolEntry> GetEntries()
    {
        var list = new List<GameObjectPool.ObjectPoolEntry>(Actors.Count);
        foreach (var actor in Actors)
        {
            // Actors with an empty or null PoolName are skipped, so the returned list can be
            // shorter than Actors.
            if (string.IsNullOrEmpty(actor.PoolName))
                continue;

            list.Add(new GameObjectPool.ObjectPoolEntry
            {
                Count = 0,
                Name = actor.PoolName,
                Prefab = actor.gameObject,
            });
        }

        return list;
    }

    public class ActorsDataCache
    {
        private ActorsData _data;
        private Dictionary<string, ActorBrain> _brainsCache = new Dictionary<string, ActorBrain>();
        private Dictionary<string, lifeBrain> _lifeCache = new Dictionary<string, lifeBrain>();

        public ActorsDataCache(ActorsData data)
        {
            _data = data;
        }

        public ActorBrain Get(string name)
        {
            ActorBrain actor = null;
            // Only successful lookups are stored. A missing name is scanned for and logged again
            // on every call.
            if (!_brainsCache.TryGetValue(name, out actor))
            {
                actor = _data.Get(name);
                if (actor == null)
                {
                    Debug.LogErrorFormat("No actor defined for name: {0} - Add to Data/ActorsData/All", name);
                    return null;
                }

                _brainsCache.Add(name, actor);
            }

            return actor;
        }

        public lifeBrain GetBrain(string name)
        {
            lifeBrain brain = null;
            if (!_lifeCache.TryGetValue(name, out brain))
            {
                // When the name is missing, ActorsData.GetBrain logs an error and then this method
                // logs a second one.
                brain = _data.GetBrain(name);
                if (brain == null)
                {
                    Debug.LogErrorFormat("No actor defined for name: {0}- Add to Data/ActorsData/All", name);
                    return null;
                }

                _lifeCache.Add(name, brain);
            }

            return brain;
        }
    }
}
