/*
 * Holds the power-ups an actor has collected, keyed by their Stat type. AddPowerUp applies Life
 * and Attack pickups at once and does not store them. It stores every other type and raises the
 * new-power-up notifications. UsePowerUp removes a stored one and raises OnUsePowerUp. The PowerUp
 * class is the serializable pickup data: an icon, a type and a value.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpManager
{
    public event System.EventHandler OnNewPowerUp;
    public event System.EventHandler OnUsePowerUp;

    private ActorBrain actor;
    private List<PowerUp> powerUps = new List<PowerUp>();

    public PowerUpManager(ActorBrain actor)
    {
        this.actor = actor;
    }

    /// <summary>
    /// Return list of Stat
    /// </summary>
    /// <param name="distinct">If true filters by type</param>
    /// <returns></returns>
    public List<PowerUp> GetListOfStats(bool distinct)
    {
        // Returns the internal list itself, so callers that change it change the manager's state.
        if (!distinct)
            return powerUps;

        List<PowerUp> ret = new List<PowerUp>();
        for (int i = 0; i < powerUps.Count; i++)
        {
            // Keeps only the first power-up of each type in list order. Life, Speed, Life gives
            // Life, Speed.
            bool found = true;
            for (int j = 0; j < ret.Count; j++)
            {
                if (ret[j].type == powerUps[i].type)
                {
                    found = false;
                }
            }
            if (found)
            {
                ret.Add(powerUps[i]);
            }
        }
        return ret;
    }

    public void AddPowerUp(PowerUp pu)
    {
        if (pu.type == Stat.Life)
        {
            // Life heals at once by Value scaled for the current region, rounded up, and is not
            // stored.
            var bonus = pu.Value * GameGod.I.BalancingData.GetHealingOrbScale(GameGod.I.Level.RegionName);
            actor.Heal(Mathf.CeilToInt(bonus), true);
            actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.PowerupUsed));
        }
        else if (pu.type == Stat.Attack)
        {
            // Attack fills the level experience and enables the ultimate, but only for a
            // VikingBrain. For any other actor it does nothing and is not stored.
            if (actor is VikingBrain)
            {
                var api = actor as VikingBrain;
                api.LevelManager.InstantMaxExp();
                api.SetAbleToUlti();
                actor.ActorEventsHub.Invoke(actor, new ActorEventsArgs(ActorEvents.NukeUsed));
            }
        }
        else
        {
            // Only types other than Life and Attack reach the list, and so only they can later be
            // found by GetPowerUp or used.
            powerUps.Add(pu);
            if (OnNewPowerUp != null)
                OnNewPowerUp(pu, null);
            actor.OnNewPowerUpGenericEvent.Invoke();
        }
    }

    /// <summary>
    /// If no power-up of this type is held, null is passed on. List.Remove then removes nothing,
    /// and OnUsePowerUp still fires with a null sender.
    /// </summary>
    public void UsePowerUp(Stat type)
    {
        PowerUp powerup = GetPowerUp(type);
        UsePowerUp(powerup);
    }

    public void UsePowerUp(PowerUp pu)
    {
        powerUps.Remove(pu);
        if (OnUsePowerUp != null)
            OnUsePowerUp(pu, null);
    }

    public int Count()
    {
        return powerUps.Count;
    }

    public PowerUp GetPowerUp(Stat type)
    {
        for (int i = 0; i < powerUps.Count; i++)
        {
            if (powerUps[i].type == type)
                return powerUps[i];
        }
        return null;
    }

    public bool HasPowerUp(Stat type)
    {
        PowerUp powerup = GetPowerUp(type);
        return powerup != null;
    }

    /// <summary>
    /// Drops the actor reference as well as the list.
    /// </summary>
    internal void Clear()
    {
        actor = null;
        powerUps.Clear();
    }
}

[System.Serializable]
public class PowerUp
{
    public Sprite icon;
    public Stat type;
    [Tooltip("Dotyczy tylko HP i Atk")]
    public float Value;
}
