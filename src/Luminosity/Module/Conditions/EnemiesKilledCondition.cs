/*
 * Finishes once every listed actor has died, removing each from the list on its one-time death
 * event.
 */
using System.Collections.Generic;

public class EnemiesKilledCondition : ModuleCondition
{
    public List<ActorBrain> Actors;

    public override string Name
    {
        get
        {
            return "EnemiesKilledCondition";
        }
    }

    protected override void Start()
    {
        for (int i = 0; i < Actors.Count; i++)
        {
            ActorBrain actor = Actors[i];
            actor.Died.AddOneTime(ActorDied);
        }
    }

    private void ActorDied(ActorBrain actor, DeathHandler handler)
    {
        Actors.Remove(actor);
        // A list that is empty at start never finishes, because only a death triggers this check.
        if (Actors.Count == 0)
        {
            InvokeFinished();
        }
    }
}
