// Prints one line per notable event, with the simulated time (unscaled: it runs on while the game is paused), by
// subscribing to the game's own events.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Gathers game state in two ways: handlers that OnSceneLoaded adds when a level or arena scene
/// loads, and polling in Tick, which must be called repeatedly. Every line goes out through Say,
/// and Outcome prints the final state.
/// </summary>
public class Narrator
{
    readonly TextWriter _out;
    /// <summary>
    /// Actors that already have hit and death handlers, so Follow subscribes each actor once
    /// however often Tick sees it.
    /// </summary>
    readonly HashSet<ActorBrain> _known = new HashSet<ActorBrain>();
    /// <summary>
    /// Last glory printed per player. A missing entry reads as 0, so a glory of 0 is not printed
    /// until it changes.
    /// </summary>
    readonly Dictionary<VikingPlayer, int> _glory = new Dictionary<VikingPlayer, int>();
    /// <summary>
    /// _loadingShown and _pausedShown hold the last polled values, so only changes are printed.
    /// _onMap and _backInMenu feed Over. _played is set by the summary screen so that a later menu
    /// load counts as the end.
    /// </summary>
    bool _loadingShown, _pausedShown, _onMap, _played, _backInMenu;
    /// <summary>
    /// Last title text and last end-screen points string; both are null while nothing is shown.
    /// </summary>
    string _title, _endScreen;
    /// <summary>
    /// Starts empty, so Tick's panel loop does nothing before a level or arena scene has loaded.
    /// </summary>
    PlayerDeathmatchPoints[] _killPanels = new PlayerDeathmatchPoints[0];
    DeathmatchEndScreen _end;
    /// <summary>
    /// Last points printed per kill panel. It has the same 0 default as glory.
    /// </summary>
    readonly Dictionary<PlayerDeathmatchPoints, int> _kills = new Dictionary<PlayerDeathmatchPoints, int>();
    /// <summary>
    /// The board already reported, so a finished board is printed once.
    /// </summary>
    BoardManager _boardDone;
    /// <summary>
    /// Only consecutive repeats are dropped: A, B, A prints three lines.
    /// </summary>
    string _last;

    /// <summary>
    /// Recomputed in each Tick. It is true once the players are on the map or back in the menu
    /// after a summary screen, and no loading screen blocks input.
    /// </summary>
    public bool Over { get; private set; }
    /// <summary>
    /// Overwritten by the summary screen handler.
    /// </summary>
    public string Result = "the level did not end";

