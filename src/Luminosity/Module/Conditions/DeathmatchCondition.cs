/*
 * Finishes when any viking player's valkyrie reaches KillCount kills, and passes the same target
 * to the game state watchman as its points to win.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DeathmatchCondition : ModuleCondition
{
    public int KillCount;

    public override string Name
    {
        get
        {
            return "DeathmatchCondition";
        }
    }

    protected override void Start()
    {
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        // Waits frame by frame because the watchman may not exist yet when Start runs.
        while (GameStateWatchman.Instance == null)
            yield return null;
            
        GameStateWatchman.Instance.dm_pointToWin = KillCount;
    }

    protected override void Update()
    {
        List<VikingPlayer> players = GameplayPlayersManager.Instance.VikingPlayers;

        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].Valkyrie.CountVikingsKilled >= KillCount)
            {
                InvokeFinished();
                return;
            }
        }
    }
}
