/*
 * Static predicate that decides whether a target actor matches a set of ActorSearchConditions
 * flags for a requesting actor. Resolve handles dead targets first and then tests each set flag in
 * turn, returning false at the first test that fails. The helper tests read the target's
 * ActorState, or its chase count for the flanker check.
 */
using UnityEngine;

public static class ActorSearch
{
    public static bool Resolve(ActorSearchConditions conditions, ActorBrain requester, ActorBrain target, Vector3 targetPosition)
    {
        // The comparison is exact equality on the whole mask. Only this exact three-flag
        // combination accepts a dead target, and it returns true at once. With any other mask a
        // dead target fails. For example, hp 0 with exactly this mask gives true, and hp 0 with
        // Possessed alone gives false.
        if (conditions == (ActorSearchConditions.HasRoomForFlanker | ActorSearchConditions.Berserker | ActorSearchConditions.PossessedOrBerserker))
        {
            if (target.LifeBrain.hp <= 0)
            {
                return true;
            }
        }
        else if (target.LifeBrain.hp <= 0)
        {
            return false;
        }

        // A living target with no flags set always matches.
        if (conditions == ActorSearchConditions.None)
        {
            return true;
        }

        // The flags combine with AND, so every set flag must pass. Adding flags narrows the match
        // rather than widening it.
        if ((conditions & ActorSearchConditions.Possessed) != ActorSearchConditions.None)
        {
            if (!IsPossessed(requester, target, targetPosition))
            {
                return false;
            }
        }

        if ((conditions & ActorSearchConditions.HasRoomForFlanker) != ActorSearchConditions.None)
        {
            if (!HasRoomForFlanker(requester, target))
            {
                return false;
            }
        }
        
        if ((conditions & ActorSearchConditions.Berserker) != ActorSearchConditions.None)
        {
            if (!IsBerserker(requester, target, targetPosition))
            {
                return false;
            }
        }
        
        if ((conditions & ActorSearchConditions.NeedRescue) != ActorSearchConditions.None)
        {
            if (!IsNeedRescue(requester, target, targetPosition))
            {
                return false;
            }
        }

        if ((conditions & ActorSearchConditions.PossessedOrBerserker) != ActorSearchConditions.None)
        {
            if (!IsPossessedOrBerserker(requester, target, targetPosition))
            {
                return false;
            }
        }
        
        return true;
    }

    public static bool IsPossessed(ActorBrain requester, ActorBrain target, Vector3 targetPosition)
    {
        return target.AffectedStats.ActorState == ActorState.Possessed;
    }

    /// <summary>
    /// The target has room while fewer than GameGod.I.MaxChaseCount actors are chasing it. A
    /// requester that already targets it also passes, so its own chase slot still counts. Example:
    /// with a max of 3 and a count of 3, the check is true only if requester.CurrentTarget is this
    /// target.
    /// </summary>
    public static bool HasRoomForFlanker(ActorBrain requester, ActorBrain target)
    {
        if (target.ChasingMeCount < GameGod.I.MaxChaseCount)
        {
            return true;
        }

        if (requester.CurrentTarget == target)
        {
            return true;
        }

        return false;
    }
    
    public static bool IsBerserker(ActorBrain requester, ActorBrain target, Vector3 targetPosition)
    {
        return target.AffectedStats.ActorState == ActorState.Berserker;
    }
    
    public static bool IsNeedRescue(ActorBrain requester, ActorBrain target, Vector3 targetPosition)
    {
        return target.AffectedStats.ActorState == ActorState.NeedsRescue;
    }

    /// <summary>
    /// Passes when the target's single ActorState is either Berserker or Possessed.
    /// </summary>
    public static bool IsPossessedOrBerserker(ActorBrain requester, ActorBrain target, Vector3 targetPosition)
    {
        ActorState state = target.AffectedStats.ActorState;
        return state == ActorState.Berserker || state == ActorState.Possessed;
    }
}
