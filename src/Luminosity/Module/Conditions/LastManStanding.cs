/*
 * Finishes when all but one viking player's valkyrie is dead, and adds additionalPointsForStand to
 * the kill count of each valkyrie still alive.
 */
using UnityEngine;
using System.Collections.Generic;

public class LastManStanding : ModuleCondition
{
    public int additionalPointsForStand;

    public override string Name
    {
        get
        {
            return "LastManStanding";
        }
    }

    protected override void Start()
    {
        
    }

    protected override void Update()
    {
        if (IsFinished)
            return;

        List<VikingPlayer> players = GameplayPlayersManager.Instance.VikingPlayers;
        int deadCounter = 0;
        
        // Count dead players
        for (int i = 0; i < players.Count; i++)
        {
            if (!players[i].Valkyrie.IsAlive())
            {
                deadCounter++;
            }
        }

        // Finish if all but one players are dead
        if (deadCounter > 0 && deadCounter + 1 >= players.Count)
        {
            // Winner players gets points
            for (int i = 0; i < players.Count; i++)
            {
                // Example: with four players and three dead, 3 + 1 >= 4, so the one survivor is
                // credited; with two players one death is enough, and if every valkyrie is dead
                // nobody is credited.
                if (players[i].Valkyrie.IsAlive())
                {
                    players[i].Valkyrie.CountVikingsKilled += additionalPointsForStand;
                }
            }

            InvokeFinished();
        }
    }
}
