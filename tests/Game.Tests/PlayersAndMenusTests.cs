/*
 * Tests the game's profiles, polls, chat voting, loading screen, main menu, lobby, pause, win and
 * loss, achievements, introductions and in-game join HUD by driving real components on a simulated
 * host. Host.Build creates objects, and Host.Step, Run and RunUntil advance frames and time. These
 * components share static state: manager singletons, Application.persistentDataPath, ReInput
 * players, Steam flags and Time.timeScale. Fresh resets that state, so every test that touches it
 * calls Fresh, either directly or through BuildPlayableLevel. The Go and Add helpers make
 * GameObjects, and MakeVikingPlayerPrefab, BuildPlayableLevel and BuildLevelWithPlayer stack on
 * each other to reach a running level with a spawned player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MCStorage;
using MainMenuUI;
using Rewired;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit never runs classes in the same named collection in parallel. These tests rewrite static
/// singletons and the data path, so they must not overlap with other tests that use the host.
/// </summary>
[Collection("Host")]
public class PlayersAndMenusTests
{
    /// <summary>
    /// Each call points saves at a new temp folder named by a GUID in "N" form (32 hex digits, no
    /// dashes). A slot file written by one test can then never be read by another.
    /// </summary>
    static void NewDataPath()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "players-tests-" + Guid.NewGuid().ToString("N"));
    }

    // A fresh player: the last test's objects destroyed (their singletons let go), the host and input reset.
    internal static void Fresh()
    {
        GameProfileManager.Instance = null; LobbyPlayersManager.Instance = null; ClanManager.Instance = null; SaveFailedIndicator.I = null;
        LevelTests.Fresh(); ReInput.Reset(); NewDataPath();
        // Steam starts out as not running and with no achievements recorded. BuildPlayableLevel
        // switches Steam back on, and the achievement test switches it on partway through.
        SteamManager.Initialized = false; Steamworks.SteamUserStats.Achievements.Clear();
    }

    // Rule: a game slot saved is read back the same on the next start.
    [Fact]
    public void SavedGameProfileIsReadBackTheSame()
    {
        // Only the data path is reset here because this test uses files and plain objects, not
        // singletons.
        NewDataPath();
        // The first profile sets its colour explicitly and the second keeps its defaults, so the
        // round trip covers both.
        var players = new[] { new PlayerProfile("Blue") { playerColor = Color.blue, colorType = PlayerColorType.Blue }, new PlayerProfile("Red") };
        players[0].storedViking.SetStoredViking(VikingTypes.Archer, 3, Color.red, 0.5f, 120, "Ulf", VikingSex.Female, 7, new System.Collections.Generic.List<int> { 2, 4 });
        players[1].stats.attack = 5;
        var saved = new GameProfile("GameSlot_01", players) { difficultyLevel = "hard", itsRoguelike = true, levelsToUpgrade = 2 };
        // The same status is added twice, once by name and once as an object. Assert.Single below
        // expects the duplicate not to be stored.
        saved.AddStoryStatus("Met_DwarfGlory");
        saved.AddStoryStatus(new StoryStatus("Met_DwarfGlory"));
        saved.followers.Add(new StoredFollower());
        saved.followers[0].SetStored("Follower_Archer", 2, 0.75f, "skinA");
        bool ok = false;
        // The assertions read ok and loaded straight after these calls, so the test relies on Save
        // and LoadProfile invoking their callbacks before they return.
        saved.Save(() => ok = true, () => ok = false);

        GameProfile loaded = null;
        ProfileBase.LoadProfile<GameProfile>("GameSlot_01", p => loaded = p);

        Assert.True(ok);
        // The loaded profile is a separate instance, so comparing the two JsonUtility
        // serializations checks every serialized field at once.
        Assert.Equal(JsonUtility.ToJson(saved), JsonUtility.ToJson(loaded));
        Assert.Single(loaded.storyStatuses);
        Assert.True(loaded.StoryStatusExists("Met_DwarfGlory"));
        Assert.Equal(VikingTypes.Archer, loaded.playerProfiles[0].storedViking.VikingType);
        Assert.Equal(new[] { 2, 4 }, loaded.playerProfiles[0].storedViking.potionIDs);
        Assert.Equal(Color.blue, loaded.playerProfiles[0].playerColor);
    }

    // Rule: deleting a slot empties it; a damaged slot shows but cannot be played; a finished one cannot be played.
    [Fact]
    public void SlotDescriptionsFollowDeletionDamageAndFinish()
    {
        NewDataPath();
        // Slot 1 holds a playable easy game and slot 2 a finished one. Slot 3, written next, holds
        // text that is not JSON.
        new GameProfile("GameSlot_01", new PlayerProfile[0]) { difficultyLevel = "easy" }.Save();
        new GameProfile("GameSlot_02", new PlayerProfile[0]) { isFinished = true }.Save();
        File.WriteAllText(ProfileBase.GetPath("GameSlot_03"), "{ not json");
        // Both values start as something no description would produce, so each describe call must
        // overwrite them for the asserts to pass.
        string text = "?"; bool usable = false;
        // describe keeps only the last text and usable flag reported by the callback.
        Action<string> describe = slot => MideRel.GameProfile.GetSlotDescription(slot, (t, u) => { text = t; usable = u; });

        describe("GameSlot_01");
        // A playable slot's description starts with its difficulty name.
        Assert.StartsWith("easy", text);
        Assert.True(usable);

        bool deleted = false;
        ProfileBase.Delete("GameSlot_01", () => deleted = true);
        describe("GameSlot_01");
        Assert.True(deleted);
        // A deleted slot reports a null text and is not usable, the same as a slot that was never
        // saved.
        Assert.Null(text);
        Assert.False(usable);

        describe("GameSlot_02");
        Assert.NotNull(text);
        Assert.False(usable);

        // When the file cannot be read, the description is just the slot name.
        describe("GameSlot_03");
        Assert.Equal("GameSlot_03", text);
        Assert.False(usable);
    }

    // Rule: an exclusive poll ends with the first choice to reach its votes; on time-out the most voted wins and a
    // tie goes to the choice that got there first; a queue poll goes on until every choice is decided.
    [Fact]
    public void PollDecidesOnVotesOrTimeOutWithTiesToTheEarliest()
    {
        // Each choice needs the 3 votes passed to its constructor.
        PollChoice a = new PollChoice(3, null), b = new PollChoice(3, null), c = new PollChoice(3, null);
        var exclusive = new Poll(PollMode.Exclusive);
        exclusive.AddChoice(a); exclusive.AddChoice(b); exclusive.AddChoice(c);
        PollChoice finished = null;
        exclusive.Finished.Add((p, choice) => finished = choice);
        exclusive.Start();
        // Worked case: after a, b, b, a both a and b have 2 votes and c has none, so no choice
        // reaches 3. b reached 2 on the third call, before a did on the fourth.
        a.Vote(); b.Vote(); b.Vote(); a.Vote();
        // Advancing past Duration forces the time-out, and the earlier of the two tied choices, b,
        // wins.
        exclusive.Update(exclusive.Duration + 1f);
        Assert.Same(b, finished);
        // Once the poll has finished, further votes are refused.
        Assert.False(a.Vote());

        var queue = new Poll(PollMode.Queue);
        PollChoice x = new PollChoice(2, null), y = new PollChoice(2, null);
        queue.AddChoice(x); queue.AddChoice(y);
        var decided = new System.Collections.Generic.List<PollChoice>();
        queue.Decided.Add((p, choice) => decided.Add(choice));
        queue.Start();
        // Vote(1) is zero-based here and votes for y. Two votes decide y, while x is still open,
        // so the poll goes on.
        Assert.True(queue.Vote(1)); queue.Vote(1);
        Assert.False(queue.IsFinished);
        // A decided choice refuses any more votes.
        Assert.False(y.Vote());
        x.Vote(); x.Vote();
        // The Decided order follows the order in which choices were decided, not the order they
        // were added.
        Assert.Equal(new[] { y, x }, decided);
        Assert.True(queue.IsFinished);
    }

    // The chat's "2" / "!vote 2" lines vote through the poll manager until the poll is decided.
    [Fact]
    public void ChatVotesDecideTheRunningPoll()
    {
        Fresh();
        var irc = TwitchIrc.Instance;
        // The connection fields are filled in before Connect uses them.
        irc.Username = "bot"; irc.OauthToken = "oauth:x"; irc.Channel = "vikings";
        irc.Connect();
        var manager = new PollManager();
        manager.Init(new Vector2(-2f, 2f));
        var poll = new Poll(PollMode.Exclusive);
        var archer = new PollChoice(2, new PollResultViking { VikingType = "archer" });
        var berserk = new PollChoice(2, new PollResultViking { VikingType = "berserk" });
        poll.AddChoice(archer); poll.AddChoice(berserk);
        PollChoice winner = null;
        poll.Decided.AddOneTime((p, choice) => winner = choice);
        manager.StartPoll(poll);

        // Chat numbers count from 1, so "2" and "!vote 2" both count for berserk, the second
        // choice added. "hello" is not a vote.
        irc.ReceiveChannelMessage("ann", "2");
        irc.ReceiveChannelMessage("bob", "hello");
        irc.ReceiveChannelMessage("cid", "!vote 2");
        // Berserk's two chat votes meet its threshold of 2. The test expects one Update to apply
        // them and end the poll.
        manager.Update(0.1f);

        Assert.Same(berserk, winner);
        // The result's string "berserk" is turned into VikingTypes.Berserker by GetVikingType.
        Assert.Equal(VikingTypes.Berserker, ((PollResultViking)winner.Result).GetVikingType());
        // Once the poll is decided, the manager no longer holds a current poll.
        Assert.Null(manager.Current);
    }

    // The loading screen shows a localized hint, loads the level additively, activates it, and the event object's
    // LoadingEventForce fires LevelLoaded after its timeout.
    [Fact]
    public void LoadingScreenLoadsLevelAndFiresLevelLoaded()
    {
        Fresh();
        LocalizationDictionary.I.ChangeLanguage("en");
        // Giving the hint key a known English text lets the label check below compare against a
        // fixed string.
        LocalizationDictionary.I.CurrentLanguage.Set("Hint_Parry", "Block just before the hit to parry.");
        bool levelLoaded = false;
        // The builder runs when the scene loads. Because it creates LoadingManagerEventHub,
        // LoadingManagerEventHub.I becoming non-null marks that the level has loaded.
        SceneManager.RegisterScene("Level_Test", () =>
        {
            new GameObject("Resolver", typeof(GlobalEventHubResolver));
            new GameObject("LoadingHub", typeof(LoadingManagerEventHub));
        });
        // The loading script reads the level name from here.
        GameGlobals.CustomSceneManager.levelToLoadWithLoading = "Level_Test";
        LoadingScript loading = null;
        Host.Build(() =>
        {
            loading = new GameObject("Loading", typeof(LoadingScript)).GetComponent<LoadingScript>();
            loading.hintLabel = new GameObject("Hint", typeof(Text)).GetComponent<Text>();
            loading.textList = ScriptableObject.CreateInstance<RandomTextScriptableObj>();
            loading.textList.texts.Add("Hint_Parry");
            loading.delayBefore = 0.5f; loading.delayAfter = 0.5f;
            loading.loadingEventGo = new GameObject("LoadingEvent", typeof(LoadingEventForce));
            loading.loadingEventGo.GetComponent<LoadingEventForce>().timeOut = 1f;
            // The event object starts inactive, and the assert at 185 expects the script to switch
            // it on.
            loading.loadingEventGo.SetActive(false);
        });
        // A single frame is enough for the script to show the hint and block user input.
        Host.Step();
        Assert.Equal("Block just before the hit to parry.", loading.hintLabel.text);
        Assert.True(GameGlobals.Global.blockUserInputLoading);

        // RunUntil returns false if 3 seconds pass without the hub appearing, which fails the
        // test.
        Assert.True(Host.RunUntil(() => LoadingManagerEventHub.I != null, 3f));
        Assert.True(SceneManager.GetSceneByName("Level_Test").isLoaded);
        // The handler is added only after the load, and it keeps whether the latest event was
        // LevelLoaded.
        LoadingManagerEventHub.I.EventHub.Add((hub, e) => levelLoaded = e.Event == LoadingManagerEvents.LevelLoaded);
        // Timing: 0.5 seconds in, the event object is active but its 1-second timeOut has not run
        // out. The next second takes it past the time-out, so LevelLoaded fires.
        Host.Run(0.5f);
        Assert.True(loading.loadingEventGo.activeSelf);
        Assert.False(levelLoaded);
        Host.Run(1f);
        Assert.True(levelLoaded);
        // Switching to the loaded scene releases the input block that the loading screen set.
        loading.SwitchToLoadedScene();
        Assert.False(GameGlobals.Global.blockUserInputLoading);
    }

    static GameObject Go(string name, bool active = true, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.SetActive(active);
        return go;
    }

    // New game makes and saves a profile in the empty slot, continue reads it back the same, delete empties the slot.
    [Fact]
    public void MainMenuCreatesContinuesAndDeletesASlot()
    {
        Fresh();
        var input = ReInput.players.AddPlayer("Player0");
        MainMenuButtonHandlers menu = null;
        Host.Build(() =>
        {
            Go("Managers", true, typeof(GameProfileManager), typeof(LobbyPlayersManager), typeof(ClanManager));
            Go("SaveFailed", true, typeof(SaveFailedIndicator));
            menu = Go("Menu", true, typeof(MainMenuButtonHandlers)).GetComponent<MainMenuButtonHandlers>();
            // Reflection gives every public GameObject field of the menu its own object named
            // after the field. Only mainMenu starts active, so panels such as difficultyPanel,
            // playerProfiles and deleteConfirmation start hidden and the test can watch them open.
            foreach (var f in typeof(MainMenuButtonHandlers).GetFields())
                if (f.FieldType == typeof(GameObject)) f.SetValue(menu, Go(f.Name, f.Name == "mainMenu"));
            (menu.newGame, menu.contin, menu.SwitchPlayerBtn) = (Add<Button>("New"), Add<Button>("Continue"), Add<Button>("Switch"));
            (menu.leftSlotLabel, menu.rightSlotLabel, menu.mixer) = (Add<TextPic>("Left"), Add<TextPic>("Right"), new AudioMixer());
            // The options and slots panels start inactive.
            menu.optionsButtonHandler = Add<OptionsButtonHandler>("Options", null, false);
            menu.playerProfiles.AddComponent<PlayerProfileSelector>();
            menu.slots = Add<SlotInfo>("Slots", null, false);
            (menu.slots.panel, menu.slots.loadingValknut, menu.slots.backBtn) = (Go("Panel"), menu.loadingValknut, menu.contin);
            menu.slotBtns = new Button[2];
            for (int i = 0; i < 2; i++)
            {
                var slot = Add<SlotButtonInfo>("Slot" + i);
                slot.slotButton = menu.slotBtns[i] = slot.gameObject.AddComponent<Button>();
                slot.progressLabel = Add<Text>("Progress" + i, slot.transform);
                if (i == 0) menu.slots.slot1 = slot; else menu.slots.slot2 = slot;
            }
        });
        Host.Step();
        // In the fresh data path no slot is saved yet, so Continue starts out unusable.
        Assert.False(menu.contin.interactable);

        menu.NewGame();
        Host.Run(0.2f);
        // After 0.2 seconds the slot list has been described, and slot 1 reports empty.
        Assert.True(menu.slots.slot1.isEmpty);
        // Choosing an empty slot for a new game opens the difficulty panel.
        menu.SlotSelected(0);
        Assert.True(menu.difficultyPanel.activeSelf);
        var difficulty = Add<DifficultyLevelInfo>("Hard");
        difficulty.balancingData = ScriptableObject.CreateInstance<BalancingData>();
        difficulty.balancingData.difficultyName = "hard";
        // The balancing data's difficultyName "hard" becomes the new profile's difficultyLevel.
        // The profile is saved, which is why Continue becomes usable.
        menu.GenerateProfile(difficulty);
        var created = GameProfileManager.Instance.gameProfile;
        Assert.True(created.difficultyLevel == "hard" && menu.playerProfiles.activeSelf && menu.contin.interactable);
        Assert.True(menu.playerProfiles.GetComponent<PlayerProfileSelector>().newGame);

        menu.Back();
        menu.Continue();
        Host.Run(0.2f);
        Assert.True(menu.slots.slot1.isUsable);
        menu.SlotSelected(0);
        // Continue loads the slot from disk, giving a different instance whose JSON matches the
        // created one.
        Assert.NotSame(created, GameProfileManager.Instance.gameProfile);
        Assert.Equal(JsonUtility.ToJson(created), JsonUtility.ToJson(GameProfileManager.Instance.gameProfile));
        Assert.False(menu.playerProfiles.GetComponent<PlayerProfileSelector>().newGame);

        menu.Back();
        menu.Continue();
        Host.Run(0.2f);
        menu.SetSelectedSlot(menu.slots.slot1);
        // With slot 1 selected, the MainMenuDelete action opens the confirmation panel within one
        // step.
        input.SetButton((int)ActionId.MainMenuDelete, true);
        Host.Step();
        Assert.True(menu.deleteConfirmation.activeSelf);
        menu.DeleteCurrentSelectedSlot();
        Host.Run(0.2f);
        // Slot index 0 corresponds to the file GameSlot_01, which is gone after the confirmed
        // delete.
        Assert.True(menu.slots.slot1.isEmpty && !ProfileBase.Exists("GameSlot_01"));
    }

    // Rule: on the profile screen Submit takes the next free profile, Cancel gives it back, and Start (once joined)
    // loads the continued game's scene behind the loading screen.
    [Fact]
    public void ProfileScreenJoinsLeavesAndStartsTheGame()
    {
        Fresh();
        var (ann, bob) = (ReInput.players.AddPlayer("Ann"), ReInput.players.AddPlayer("Bob"));
        // The loading scene builds a "LoadingScreen" object, so finding that object at 292 shows
        // the loading scene was loaded.
        SceneManager.RegisterScene(GameGlobals.CustomSceneManager.LoadingScene, () => Go("LoadingScreen"));
        PlayerProfileSelector selector = null;
        Host.Build(() =>
        {
            // With the manager's allowToJoin off, every lobby entry below comes from the
            // selector's Submit handling.
            Go("Managers", true, typeof(GameProfileManager), typeof(LobbyPlayersManager)).GetComponent<LobbyPlayersManager>().allowToJoin = false;
            selector = Add<PlayerProfileSelector>("Profiles");
            selector.continueScene = new SceneField("Map");
        });
        var profiles = GameProfileManager.Instance.gameProfile.playerProfiles;
        var lobby = LobbyPlayersManager.Instance.LobbyPlayers;
        bob.SetButton("UISubmit", true); Host.Step();
        ann.SetButton("UISubmit", true); Host.Step();
        // Bob submits first and takes profiles[0], then Ann takes profiles[1]. The lobby keeps
        // join order.
        Assert.Equal(new[] { profiles[0], profiles[1] }, lobby.ConvertAll(p => p.profile));
        bob.SetButton("UICancel", true); Host.Step();
        Assert.Same(ann, Assert.Single(lobby).InputPlayer);
        // Bob's Cancel frees profiles[0], so it is once again the first unused profile.
        Assert.Same(profiles[0], GameProfileManager.Instance.GetFirstUnusedProfile());

        ann.SetButton("Start", true); Host.Step();
        // Start takes the level name from the selector's continueScene.
        Assert.Equal("Map", GameGlobals.CustomSceneManager.levelToLoadWithLoading);
        Assert.NotNull(GameObject.Find("LoadingScreen"));
        // The selector compares equal to null once Unity destroys it, and Ann stays in the lobby.
        Assert.True(selector == null && lobby.Count == 1);
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        var go = Go(name, active);
        // Passing false to SetParent keeps the child's local transform values instead of its world
        // position.
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // A player's prefab as GameplayPlayersManager spawns it: the valkyrie with her actor, mana ring and resurrection hints.
    static VikingPlayer MakeVikingPlayerPrefab()
    {
        VikingPlayer player = null;
        Host.Build(() =>
        {
            player = Host.Prefab("VikingPlayer", typeof(VikingPlayer)).GetComponent<VikingPlayer>();
            var valkyrie = Add<Valkyrie>("Valkyrie", player.transform);
            valkyrie.SpineSkeletonAnimation = valkyrie.gameObject.AddComponent<SkeletonAnimation>();
            valkyrie.SpineSkeletonAnimation.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // The skeleton gets the default skin plus the blue and green skins.
            foreach (var skin in new[] { "default", "blue", "green" }) valkyrie.SpineSkeletonAnimation.skeletonDataAsset.AddSkin(skin);
            valkyrie.SpineSkeletonAnimation.skeletonDataAsset.AddAnimation("idle", 1f);
            valkyrie.IdleAnimation = "idle"; valkyrie.DeatAnimation = "death";
            var particles = Add<ParticleSystemArcAnimation>("Arc", valkyrie.transform);
            particles.ParticleSystem = particles.gameObject.AddComponent<ParticleSystem>();
            // An empty ring-sprite array is passed to ManaSlider.
            valkyrie.ManaSlider = new ManaSlider { Image = Add<SpriteRenderer>("Ring", valkyrie.transform), Particles = particles, playersRings = new Sprite[0] };
            valkyrie.ValkyrieColoring = new ValkyrieColoring { PlayerColorIndicator = valkyrie.ManaSlider.Image, SkeletonAnimation = valkyrie.SpineSkeletonAnimation, ParticleSystems = new ParticleSystem[0] };
            valkyrie.NoVikingState = Go("NoViking"); valkyrie.NoVikingState.transform.SetParent(valkyrie.transform, false);
            valkyrie.WithVikingState = Go("WithViking"); valkyrie.WithVikingState.transform.SetParent(valkyrie.transform, false);
            valkyrie.PlayerRessurectionGui = Add<Fenlemex.NestedPrefab>("ResurrectionGui", valkyrie.transform);
            var gui = Host.Prefab("ResurrectionGui", typeof(ActorPlayersGui)).GetComponent<ActorPlayersGui>();
            gui.possessionSlider = new PossessionSlider();
            gui.ressurectionSlider = new PossessionSlider { Image = Add<Image>("Fill", gui.transform) };
            valkyrie.PlayerRessurectionGui.Prefab = gui.gameObject;
            // lifeBrain and ValkyrieActor sit on the same object, and the actor reaches it through
            // GetComponent.
            var actor = Add<lifeBrain>("Actor", valkyrie.transform).gameObject.AddComponent<ValkyrieActor>();
            actor.GetComponent<lifeBrain>().WoundAnimation = "";
            // 100 HP is far below the 100000 damage dealt in the game-over test, so that single
            // hit kills her.
            actor.hp = 100;
            actor.SpineSkeletonAnimation = actor.gameObject.AddComponent<SkeletonAnimation>();
        });
        return player;
    }

    // A level (LevelTests' scene) with the watchman, summary, timer and pause menu; players spawn from a VikingPlayer prefab.
    static Level BuildPlayableLevel(out PauseMenuScript pause, out GameStateWatchman watchman)
    {
        Fresh();
        // Steam counts as running, so the level tests can see achievements and rich presence reach
        // Steamworks.
        SteamManager.Initialized = true;
        var level = LevelTests.BuildLevel(RegionName.None);
        GameplayPlayersManager.Instance.VikingPlayerPrefab = MakeVikingPlayerPrefab();
        GameGod.I.PossessionRadius = 2f;
        // The level time-out is 1 second, and there are no finish effects to wait for.
        GameGod.I.LevelTimeout = 1f;
        GameGod.I.LevelFinishedEffects = new EffectDefinitionObject[0];
        PauseMenuScript p = null;
        GameStateWatchman w = null;
        Host.Build(() =>
        {
            Add<GlobalValkyrieEventsHub>("ValkyrieHub");
            GameGod.I.bossHpBar = Add<HPBarUIBoss>("BossBar", null, false);
            var timer = Add<OnScreenTimer>("Timer");
            timer.timerLabel = Add<TextMeshProUGUI>("Time", timer.transform);
            timer.titleLabel = Add<TextMeshProUGUI>("Title", timer.transform);
            w = Add<GameStateWatchman>("Watchman");
            w.summaryScreen = Add<SummaryScreen.SummaryScreenEvents>("Summary", null, false);
            p = Add<PauseMenuScript>("Pause");
            p.panelMode = PausePanelMode.InGame;
            // As with the main menu, every public GameObject field of the pause menu gets its own
            // object, here all inactive, so the test can see pauseMenu open.
            foreach (var f in typeof(PauseMenuScript).GetFields())
                if (f.FieldType == typeof(GameObject)) f.SetValue(p, Go(f.Name, false));
            p.Resume = Add<Button>("Resume"); p.DisconnectPlayer = Add<Button>("Disconnect");
            p.ExitBtnText = Add<Text>("Exit");
            p.saveFailedInd = Add<SaveFailedIndicator>("SaveFailed");
            p.optionSpawner = Add<Fenlemex.NestedPrefab>("Options");
            p.optionSpawner.Prefab = Host.Prefab("Options", typeof(OptionsButtonHandler));
        });
        pause = p; watchman = w;
        // The level must finish loading within 5 seconds, or the test fails.
        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));
        return level;
    }

    // The playable level with one player joined with her valkyrie.
    static VikingPlayer BuildLevelWithPlayer(out PauseMenuScript pause, out GameStateWatchman watchman)
    {
        BuildPlayableLevel(out pause, out watchman);
        var input = ReInput.players.AddPlayer("Player0");
        // The new input player joins the lobby with the game's first player profile.
        LobbyPlayersManager.Instance.AddLobbyPlayer(input, GameProfileManager.Instance.gameProfile.playerProfiles[0]);
        // Spawning must produce exactly one VikingPlayer within 2 seconds.
        Assert.True(Host.RunUntil(() => GameplayPlayersManager.Instance.VikingPlayers.Count == 1, 2f));
        Host.Run(1.2f);
        return GameplayPlayersManager.Instance.VikingPlayers[0];
    }

    // A player's Pause button freezes the game and opens the pause panel, pressing it again resumes; passing the
    // last module's exit finishes the level: its map point unlocks and, after the timer, the watchman shows the win;
    // the level made as a valkyrie unlocks its achievement on Steam; Continue grants one upgrade, however
    // often a failed save is retried; once the pause menu is destroyed, an unplugged controller no longer freezes the game.
    [Fact]
    public void PauseResumesAndFinishedLevelIsWon()
    {
        var player = BuildLevelWithPlayer(out var pause, out var watchman);
        var input = player._player.InputPlayer;
        var point = new MapPointProfile();
        GameProfileManager.Instance.gameProfile.worlds.Add(new WorldProfile());
        // A single world with one map point lets the test check that winning unlocks it.
        GameProfileManager.Instance.gameProfile.worlds[0].map.points.Add(point);

        input.SetButton("Pause", true);
        Host.Step();
        input.SetButton("Pause", false);
        // Pressing Pause stops time completely and sets the paused flag.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pause.gameIsPaused && pause.pauseMenu.activeSelf);
        // One frame with the button up comes between the two presses, so the press at 401 counts
        // as a new one.
        Host.Step();
        input.SetButton("Pause", true);
        Host.Run(0.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(pause.gameIsPaused || pause.pauseMenu.activeSelf);

        var won = false;
        watchman.EventHub.Add((w, e) => won = e.Event == GameStateWatchmenEvents.LevelWin);
        // Moving the camera to x = 12 is how these tests pass the last module's exit.
        ProCamera2D.Instance.transform.position = new Vector3(12, 0, 0);
        Assert.True(Host.RunUntil(() => watchman.SummaryShown, 5f));
        Assert.True(won && point.unlocked && watchman.IsGameWon);
        Assert.Equal(SummaryScreen.ScreenType.GameWon, watchman.summaryScreen.type);
        Assert.True(watchman.summaryScreen.gameObject.activeSelf);
        // Once the level is won, the valkyrie can no longer be hurt.
        Assert.True(player.Valkyrie.Actor.LifeBrain.immortal);
        Assert.Contains("LEVEL_AS_VALKYRIE", Steamworks.SteamUserStats.Achievements);

        // A file named "blocked" sits where the save folder's parent would have to be, so any save
        // under the new path fails.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "blocked"), "");
        Application.persistentDataPath = Path.Combine(Application.persistentDataPath, "blocked", "saves");
        watchman.summaryScreen.Continue();
        SaveFailedIndicator.I.Confirm();
        // However the failed save is confirmed, the test expects Continue to add exactly one
        // upgrade.
        Assert.Equal(1, GameProfileManager.Instance.gameProfile.levelsToUpgrade);

        var pad = ReInput.controllers.AddJoystick("Pad");
        var timeScale = Time.timeScale;
        UnityEngine.Object.Destroy(pause.gameObject);
        Host.Step();
        ReInput.controllers.RemoveJoystick(pad);
        Host.Step();
        // With the pause menu destroyed, removing the joystick leaves the time scale unchanged and
        // does not block input.
        Assert.Equal(timeScale, Time.timeScale);
        Assert.False(GameGlobals.Global.blockUserInputPause);
    }

    // Rule: an achievement earned while Steam is not running is not kept as unlocked; it reaches Steam once Steam runs.
    [Fact]
    public void AchievementEarnedWithoutSteamIsSentOnceSteamRuns()
    {
        Fresh();
        var stats = new DFVAchievements.AchievementStats();
        // A CompleteSave report for a level made as a valkyrie is what earns "LEVEL_AS_VALKYRIE".
        var won = new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.CompleteSave) { levelMadeAsValkyria = true };
        stats.UpdateStats(won);
        // With Steam off, the first report leaves nothing marked unlocked.
        Assert.Empty(stats.unlocked);
        SteamManager.Initialized = true;
        stats.UpdateStats(won);
        // The same report, sent again once Steam runs, unlocks the achievement exactly once.
        Assert.Equal(new[] { "LEVEL_AS_VALKYRIE" }, stats.unlocked);
        Assert.Contains("LEVEL_AS_VALKYRIE", Steamworks.SteamUserStats.Achievements);
    }

    // Rule: when every valkyrie is dead the watchman shows the game-over summary (Steam friends see "JustDied"),
    // and the level's end no longer wins.
    [Fact]
    public void AllValkyriesDeadIsGameOver()
    {
        var player = BuildLevelWithPlayer(out var pause, out var watchman);
        var lost = false;
        watchman.EventHub.Add((w, e) => lost = e.Event == GameStateWatchmenEvents.LevelLose);
        // 100000 damage against 100 HP kills the only valkyrie. The actor is its own damage
        // source.
        player.Valkyrie.Actor.DoDamage(new DmgInfo { dmg = 100000, damageSource = player.Valkyrie.Actor });
        Host.Run(0.2f);
        Assert.True(watchman.gameOver && lost);
        Assert.Equal(SummaryScreen.ScreenType.GameLost, watchman.summaryScreen.type);
        // Steam friends see the "steam_display" rich presence key set to "#JustDied".
        Assert.Equal("#JustDied", Steamworks.SteamFriends.RichPresence["steam_display"]);
        ProCamera2D.Instance.transform.position = new Vector3(12, 0, 0);
        // Two seconds past the exit after the loss still do not count as a win.
        Host.Run(2f);
        Assert.False(watchman.IsGameWon);
    }

    // A level action plays an introduction: its title shows localized while the game is halted and input blocked;
    // after the skip delay the player's Interact skips it, the hide animation runs, and on Finished the designer's
    // story-status action marks it seen in the game profile, which the save keeps.
    [Fact]
    public void IntroductionPlaysSkipsAndItsStoryStatusIsSaved()
    {
        var player = BuildLevelWithPlayer(out var pause, out var watchman);
        // Only the title key is given a text, and the check below is on the title.
        LocalizationDictionary.I.CurrentLanguage.Set("intro.berserk.title", "Berserkers");
        IntroductionManager intro = null;
        PlayIntroductionAction play = null;
        Host.Build(() =>
        {
            intro = Add<IntroductionManager>("Introduction");
            intro.Title = Add<TextMeshProUGUI>("Title", intro.transform);
            intro.SubTitle = Add<TextMeshProUGUI>("SubTitle", intro.transform);
            intro.Graphic = Add<Image>("Graphic", intro.transform);
            intro.ShowSkipButtonDelay = 1f; intro.HideAnimationDuration = 0.5f;
            var onFinished = Add<ActionOnIntroductionEvent>("OnFinished", intro.transform);
            onFinished.Event = IntroductionEvents.Finished;
            var seen = Add<SetStoryStatusesAction>("Seen", onFinished.transform);
            seen.StoryStatuses.Add("Intro_Berserk"); seen.StoryStatuses.Add("Met_Berserker");
            // When the introduction's Finished event fires, the SetStoryStatusesAction records
            // both statuses.
            onFinished.Actions = new List<EventAction> { seen };
            play = Add<PlayIntroductionAction>("PlayIntro");
            play.Data = ScriptableObject.CreateInstance<IntroductionData>();
            // FromJsonOverwrite fills the data asset's serialized _title and _subTitle fields,
            // which have no public setters here.
            JsonUtility.FromJsonOverwrite("{\"_title\":\"intro.berserk.title\",\"_subTitle\":\"intro.berserk.sub\"}", play.Data);
        });
        var events = new List<IntroductionEvents>();
        intro.EventHub.Add((m, e) => events.Add(e.Event));
        // One step lets the newly built components start before the action is invoked.
        Host.Step();

        play.Invoke(new EventActionArgs());
        Assert.Equal("Berserkers", intro.Title.text);
        // Playing the introduction stops time and blocks input straight away.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameGlobals.Global.blockUserInputCinematic);
        var input = player._player.InputPlayer;
        input.SetButton((int)ActionId.Interact, true);
        // Interact held through the first 0.5 seconds, which is before the 1-second
        // ShowSkipButtonDelay, does nothing. The delay still runs while the time scale is 0.
        Host.Run(0.5f);
        Assert.Equal(new[] { IntroductionEvents.Started }, events);
        input.SetButton((int)ActionId.Interact, false);
        // After 0.5 plus 0.6 = 1.1 seconds the skip button is shown. The button was released
        // first, so the next press is new.
        Host.Run(0.6f);
        input.SetButton((int)ActionId.Interact, true);
        // The press skips the introduction, and the 0.7 seconds cover the 0.5-second hide
        // animation, so Finished fires.
        Host.Run(0.7f);
        Assert.Equal(new[] { IntroductionEvents.Started, IntroductionEvents.ShowSkipButton, IntroductionEvents.PlayHideAnimation, IntroductionEvents.Finished }, events);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameGlobals.Global.blockUserInputCinematic);

        var profile = GameProfileManager.Instance.gameProfile;
        Assert.True(profile.StoryStatusExists("Intro_Berserk") && profile.StoryStatusExists("Met_Berserker"));
        GameProfileManager.Instance.SaveGame(null, null);
        // The saved slot read back from disk holds the same story statuses, compared element by
        // element.
        Assert.Equal(profile.storyStatuses, ProfileBase.TryLoad<GameProfile>(profile.slotName).storyStatuses);
    }

    // In a level, Start opens the join panel; the player moves to the second valkyrie, who stays selected when another
    // player takes the first one, and joins with her profile,
    // her valkyrie spawns and the panel shows her glory; an enemy's HP bar shows up and follows the damage it takes and a level-up.
    [Fact]
    public void PlayerJoinsInGameAndHudFollows()
    {
        BuildPlayableLevel(out var pause, out var watchman);
        // Joining is left to the in-game join panel, not the lobby manager.
        LobbyPlayersManager.Instance.allowToJoin = false;
        var input = ReInput.players.AddPlayer("Player0");
        var skeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        skeleton.AddSkin("blue"); skeleton.AddSkin("green");
        skeleton.AddAnimation("idle", 1f); skeleton.AddAnimation("highlight", 1f);
        InGameJoinPanel.PlayerPanel panel = null;
        ActorBrain enemy = null;
        HPBarUI bar = null;
        Host.Build(() =>
        {
            var refresh = Add<upgradePointsRefresh>("Hud");
            panel = Add<InGameJoinPanel.PlayerPanel>("Panel", refresh.transform);
            refresh.playerPanel = new[] { panel };
            panel.pointsPanel = Add<PlayerPointsPanel>("Points", panel.transform, false);
            panel.pointsPanel.pointsLabel = Add<TextMeshProUGUI>("Glory", panel.pointsPanel.transform);
            var join = panel.joinPanel = Add<InGameJoinPanel.PlayerJoinPanel>("Join", panel.transform, false);
            join.selectSound = join.confirmSound = Add<PlaySoundAction>("Sound", join.transform);
            join.selectSound.Sounds = new List<SoundEffect> { join.selectSound.gameObject.AddComponent<SoundEffect>() };
            join.players = new PlayerInGameSlot[4];
            for (int i = 0; i < 4; i++)
            {
                var slot = join.players[i] = Add<PlayerInGameSlot>("Slot" + i, join.transform);
                slot.playerDefinition = ScriptableObject.CreateInstance<PlayerDefinitionScriptable>();
                (slot.playerDefinition.skeletonDataAsset, slot.playerDefinition.skinName) = (skeleton, i == 1 ? "green" : "blue");
                slot.skeletonGraphic = slot.gameObject.AddComponent<SkeletonGraphic>();
                slot.skeletonGraphic.skeletonDataAsset = skeleton;
                slot.button = slot.gameObject.AddComponent<RewiredButton>();
                (slot.lvl, slot.charName) = (Add<TextMeshProUGUI>("Level", slot.transform), Add<TextMeshProUGUI>("Name", slot.transform));
            }
            enemy = CombatTests.MakeActor("Enemy", 100, 0, 10, 0);
            bar = Add<HPBarUI>("HPBar", enemy.transform);
            (bar.DefaultVisible, bar.Slider, bar.Fill) = (false, Add<Slider>("Slider", bar.transform), Add<Image>("Fill", bar.transform));
            bar.Canvas = bar.gameObject.AddComponent<Canvas>();
            bar.Canvas.enabled = false;
        });
        Host.Step();

        input.SetButton("Start", true);
        Host.Step();
        input.SetButton("Start", false);
        input.SetButton("UIHorizontal", true);
        // Start opens the join panel, and UIHorizontal held for 0.1 seconds moves the selection
        // from slot 0 to slot 1.
        Host.Run(0.1f);
        var chosen = panel.joinPanel.players[1];
        Assert.True(chosen.button.IsSelected);
        // Another player taking profile 0 must not move this player's selection on to slot 2.
        GameProfileManager.Instance.AddUsedProfile(GameProfileManager.Instance.gameProfile.playerProfiles[0]);
        Host.Run(0.1f);
        Assert.True(chosen.button.IsSelected);
        Assert.False(panel.joinPanel.players[2].button.IsSelected);
        Assert.Equal("highlight", chosen.skeletonGraphic.AnimationState.GetCurrent(0).Animation.Name);
        input.SetButton("UISubmit", true);
        Assert.True(Host.RunUntil(() => GameplayPlayersManager.Instance.VikingPlayers.Count == 1, 2f));
        var player = GameplayPlayersManager.Instance.VikingPlayers[0];
        Assert.Same(GameProfileManager.Instance.gameProfile.playerProfiles[1], player.PlayerProfile);
        // Joining from slot 1 copies that slot's green skin into the player profile.
        Assert.Equal("green", player.PlayerProfile.valkiriaSkinName);
        Assert.False(panel.joinPanel.gameObject.activeSelf);
        player.AddPoints(1500);
        Host.Run(0.1f);
        Assert.True(panel.initialized && panel.pointsPanel.gameObject.activeSelf);
        // 1500 glory points show with a thousands separator, as "1,500".
        Assert.Equal("1,500", panel.pointsPanel.pointsLabel.text);

        Assert.False(bar.Canvas.enabled);
        enemy.DoDamage(new DmgInfo { dmg = 25, damageSource = enemy });
        Assert.True(bar.Canvas.enabled && enemy.LifeBrain.hp < enemy.LifeBrain.maxHp);
        // After 25 damage the slider shows hp divided by maxHp, checked to 3 decimals.
        Assert.Equal((float)enemy.LifeBrain.hp / enemy.LifeBrain.maxHp, bar.Slider.value, 3);
        enemy.AddBonusStats(new LevelDefinition { Hp = 20 });
        // A level-up adding 20 HP changes the ratio, and the slider follows it.
        Assert.Equal((float)enemy.LifeBrain.hp / enemy.LifeBrain.maxHp, bar.Slider.value, 3);
    }
}
