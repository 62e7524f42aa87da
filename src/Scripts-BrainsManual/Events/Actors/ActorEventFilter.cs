/*
 * Decides whether an actor event passes, based on the sender's actor type and whether a player
 * possesses it. Both checks must hold, and either can be switched off.
 */
using GameGlobals;
using UnityEngine;


public class ActorEventFilter : EventFilters<ActorBrain, ActorEventsArgs, ActorEvents>
{
    [EnumFlag]
    public ActorType TypeRequired;

    public bool IsPossessed;

    public bool RequirePossessed = true;

    public override bool IsMatch(ActorBrain sender, ActorEventsArgs args)
    {
        bool match = true;

        // A TypeRequired of 0 accepts any type. Otherwise the sender's ActorType must be one of
        // the set flags.
        if (this.TypeRequired != 0)
        {
            match = TypeRequired.IsFlagSet(sender.ActorType);
        }
        
        // For example, with RequirePossessed on and IsPossessed off, only actors with no Player
        // pass.
        if (RequirePossessed)
        {
            var isPossessed = sender.Player != null;
            var possessedMatch = isPossessed == IsPossessed;
            match = match && possessedMatch;
        }

        return match;
    }
}