    public Narrator(TextWriter output)
    {
        _out = output;
        // All per-level subscriptions are made in OnSceneLoaded each time a level or arena scene
        // loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void Say(string text)
    {
        if (text == _last) return;
        _last = text;
        // The format rounds to two places, so a time of 3.2 prints as "[3.20s]".
        _out.WriteLine($"[{Time.unscaledTime:0.00}s] {text}");
    }

    /// <summary>
    /// Names already given out, keyed by the object, so an actor keeps its number for the whole
    /// run.
    /// </summary>
    readonly Dictionary<Object, string> _names = new Dictionary<Object, string>();
    /// <summary>
    /// How many ActorBrains with each base name Name has seen.
    /// </summary>
    readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

    /// <summary>An actor's name, numbered when several share it (Draugr#2).</summary>
    string Name(Object o)
    {
        // Unity's == on Object also treats a destroyed object as null, so that object reads
        // "nobody" too.
        if (o == null) return "nobody";
        if (_names.TryGetValue(o, out var n)) return n;
        // Only ActorBrains are numbered and cached; any other object gets its plain name each
        // time.
        if (!(o is ActorBrain)) return o.name;
        // For a new name, TryGetValue leaves c at 0, so ++c gives 1 and the first actor keeps the
        // bare name; the third Draugr seen becomes Draugr#3.
        _counts.TryGetValue(o.name, out var c);
        _counts[o.name] = ++c;
        return _names[o] = c == 1 ? o.name : o.name + "#" + c;
    }
    /// <summary>
    /// Only x is printed, to one decimal: 3.14 gives "x=3.1".
    /// </summary>
    static string At(Component c) { return $"x={c.transform.position.x:0.0}"; }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Say($"scene '{scene.name}' loaded ({mode})");
        // The map check runs for every scene. Finding the map manager sets _onMap, which Tick
        // turns into Over.
        var map = Object.FindObjectOfType<RogulikeMap.MapPlayerManager>();
        if (map != null) Say($"map: the players stand at '{map.Current.name}', leading to '{(string)map.Current.Level}'");
        _onMap = map != null;
        // This requires _played, so the first load of the menu does not end the run.
        _backInMenu = scene.name == Scenes.Menu && _played;
        // Only level and arena scenes get the subscriptions below.
        if (scene.name != LevelScene.Name && scene.name != ArenaScene.Name) return;
        LoadingManagerEventHub.I.EventHub.Add((hub, args) => Say("loading manager: " + args.Event));
        var level = GameGod.I.Level;
        Say($"level '{level.name}' up: {level.ModulesCount()} module(s), current '{level.CurrentModule.name}'");
        var dm = GameProfileManager.Instance.gameProfile.deathMatchProfile;
        if (dm.isDeathMatch || dm.isSurvivalMode)
            Say($"mode: {(dm.isDeathMatch ? "deathmatch" : "survival")}, resurrection {(GameGod.I.IsResurrectionOn() ? "on" : "off")}");
        level.ModuleChanged.Add((l, args) => Say($"module changed to '{l.CurrentModule.name}'"));
        GameplayPlayersManager.Instance.PlayerJoined.Add(p =>
            Say($"player '{p.PlayerProfile.profileName}' joined: valkyrie '{Name(p.Valkyrie)}' at {At(p.Valkyrie)}"));
        GlobalValkyrieEventsHub.I.EventHub.Add((v, args) =>
        {
            // TrySeduce is skipped. Other valkyrie events print with the owner's profile name, or
            // "?" when there is no player.
            if (args.Event != ValkyrieEvents.TrySeduce) Say($"valkyrie of '{(v.Player != null ? v.Player.PlayerProfile.profileName : "?")}': {args.Event}");
        });
        GlobalActorEventsHub.I.EventHub.Add(OnActorEvent);
        // The true argument includes inactive objects, so panels hidden at load are still found.
        // Only those with inGamePoints are polled.
        _killPanels = Object.FindObjectsOfType<PlayerDeathmatchPoints>(true).Where(p => p.inGamePoints).ToArray();
        // This is found even while inactive; Tick checks isActiveAndEnabled before reading it.
        _end = Object.FindObjectOfType<DeathmatchEndScreen>(true);
        var berserk = Object.FindObjectOfType<BerserkDirector>();
        if (berserk != null) berserk.EventHub.Add((d, args) => Say("berserk director: " + args.Event));
        // Without the inactive flag, only encounters that are active at load time are listed and
        // subscribed.
        foreach (var e in Object.FindObjectsOfType<Encounter>())
        {
            Say($"encounter '{e.name}' waits at x={e.transform.position.x:0.0}");
            // The wave is appended only on Started and WaveFinished, and only when the encounter
            // has wave data, for example ", wave 2/3".
            e.EventHub.Add((enc, args) => Say($"encounter '{enc.name}': {args.Event}{((args.Event == EncounterEvents.Started || args.Event == EncounterEvents.WaveFinished) && enc.WavesDatas.Count > 0 ? ", wave " + enc.GetWaveNumber() + "/" + enc.WavesCount : "")}{(GameGod.I.OverwriteFriendlyFire ? ", friendly fire on" : "")}"));
        }
        GameStateWatchman.Instance.EventHub.Add((w, args) =>
        {
            Say("game state: " + args.Event);

        });
        GameStateWatchman.Instance.summaryScreen.Shown.Add(type =>
        {
            var lines = GameStateWatchman.Instance.summaryScreen.PlayerLines;
            Say($"summary screen: {type}" + (lines.Length > 0 && lines[0].gameObject.activeSelf ? " (" + lines[0].text + ")" : ""));
            // GameWon gives, for example, "level won (GameWon) at 41.20s". Any type other than won
            // or lost gives "level ended".
            Result = (type == SummaryScreen.ScreenType.GameWon ? "level won" : type == SummaryScreen.ScreenType.GameLost ? "level lost" : "level ended") + $" ({type}) at {Time.unscaledTime:0.00}s";
            _played = true;
        });
    }

    /// <summary>
    /// Only these actor events from the global hub are printed; all others are ignored.
    /// </summary>
    static readonly HashSet<ActorEvents> Told = new HashSet<ActorEvents>
    {
        ActorEvents.Seduced, ActorEvents.LevelUp, ActorEvents.CollectedGloryOrb, ActorEvents.BecomeBerserk, ActorEvents.GodSent,
        ActorEvents.KillOrderStarted, ActorEvents.MultikillCompleted, ActorEvents.DeathOfAlly, ActorEvents.Death_Champion,
    };

    void OnActorEvent(ActorBrain actor, ActorEventsArgs args)
    {
        if (Told.Contains(args.Event)) Say($"{Name(actor)}: {args.Event}");
    }

