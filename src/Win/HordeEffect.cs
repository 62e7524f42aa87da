/*
 * Summons a horde when played. The actor's name, stripped of "(Clone)", is looked up in the horde
 * summoning table for the current region. Ceil(effect.Value) of the resulting unit are requested
 * on the right side. The summons need a threat: the actor's existing one, or else a random
 * player's possessed actor or Valkyrie actor, added with weight 10. Throttle is passed to the
 * distributed call and pauses spawning while the field is crowded.
 */
using System.Collections.Generic;
using UnityEngine;

public class HordeEffect : EffectBehaviour
{
    
    ReinforcementsCallingTracker _tracker = null;
    List<ActorBrain> _allEnemies = new List<ActorBrain>();
    
    public override void Play(
        ActorBrain actor, 
        ActorBrain target, 
        EffectDefinition effect, 
        Vector3? targetPosition = null, 
        EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);
        
        var data = new ReinforcementData();
        var refName = actor.name.Replace("(Clone)", string.Empty);

        refName = GameGod.I.BalancingData.HordeSummoningTable.Get(refName, GameGod.I.Level.RegionName);
        
        // Rounding up means a Value of 2.1 requests 3 units.
        var effectiveCount = Mathf.CeilToInt(effect.Value);
        
        data.Reinforcments.Add(new Reinforcement { Name = refName, Count = effectiveCount, CountPerPlayer = 0, SpawnSide = SpawnSide.Right });
        
        var threat = (ActorBrain) null;
        
        if (actor.Threat == null)
        {
            var player = GameplayPlayersManager.Instance.VikingPlayers.RandomElement();
        
            if (player.Possessed != null)
            {
                threat = player.Possessed;
            }
            else
            {
                threat = player.Valkyrie.Actor;
            }
        
            actor.AddThreat(threat, 10, true);
        }
        else
        {
            threat = actor.Threat;
        }
        
        var throttle = new System.Func<bool>(Throttle);
        
        _tracker = GameGod.I.CallForReinforcmentsDistributed(data, threat, null, null, throttle);
    }

    public bool Throttle()
    {
        cameraScript.I.GetAllEnemiesNoAlloc(false, _allEnemies);
        
        var count = _allEnemies.Count + _tracker.AboutToSummon;
        
        // For example, 5 enemies on screen plus 3 pending summons make 8, which exceeds 7 and
        // throttles.
        var overthrottle = count > 7;
        
        _allEnemies.Clear();
        
        return overthrottle;
    }
}
