/*
 * Finishes when each viking player has at least one viking, checked every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class EveryPlayerHasAVikingCondition : ModuleCondition
{
    public override string Name
    {
        get
        {
            return "EveryPlayerHasAVikingCondition";
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        if (IsFinished)
            return;

        List<VikingPlayer> vikingPlayers = GameplayPlayersManager.Instance.VikingPlayers;
        // With no viking players there is nothing to check, so it keeps waiting.
        if (vikingPlayers.Count < 1)
            return;

        int count = 0;

        for (int i = 0; i < vikingPlayers.Count; i++)
        {
            VikingPlayer player = vikingPlayers[i];
            if (player.VikingsCount > 0)
            {
                count++;
            }
        }

        // Example: three players with 2, 1 and 0 vikings give a count of 2, so it keeps waiting.
        if (count == vikingPlayers.Count)
        {
            InvokeFinished();
        }
    }
}