    /// <summary>Follows an actor the camera registered: its hits and its death.</summary>
    void Follow(ActorBrain actor)
    {
        // HashSet.Add returns false for an actor already followed.
        if (!_known.Add(actor)) return;
        Say($"{Name(actor)} ({actor.ActorType}) appears at {At(actor)}");
        actor.OnHit.Add((attacker, target) =>
            Say($"{Name(attacker)} hits {Name(target)}: hp {target.LifeBrain.hp}/{target.LifeBrain.maxHp}"));
        actor.Died.Add((dead, handler) =>
            Say($"{Name(dead)} dies{(handler.DamageSource != null ? " (killed by " + Name(handler.DamageSource as Object) + ")" : "")}"));
    }

    /// <summary>Watches state the game keeps without an event.</summary>
    public void Tick()
    {
        bool loading = GameGlobals.Global.blockUserInputLoading;
        if (loading != _loadingShown) Say(loading ? "loading screen up (input blocked)" : "loading screen gone (input free)");
        _loadingShown = loading;
        Over = (_onMap || _backInMenu) && !loading;
        // With no pause menu instance, the game counts as not paused.
        bool paused = PauseMenuScript.Instance != null && PauseMenuScript.Instance.gameIsPaused;
        if (paused != _pausedShown) Say(paused ? $"game paused: pause menu up, time scale {Time.timeScale}" : "game resumed");
        _pausedShown = paused;
        var board = Object.FindObjectOfType<BoardManager>();
        if (board != null && board.playerIsDone && board != _boardDone)
            Say($"rune board of '{board.lobbyPlayer.profile.profileName}' done: player level {board.lobbyPlayer.profile.playerLevel}");
        // _boardDone changes only when a board is done, so a new finished BoardManager instance is
        // reported again.
        if (board != null && board.playerIsDone) _boardDone = board;
        // The title is null while the label is inactive. Text shown, hidden and shown again is
        // therefore printed twice.
        var title = OnScreenTimer.Instance != null && OnScreenTimer.Instance.titleLabel.gameObject.activeSelf ? OnScreenTimer.Instance.titleLabel.text : null;
        if (title != null && title != _title) Say("title: " + title);
        _title = title;
        // Destroyed and inactive panels are skipped.
        foreach (var panel in _killPanels.Where(p => p != null && p.isActiveAndEnabled))
        {
            _kills.TryGetValue(panel, out var before);
            if (panel.points != before) Say($"kill panel of '{panel.nameLabel.text}': {panel.points}");
            _kills[panel] = panel.points;
        }
        // This is null while the end screen is missing, inactive or has an empty winner. Otherwise
        // it holds the active other players, such as "Ana 3, Bo 1", and is printed when the string
        // changes.
        var points = _end == null || !_end.isActiveAndEnabled || _end.winnerPlayerName.text == "" ? null
            : string.Join(", ", _end.otherPlayers.Where(p => p.gameObject.activeSelf).Select(p => $"{p.nameLabel.text} {p.points}"));
        if (points != null && points != _endScreen) Say($"deathmatch end screen: winner '{_end.winnerPlayerName.text}', round points: {points}");
        _endScreen = points;
        // Without a camera there is no actor following or glory tracking on that tick.
        if (cameraScript.I == null) return;
        // Actors are offered to Follow on every tick, and Follow returns at once for known ones.
        foreach (var a in cameraScript.I.GetAllVikings()) if (a != null) Follow(a);
        foreach (var a in cameraScript.I.GetAllEnemies()) if (a != null) Follow(a);
        foreach (var p in GameplayPlayersManager.Instance.VikingPlayers)
        {
            if (p.Valkyrie != null && p.Valkyrie.Actor != null) Follow(p.Valkyrie.Actor);
            int glory = p.PlayerProfile.levelStatistics.collectedGlorry;
            _glory.TryGetValue(p, out var before);
            if (glory != before) Say($"glory of '{p.PlayerProfile.profileName}': {glory}");
            _glory[p] = glory;
        }
    }

    /// <summary>
    /// Prints each player's state, every living enemy, then Result. The null checks let it run
    /// after the level scene is gone.
    /// </summary>
    public void Outcome()
    {
        var players = GameplayPlayersManager.Instance;
        if (players != null)
            foreach (var p in players.VikingPlayers)
                Say($"player '{p.PlayerProfile.profileName}': {(p.Actor == null ? "gone" : Name(p.Actor) + " at " + At(p.Actor) + ", hp " + p.Actor.LifeBrain.hp + "/" + p.Actor.LifeBrain.maxHp)}, glory {p.PlayerProfile.levelStatistics.collectedGlorry}");
        if (cameraScript.I != null)
            foreach (var e in cameraScript.I.GetAllEnemies())
                if (e != null && e.IsAlive()) Say($"still standing: {Name(e)} at {At(e)} z={e.Transform.position.z:0.0}, hp {e.LifeBrain.hp}/{e.LifeBrain.maxHp}, {e.ActorState}, threat {Name(e.Threat)}");
        Say("outcome: " + Result);
    }
}
