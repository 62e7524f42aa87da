/*
 * After base.Start, sets this pool's maxHp and hp to the sum of all Actors' maxHp, so it starts
 * full; an empty Actors list gives 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class SharedLifeBrain : lifeBrain
{
    public List<ActorBrain> Actors;

    protected override void Start()
    {
        base.Start();
        maxHp = 0;
        hp = 0;

        for(int i = 0; i < Actors.Count; i++)
        {
            ActorBrain actor = Actors[i];
            maxHp += actor.LifeBrain.maxHp;
        }

        hp = maxHp;
    }
}
