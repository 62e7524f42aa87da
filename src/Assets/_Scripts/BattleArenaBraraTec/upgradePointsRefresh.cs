/*
 * Keeps a fixed array of player panels in step with the battle-arena players. Each frame, unless
 * input is blocked, every gameplay viking player is matched to the panel holding its input player,
 * which is initialised once, or else takes the first free panel. Then any Rewired player pressing
 * start who holds no panel is given the first free panel and announced to its join panel. Start
 * subscribes to lobby disconnects once the lobby manager exists, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class upgradePointsRefresh : MonoBehaviour
{
    public InGameJoinPanel.PlayerPanel[] playerPanel;

    private void Update()
    {
        // While input is blocked, neither the viking sync nor new joins run this frame.
        if ( GameGlobals.Global.blockUserInput )
        {
            return;
        }

        List<VikingPlayer> vikingPlayers = GameplayPlayersManager.Instance.VikingPlayers;
        for( int i = 0; i < vikingPlayers.Count;i++)
        {
            InGameJoinPanel.PlayerPanel panel = GetMyPanel(vikingPlayers[i]._player.InputPlayer);
            if ( panel != null )
            {
                if ( !panel.initialized )
                {
                    panel.Init(vikingPlayers[i]);
                }
            }
            else
            {
                panel = GetFirstEmptyPanel();
                panel.Init(vikingPlayers[i]);
            }
        }

        // The viking sync above still runs when Rewired has no player list yet.
        if (Rewired.ReInput.players == null)
        {
            return;
        }
        IList<Rewired.Player> rPlayers = Rewired.ReInput.players.Players;
        
        for ( int i = 0; i < rPlayers.Count; i++ )
        {
            Rewired.Player player = rPlayers[ i ];
            if ( player.GetButtonDown("Start") || player.GetButtonDown(28) )
            {
                // A press from a player who already holds a panel ends the whole Update, so later
                // players in the list are not checked until the next frame.
                foreach ( InGameJoinPanel.PlayerPanel panelIt in playerPanel )
                {
                    if ( panelIt.player == player )
                    {
                        return;
                    }
                }

                InGameJoinPanel.PlayerPanel panel = GetFirstEmptyPanel();

                panel.player = player;
                panel.joinPanel.PlayerJoining( player );
                
                continue;
            }
        }
    }

    /// <summary>
    /// Scans in array order and returns the first panel whose player is null, or null when every
    /// panel is taken.
    /// </summary>
    private InGameJoinPanel.PlayerPanel GetFirstEmptyPanel()
    {
        for ( int i = 0; i < playerPanel.Length; i++ )
        {
            if ( playerPanel[ i ].player == null )
            {
                return playerPanel[ i ];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by reference to the Rewired player and returns null when that player holds no panel.
    /// </summary>
    private InGameJoinPanel.PlayerPanel GetMyPanel( Rewired.Player player )
    {
        for ( int i = 0; i < playerPanel.Length; i++ )
        {
            if ( playerPanel[ i ].player == player )
            {
                return playerPanel[ i ];
            }
        }
        return null;
    }

    private void OnDestroy()
    {
        if ( LobbyPlayersManager.Instance != null )
        {
            LobbyPlayersManager.Instance.PlayerDisconnected.Remove( Instance_PlayerDisconnected );
        }
    }

    /// <summary>
    /// Checks once per frame until the lobby manager singleton exists, then subscribes to its
    /// disconnect event.
    /// </summary>
    private IEnumerator Start()
    {
        while ( LobbyPlayersManager.Instance == null )
        {
            yield return null;
        }
        LobbyPlayersManager.Instance.PlayerDisconnected.Add(Instance_PlayerDisconnected);
        GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.MakeBattleArena, 0, 0));// make battle arena
    }

    private void Instance_PlayerDisconnected(LobbyPlayer player )
    {
        player.profile.levelStatistics.ReportLevelEnd();
        InGameJoinPanel.PlayerPanel panel = GetMyPanel( player.InputPlayer );
        panel.Clean();
    }
}
