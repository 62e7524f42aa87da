/*
 * Acts as the scene's single game-state watcher. Every frame it checks whether the players have
 * lost, and once the game ends, by that loss or by a call to GameWon, it runs a coroutine that
 * closes the level. That coroutine blocks cinematic input, raises a win or lose event through the
 * hub, plays victory animations on a win, and folds each player's level statistics into their game
 * statistics and into one shared achievement report. It then sends analytics, makes players
 * immortal on a win, picks the summary type and activates the summary screen. The static Instance
 * and SingletonExists are set in Awake and cleared only by the owning instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DFV.Localization;

public class GameStateWatchman : MonoBehaviour,
    IHaveEventHub<GameStateWatchman, EventHubArgument<GameStateWatchmenEvents>, GameStateWatchmenEvents>
{
    /// <summary>
    /// Set only by GameOver; once it is true, CheckGameOver skips its tests.
    /// </summary>
    private bool _gameOver = false;
    public static bool SingletonExists = false;
    public static GameStateWatchman Instance;

    [HideInInspector]
    public int dm_pointToWin;

    public EventHub<GameStateWatchman, EventHubArgument<GameStateWatchmenEvents>, GameStateWatchmenEvents>
        GameGodEventsHub =
            new EventHub<GameStateWatchman, EventHubArgument<GameStateWatchmenEvents>, GameStateWatchmenEvents>();

    [Header("Object references")]
    public SummaryScreen.SummaryScreenEvents summaryScreen;

    public float timeBeforeVictory = 0.5f;
    public float victoryDuration = 2f;

    public virtual EventHub<GameStateWatchman, EventHubArgument<GameStateWatchmenEvents>, GameStateWatchmenEvents>
        EventHub
    {
        get { return GameGodEventsHub; }
    }

    public bool gameOver
    {
        get { return _gameOver; }
    }

    public bool SummaryShown { get; protected set; }

    private void Awake()
    {
        // The hub is registered before the duplicate check, so a second instance still registers
        // its hub but neither replaces Instance nor loads the summary trees.
        GlobalEventHubResolver.I.RegisterEventHub(this);
        if ( Instance != null )
        {
            Debug.LogError( "Another GameStateWatchman on scene", gameObject );
            return;
        }
        
        // Summary trees are loaded up front, and only by the instance that becomes the singleton.
        if ( summaryScreen != null )
        {
            summaryScreen.LoadTrees();
        }
        
        SingletonExists = true;
        SummaryShown = false;
        Instance = this;
        IsGameWon = false;
        _gameOver = false;
    }

    private void Start()
    {
        GameProfileManager.Instance.SetRichStatus( "Valhalla" );
        if ( GameProfileManager.Instance.gameProfile.deathMatchProfile.isDeathMatch )
        {
            
            string title = LocalizationDictionary.I.Get( "deathmatch.welcomeText" );
            OnScreenTimer.Instance.ShowTitle( title, 10 );
        }
    }

    void Update()
    {
        CheckGameOver();
    }

    /// <summary>
    /// The rule depends on the mode. Normally the game is lost only when no player's Valkyrie is
    /// alive, while in roguelike mode one dead Valkyrie ends it. With two players and one dead
    /// Valkyrie, normal play continues and roguelike play ends. Nothing happens with no players,
    /// with either manager missing, or after a game over.
    /// </summary>
    private void CheckGameOver()
    {
        if ( GameProfileManager.Instance == null )
        {
            return;
        }
        if ( GameplayPlayersManager.Instance == null )
        {
            return;
        }
        List<VikingPlayer> vikingPlayers = GameplayPlayersManager.Instance.VikingPlayers;
        if ( vikingPlayers.Count > 0 && !_gameOver )
        {
            if ( !GameProfileManager.Instance.gameProfile.itsRoguelike )
            {
                for ( int i = 0; i < vikingPlayers.Count; i++ )
                {
                    if ( vikingPlayers[i].Valkyrie.IsAlive() )
                    {
                        return;
                    }
                }

                GameOver();
                return;
            }
			else
			{
                for ( int i = 0; i < vikingPlayers.Count; i++ )
                {
                    if ( !vikingPlayers[i].Valkyrie.IsAlive() )
                    {
                        GameOver();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The flag is set before the coroutine starts, so the per-frame check cannot start a second
    /// summary.
    /// </summary>
    public void GameOver()
    {
        _gameOver = true;
        GameProfileManager.Instance.SetRichStatus( "JustDied" );
        StartCoroutine(ShowSummaryScreen());
    }

    /// <summary>
    /// Starts the winning path of the summary coroutine; IsGameWon becomes true only later, inside
    /// that coroutine.
    /// </summary>
    public void GameWon()
    {
        StartCoroutine(ShowSummaryScreen( true ));
    }

    public  bool IsGameWon { get; protected set; }

    public IEnumerator ShowSummaryScreen(bool gameWon = false)
    {
        // In challenge mode a win is handled as a loss: it gets the lose event, no victory
        // animations and loss analytics.
        if ( gameWon && GameProfileManager.Instance.gameProfile.deathMatchProfile.isChallangeMode )
        { 
            // win does not exist on this mode
            gameWon = false;
        }
        
        GameGlobals.Global.blockUserInputCinematic = true;
        
        // The win or lose event is raised one frame after input is blocked.
        yield return null;

        if ( gameWon )
        {
            EventHub.Invoke(this, new EventHubArgument<GameStateWatchmenEvents>(GameStateWatchmenEvents.LevelWin));
            
        }
		else
		{
            EventHub.Invoke(this, new EventHubArgument<GameStateWatchmenEvents>(GameStateWatchmenEvents.LevelLose));
        }

        // Playing Win Animations for vikings and followers
        if ( gameWon )
        {
            // With the default fields, the winning path waits 0.5 s, plays the animations, then
            // waits 2 s more, so the rest of the summary work starts about 2.5 s after the event.
            yield return new WaitForSeconds( timeBeforeVictory );
            // An entry plays the animation only if it is non-null, is a VikingBrain and is alive;
            // other actors from the camera list are skipped.
            ActorBrain[] vikings = cameraScript.I.GetAllVikings();
            for ( int i = 0; i < vikings.Length; i++ )
            {
                if ( vikings[ i ] == null )
                {
                    continue;
                }
                VikingBrain viking = vikings[ i ] as VikingBrain;
                if ( viking == null )
                {
                    continue;
                }
                if ( viking.IsAlive() )
                {
                    viking.PlayVictoryAnimation();
                }
            }
            
            foreach ( FollowerBrain follower in GameGod.I.LivingFollowers )
            {
                follower.PlayVictoryAnimation();
            }
            
            yield return new WaitForSeconds( victoryDuration );
        }
        
        if ( GameGod.I.bossHpBar.gameObject.activeSelf )
        {
            GameGod.I.bossHpBar.gameObject.SetActive( false );
        }

        List<VikingPlayer> vPlayers = GameplayPlayersManager.Instance.VikingPlayers;

        // One report is shared by all players. hitRatio keeps the highest player ratio, so ratios
        // of 0.4 and 0.7 report 0.7, and each flag becomes true if any single player meets its
        // condition. The report is sent on a loss too, with none of the win-only fields set here.
        var achievementStatsChangedArgs =
            new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.CompleteSave, 0, 0);

        for ( int i = 0; i < vPlayers.Count; i++ )
        {
            VikingPlayer currVikPlay = vPlayers[i];

            // Each player's level statistics are closed and added into their game statistics
            // whether the level was won or lost.
            currVikPlay.PlayerProfile.levelStatistics.ReportLevelEnd();
            currVikPlay.PlayerProfile.levelStatistics.LeaveVikingTime();

            currVikPlay.PlayerProfile.gameStatistics += currVikPlay.PlayerProfile.levelStatistics;

            if ( gameWon )
            {
                if ( achievementStatsChangedArgs.hitRatio < currVikPlay.PlayerProfile.levelStatistics.HitRatio )
                {
                    achievementStatsChangedArgs.hitRatio = currVikPlay.PlayerProfile.levelStatistics.HitRatio;
                }

                // An empty timeArray sets levelMadeAsValkyria. A non-empty one with an empty
                // dieArray sets levelMadeWithoutDying, and vikingType then holds the viking type
                // of the last such player who has a viking.
                if ( currVikPlay.PlayerProfile.levelStatistics.timeArray.Count == 0 )
                {
                    achievementStatsChangedArgs.levelMadeAsValkyria = true;
                }

                if ( currVikPlay.PlayerProfile.levelStatistics.timeArray.Count != 0 &&
                     currVikPlay.PlayerProfile.levelStatistics.dieArray.Count == 0 )
                {
                    achievementStatsChangedArgs.levelMadeWithoutDying = true;
                    if ( currVikPlay.Viking != null )
                    {
                        achievementStatsChangedArgs.vikingType = currVikPlay.Viking.VikingType;
                    }
                }

                if ( currVikPlay.PlayerProfile.levelStatistics.gettingHit == 0 )
                {
                    achievementStatsChangedArgs.levelWithoutBeingHit = true;
                }
				
                if ( currVikPlay.DontMoveLeftYet == true )
                {
                    achievementStatsChangedArgs.iMovedOnlyRight = true;
                }
            }
        }

        if ( gameWon )
        {
            // Win analytics carry only the first player's level statistics, so this path expects
            // at least one player.
            AnalyticsProxy.ReportLevelWon( SceneManager.GetActiveScene().name, vPlayers[0].PlayerProfile.levelStatistics );
        }
        else
        {
            AnalyticsProxy.ReportLevelLost( SceneManager.GetActiveScene().name, GameGod.I.Level.CurrentModule.name );
        }

        GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(
            achievementStatsChangedArgs);
        // type completedSave


        if ( gameWon )
        {
            // Every player's Valkyrie life, and the viking's life when one exists, is made
            // immortal. A Valkyrie victory animation plays only for a player without a viking
            // whose Valkyrie is alive.
            IsGameWon = true;
            List<VikingPlayer> players = GameplayPlayersManager.Instance.VikingPlayers;
            for ( int i = 0; i < players.Count; i++ )
            {
                VikingPlayer player = players[i];
                VikingBrain viking = player.Viking;
                if ( viking != null )
                {
                    // Viking cannot die on victory
                    viking.LifeBrain.immortal = true;
                }
                else
                {
                    // play the funny animation on Valkyrie Victory
                    if ( player.Valkyrie.Actor.IsAlive() )
                    {
                        player.Valkyrie.Actor.PlayVictoryAnimation();
                    }
                }

                // Valkyrie (or everyone else, actual) cannot die on victory
                lifeBrain valkyrieLife = player.Valkyrie.Actor.LifeBrain;
                valkyrieLife.immortal = true;
            }
        }

        if ( gameWon)
        {
            // The type is chosen in order: win, then survival mode, then plain loss. A death match
            // below replaces whichever was chosen, even a win.
            summaryScreen.type = SummaryScreen.ScreenType.GameWon;
        } 
        else if ( GameProfileManager.Instance.gameProfile.deathMatchProfile.isSurvivalMode )
        {
            summaryScreen.type = SummaryScreen.ScreenType.Survival;
        }
        else
        {
            summaryScreen.type = SummaryScreen.ScreenType.GameLost;
        }

        SummaryShown = true;
        // Time scale is set back to normal before the summary screen is shown.
        Time.timeScale = 1f;

        if ( GameProfileManager.Instance.gameProfile.deathMatchProfile.isDeathMatch )
        {
            // DEATHMATCH OVERRIDES ALL :)
            summaryScreen.type = SummaryScreen.ScreenType.DeathMatch;
        }

        // All camera targets are dropped with zero duration before the summary screen is
        // activated.
        if ( Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance != null )
        {
            // for the crash
            Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.RemoveAllCameraTargets( 0f );
        }

        summaryScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the owning instance clears the statics, so destroying a rejected duplicate leaves the
    /// live singleton in place.
    /// </summary>
    void OnDestroy()
    {
        if( Instance == this )
        {
            Instance = null;
            SingletonExists = false;
        }
    }
}
