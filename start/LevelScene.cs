// The level scene: built from the first commit's gameplay components as the level's scene file would hold them.
using System.Collections.Generic;
using System.Reflection;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the level scene's objects in code and wires their references the way a scene file would.
/// </summary>
public static class LevelScene
{
    public const string Name = "Level_01";
    /// <summary>
    /// The starting module is 40 units long. The rescue viking at x=6 and the encounter at x=14
    /// both fall inside it.
    /// </summary>
    public const float ModuleLength = 40f;

    /// <summary>
    /// The active flag is passed through. Panels that start hidden, such as the pause panel, the
    /// summary and the join panels, are made with false.
    /// </summary>
    static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Scenes.Make<T>(name, parent, active);
    }

    public static void Build()
    {
        // Parts must run first: ArenaScene.Build, for example, looks up the camera's
        // ProCamera2DNumericBoundaries that Parts creates.
        Parts();

        var module = Make<Module>("Module_Start");
        module.Length = ModuleLength;

        // a viking waiting to be rescued, placed in the starting module
        var viking = Object.Instantiate(ClanManager.Instance.GetClanVikings()[0].Prefab, module.transform);
        viking.name = "Viking_Warrior";
        // Depth 5 is the middle of the Ground band set in Parts (MinZ 2, MaxZ 8), where the
        // encounter is also placed.
        viking.transform.position = new Vector3(6f, 0f, 5f);

        // the encounter: entered when the camera's target reaches it; its waves come from the right
        var encounter = Make<Encounter>("Encounter_Draugrs", module.transform);
        encounter.transform.position = new Vector3(14f, 0f, 5f);
        encounter.Title = "encounter.draugrs";
        encounter.GenerateEncounter = false;
        // GameData.Waves creates a new EncounterWavesData on every call, so this encounter does
        // not share its waves asset with any other.
        encounter.WavesDatas = new System.Collections.Generic.List<EncounterWavesData> { GameData.Waves() };
        encounter.Boundaries = encounter.gameObject.AddComponent<ProCamera2DTriggerBoundaries>();
        encounter.Boundaries.TriggerSize = new Vector2(4f, 100f);
        // Left −10 and right 10 make a 20-unit band, the same width as the arena's ±Width/2 with
        // Width 20.
        encounter.Boundaries.LeftBoundary = -10f;
        encounter.Boundaries.RightBoundary = 10f;

        StartingLevel(module);
    }

    /// <summary>The scene's Level: one starting stage that begins at the module.</summary>
    public static Level StartingLevel(Module module)
    {
        var level = Make<Level>("Level");
        // The level is made at the scene root, and its single stage is its child.
        level.RegionName = RegionName.None;
        var stage = Make<StartingStage>("StartingStage", level.transform);
        stage.StartingModule = module;
        // The stage is made as a child of the level and also listed in Stages. That list is the
        // only link from the level to the module.
        level.Stages = new LevelStage[] { stage };
        return level;
    }

    /// <summary>What a level scene holds beside its modules: the hubs, GameGod and its services, the pool, the encounter
    /// manager, GameStateWatchman with the summary, the pause menu, the camera, the HUD and GameplayPlayersManager.</summary>
    public static void Parts()
    {
        Make<GlobalEventHubResolver>("GlobalEventHubResolver");
        Make<LoadingManagerEventHub>("LoadingManagerEventHub");
        Make<GlobalActorEventsHub>("GlobalActorEventsHub");
        Make<GlobalValkyrieEventsHub>("GlobalValkyrieEventsHub");
        Make<GlobalSoulEventsHub>("GlobalSoulEventsHub");

        var god = Make<GameGod>("GameGod");
        var ground = god.gameObject.AddComponent<Ground>();
        // Actors are placed at z=5, the middle of this 2 to 8 depth band.
        ground.MinZ = 2f; ground.MaxZ = 8f;
        var grid = Make<Apex.WorldGeometry.GridComponent>("Grid");
        grid.transform.position = new Vector3(80f, 0f, 5f);
        // Six cells of one unit give six units of depth, matching the Ground band's width. Two
        // hundred cells cover 200 units along x.
        grid.sizeX = 200; grid.sizeZ = 6; grid.cellSize = 1f;
        god.EnemySpawner = Make<EnemySpawner>("EnemySpawner", god.transform);
        // The spawner's three StatIncreaseOverTime values are fresh objects with their defaults,
        // rather than null.
        god.EnemySpawner.HP = new StatIncreaseOverTime();
        god.EnemySpawner.DMG = new StatIncreaseOverTime();
        god.EnemySpawner.Points = new StatIncreaseOverTime();
        god.availableBalancingDatas = GameData.Difficulties().ToArray();
        // Difficulties caches its list, so every scene built in a run shares the same assets.
        // Index 0 is "normal".
        god.BalancingData = god.availableBalancingDatas[0];
        god.vikingBeardColors = new VikingColorHSV[0];
        god.LevelFinishedEffects = new EffectDefinitionObject[0];
        god.ExtraModulesManager = Make<ExtraModulesManager>("ExtraModules", god.transform);
        god.EncounterWallsManager = Make<EncounterWallsManager>("EncounterWalls", god.transform);
        // Both walls start inactive under the walls manager.
        god.EncounterWallsManager.LeftWall = Make<BoxCollider>("LeftWall", god.EncounterWallsManager.transform, false).gameObject;
        god.EncounterWallsManager.RightWall = Make<BoxCollider>("RightWall", god.EncounterWallsManager.transform, false).gameObject;
        god.bossHpBar = Make<HPBarUIBoss>("BossHpBar", god.transform, false);
        god.PossessionRadius = 2f;
        god.PossessionBaseTime = 2f;
        god.ValkyrieResurrectionBaseTime = 10f;
        god.LevelTimeout = 1f;
        // a possessed enemy that keeps attacking fills its heat in about three seconds; the pad rumbles with the heat
        god.EnemyHeatPerSecond = 0.3f;
        god.HeatVibrationFormula = new HeatVibrationFormula { VibrationCurve = new CurveValue { MaxValue = 0.6f } };
        god.DefaultEnemyHpBarColor = Color.red;
        god.DefaultChampionHpBarColor = Color.yellow;
        god.DefaultUniqueHpBarColor = new Color(1f, 0f, 1f);
        god.DefaultVikingHpBarColor = Color.gray;
        god.VikingSpawner = Make<VikingSpawner>("VikingSpawner", god.transform);
        god.SkillRunesManager = Make<SkillRunesManager>("SkillRunesManager", god.transform);
        god.SkillRunesManager.SkillRunesCollection = ScriptableObject.CreateInstance<SkillRuneData>();
        god.SkillRunesManager.EnemiesSkillsCollection = ScriptableObject.CreateInstance<SkillRuneData>();
        god.SkillRunesManager.EffectsCollection = ScriptableObject.CreateInstance<SkillRuneData>();
        var potions = Make<PotionEffectManager>("PotionEffectManager", god.transform);
        potions.PotionsData = ScriptableObject.CreateInstance<PotionsData>();
        // The potion data gets empty lists rather than null entries.
        potions.PotionsData.Effects = new List<EffectDefinitionObject>();
        potions.PotionsData.NegativeEffects = new List<EffectDefinitionObject>();
        potions.PotionsData.Potions = new List<PotionOrbBrain>();
        // berserk mode: entered in an encounter's middle wave once the players' glory in it passes their points
        var berserk = Make<BerserkDirector>("BerserkDirector", god.transform);
        berserk.Events = new[] { GameData.BerserkEvent() };
        berserk.PointsPerPlayer = 60f;

        ScriptableObject.CreateInstance<GlyphHelper.GlyphData>();
        var pool = Make<GameObjectPool>("GameObjectPool");
        // The pool is handed to Prefabs so the prefabs it knows are registered with the pool.
        Prefabs.Register(pool);

        var encounters = Make<EncounterManager>("EncounterManager");
        encounters.EncounterUI = Make<EncounterUI>("EncounterUI", encounters.transform);
        encounters.EncounterUI.Title = Make<UnityEngine.UI.Text>("Title", encounters.EncounterUI.transform);
        // The Title text gets a new Font object named "Title".
        encounters.EncounterUI.Title.font = new Font { name = "Title" };
        var watchman = Make<GameStateWatchman>("GameStateWatchman");
        // The pause before victory and the victory phase last 0.2 and 0.5 seconds.
        watchman.timeBeforeVictory = 0.2f;
        watchman.victoryDuration = 0.5f;
        var summary = watchman.summaryScreen = Make<SummaryScreen.SummaryScreenEvents>("SummaryScreen", watchman.transform, false);
        // Five panels are indexed by SummaryScreen.ScreenType, so the DeathMatch value cast to int
        // below must be less than 5.
        summary.Trees = new GameObject[5];
        for (int i = 0; i < summary.Trees.Length; i++) summary.Trees[i] = Make<RectTransform>("Panel" + i, summary.transform).gameObject;
        summary.PlayerLines = new UnityEngine.UI.Text[4];
        for (int i = 0; i < summary.PlayerLines.Length; i++) summary.PlayerLines[i] = Make<UnityEngine.UI.Text>("Player" + i, summary.transform);
        Make<UnityEngine.UI.Button>("Continue", summary.transform).onClick.AddListener(summary.Continue);
        // the deathmatch panel: the round's winner and the players' round points; its animation gives the winner a point
        var end = summary.Trees[(int)SummaryScreen.ScreenType.DeathMatch].AddComponent<DeathmatchEndScreen>();
        end.winnerPlayerName = Make<Text>("Winner", end.transform);
        end.otherPlayers = new List<PlayerDeathmatchPoints>();
        // Four end-screen score rows are made with inGame false, while the HUD's kill panels use
        // true.
        for (int i = 0; i < 4; i++) end.otherPlayers.Add(DeathmatchPoints("Player" + i, end.transform, false));
        // After ShownAnimationEvent's default delay of 0.5 seconds from Start, AssignPointToWinner
        // runs.
        end.gameObject.AddComponent<ShownAnimationEvent>().Event.AddListener(end.AssignPointToWinner);

        // the pause menu (it keeps itself across scenes): the Pause button opens it, Resume closes it; the level's
        // EventSystem keeps the selected button
        Make<UnityEngine.EventSystems.EventSystem>("EventSystem");
        var pause = Make<PauseMenuScript>("PauseMenu");
        pause.pauseMenu = Make<RectTransform>("PausePanel", pause.transform, false).gameObject;
        pause.minorPanel = Make<RectTransform>("Buttons", pause.pauseMenu.transform).gameObject;
        pause.Resume = Make<UnityEngine.UI.Button>("Resume", pause.minorPanel.transform);
        pause.Resume.onClick.AddListener(pause.ResumeGame);
        pause.RestartBtn = Make<UnityEngine.UI.Button>("Restart", pause.minorPanel.transform);
        pause.RestartBtn.onClick.AddListener(pause.Restart);
        pause.Win = Make<UnityEngine.UI.Button>("AutoWin", pause.minorPanel.transform);
        pause.Win.onClick.AddListener(pause.AutoWin);
        pause.DisconnectPlayer = Make<UnityEngine.UI.Button>("DisconnectPlayer", pause.minorPanel.transform);
        // selected, the next player to press Leave leaves the game
        Scenes.Trigger(pause.DisconnectPlayer.gameObject, UnityEngine.EventSystems.EventTriggerType.Select, e => pause.MarkAsReadyToLeave(true));
        Scenes.Trigger(pause.DisconnectPlayer.gameObject, UnityEngine.EventSystems.EventTriggerType.Deselect, e => pause.MarkAsReadyToLeave(false));
        Make<UnityEngine.UI.Button>("Options", pause.minorPanel.transform).onClick.AddListener(pause.OpenOptions);
        var quit = Make<UnityEngine.UI.Button>("Quit", pause.minorPanel.transform);
        quit.onClick.AddListener(pause.ReturnToMenu);
        pause.ExitBtnText = Make<UnityEngine.UI.Text>("Text", quit.transform);
        pause.optionSpawner = Make<Fenlemex.NestedPrefab>("Options", pause.pauseMenu.transform);
        pause.optionSpawner.Prefab = Host.Prefab("OptionsPanel", typeof(OptionsButtonHandler));
        // The controls are set up on the prefab itself, so each copy the NestedPrefab spawns
        // carries them.
        Scenes.OptionsControls(pause.optionSpawner.Prefab.GetComponent<OptionsButtonHandler>());
        pause.saveIconIndicator = Make<RectTransform>("SaveIcon", pause.transform, false).gameObject;
        pause.quitConfirmation = Make<RectTransform>("QuitConfirmation", pause.transform, false).gameObject;
        Make<UnityEngine.UI.Button>("Yes", pause.quitConfirmation.transform).onClick.AddListener(pause.ConfirmReturnToMenu);
        // No: ResumeGame is what closes the confirmation (with the pause panel)
        Make<UnityEngine.UI.Button>("No", pause.quitConfirmation.transform).onClick.AddListener(pause.ResumeGame);
        // Like the save icon and the quit confirmation, these panels are made inactive.
        pause.controllerDisconnected = Make<RectTransform>("ControllerDisconnected", pause.transform, false).gameObject;
        pause.profileSignOut = Make<RectTransform>("ProfileSignOut", pause.transform, false).gameObject;
        Make<UnityEngine.UI.Button>("Dismiss", pause.profileSignOut.transform).onClick.AddListener(pause.PlayerDisconnectedDismiss);
        // Scenes.Paused is the audio snapshot the pause menu is given.
        pause.audioSnapshot = Scenes.Paused;
        pause.saveFailedInd = Make<SaveFailedIndicator>("SaveFailed", pause.transform);
        pause.saveFailedInd.message = Make<UnityEngine.UI.Text>("Message", pause.saveFailedInd.transform);
        Make<UnityEngine.UI.Button>("Ok", pause.saveFailedInd.transform).onClick.AddListener(pause.saveFailedInd.Confirm);
        // PauseMenuMode is set to InGame for this scene.
        Make<PauseMenuMode>("PauseMenuMode").Mode = PausePanelMode.InGame;

        var camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.orthographic = true;
        // An orthographic size of 5 makes the view 10 units tall.
        camera.orthographicSize = 5f;
        camera.gameObject.AddComponent<ProCamera2D>();
        // ArenaScene.Build finds this component with FindObjectOfType, so it must exist once Parts
        // has run.
        camera.gameObject.AddComponent<ProCamera2DNumericBoundaries>();
        camera.gameObject.AddComponent<ProCamera2DShake>();
        camera.gameObject.AddComponent<AudioSource>();
        var cam = camera.gameObject.AddComponent<cameraScript>();
        cam.LeftBoundary = Make<BoxCollider>("LeftBoundary", camera.transform);
        // Both boundary colliders are children of the camera.
        cam.RightBoundary = Make<BoxCollider>("RightBoundary", camera.transform);

        var ui = Make<UIGod>("UIGod");
        ui.MoveForwardArrow = new GameObject("MoveForwardArrow");
        // With worldPositionStays false, the arrow keeps its local position under UIGod.
        ui.MoveForwardArrow.transform.SetParent(ui.transform, false);
        var timer = Make<OnScreenTimer>("OnScreenTimer", ui.transform);
        timer.timerLabel = Make<TextMeshProUGUI>("Timer", timer.transform, false);
        timer.titleLabel = Make<TextMeshProUGUI>("Title", timer.transform, false);
        // The one viking player prefab supplies the valkyrie skeleton for the HUD and later
        // becomes GameplayPlayersManager's VikingPlayerPrefab.
        var vikingPlayer = Prefabs.VikingPlayer();
        // Passing true includes inactive children when searching for the SkeletonAnimation.
        Hud(ui.transform, vikingPlayer.GetComponentInChildren<SkeletonAnimation>(true).skeletonDataAsset);
        god.PollUI = Make<PollUI>("PollUI", ui.transform, false);
        god.PollUI.PollChoices = new List<PollChoiceUI>();
        // Three poll choices are made inactive, each with a Label text and a Button on its own
        // object.
        for (int i = 0; i < 3; i++)
        {
            var choice = Make<PollChoiceUI>("Choice" + i, god.PollUI.transform, false);
            choice.Label = Make<Text>("Label", choice.transform);
            choice.Button = choice.gameObject.AddComponent<Button>();
            god.PollUI.PollChoices.Add(choice);
        }
        god.CardManager = Make<CardManager>("CardManager", ui.transform);
        god.CardManager.CardCollection = ScriptableObject.CreateInstance<CardData>();
        // the shown cards: a CardUI shows a card's image, title, chance and description, then moves to its container
        var cards = new List<CardUI>();
        var containers = new List<CardContainer>();
        var bottom = Make<RectTransform>("BottomCards", god.CardManager.transform);
        for (int i = 0; i < 4; i++)
        {
            // The card's RectTransform is made inactive, then CardUI is added to the same
            // GameObject.
            var card = Make<RectTransform>("Card" + i, god.CardManager.transform, false).gameObject.AddComponent<CardUI>();
            card.CardImage = Make<Image>("Image", card.transform);
            card.Title = CardTitle("Title", card.transform);
            card.TitleSide = CardTitle("TitleSide", card.transform);
            card.Description = Make<Text>("Description", card.transform);
            card.Animator = card.gameObject.AddComponent<Animator>();
            cards.Add(card);
            // The containers follow the cards' order, one per card index, under the BottomCards
            // panel.
            containers.Add(Make<CardContainer>("CardContainer" + i, bottom, false));
        }
        // These CardManager fields are private, so they are set by name through Serialized.
        Serialized(god.CardManager, "CardsUIPool", cards);
        Serialized(god.CardManager, "CardContainersPool", containers);
        Serialized(god.CardManager, "BottomCardsPanel", bottom.gameObject);

        var players = Make<GameplayPlayersManager>("GameplayPlayersManager");
        players.VikingPlayerPrefab = vikingPlayer;
    }

    /// <summary>Sets a component's private [SerializeField] field, as the scene file does.</summary>
    static void Serialized(Object target, string field, object value)
    {
        // GetField finds only fields declared on the runtime type itself. A renamed field, or one
        // declared on a base class, returns null, and SetValue then throws a
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static CardTitle CardTitle(string name, Transform card)
    {
        var title = Make<Text>(name, card);
        // The chance text is a child of its title text.
        return new CardTitle { Title = title, Chance = Make<Text>("Chance", title.transform) };
    }

    /// <summary>The players' HUD: upgradePointsRefresh gives each joined player a panel with its glory, the XP bar of the
    /// actor it possesses, its power-ups and its timed effects. A pad pressing Start opens a free panel's join panel:
    /// she picks one of the four valkyries (the game's player profiles) not yet playing.</summary>
    static void Hud(Transform parent, SkeletonDataAsset valkyrie)
    {
        var hud = Make<upgradePointsRefresh>("PlayersHud", Make<Canvas>("HudCanvas", parent).transform);
        // Four definitions, one per valkyrie. colorType is cast from the index, and PlayerColors
        // must have at least four entries.
        var definitions = new PlayerDefinitionScriptable[4];
        for (int i = 0; i < definitions.Length; i++)
        {
            var definition = definitions[i] = ScriptableObject.CreateInstance<PlayerDefinitionScriptable>();
            definition.colorType = (PlayerColorType)i;
            // The chained assignment gives both the asset name and the skin name the lower-case
            // colour name, such as "blue" for the enum's Blue member.
            definition.name = definition.skinName = definition.colorType.ToString().ToLower();
            definition.playerColor = GameProfileManager.PlayerColors[i];
            // All four share one skeleton, and the skin name sets each valkyrie apart.
            definition.skeletonDataAsset = valkyrie;
        }
        hud.playerPanel = new InGameJoinPanel.PlayerPanel[4];
        for (int i = 0; i < hud.playerPanel.Length; i++)
        {
            var panel = hud.playerPanel[i] = Make<InGameJoinPanel.PlayerPanel>("PlayerPanel" + i, hud.transform);
            var points = panel.pointsPanel = Make<PlayerPointsPanel>("Points", panel.transform, false);
            points.pointsLabel = Make<TextMeshProUGUI>("Glory", points.transform);
            var xp = points.expSlider = Make<XpBarUI>("XpBar", points.transform, false);
            // With IsInWorldSpace false, the XP bar is a screen-space HUD bar rather than one over
            // an actor.
            xp.IsInWorldSpace = false;
            xp.Slider = Make<Slider>("Slider", xp.transform);
            xp.Fill = Make<Image>("Fill", xp.Slider.transform);
            xp.fillArea = Make<RectTransform>("FillArea", xp.Slider.transform);
            // There are three markers, as many as the levels GameData.Leveling defines.
            xp.sliderMarkers = new Image[3];
            for (int m = 0; m < xp.sliderMarkers.Length; m++) xp.sliderMarkers[m] = Make<Image>("Marker" + m, xp.fillArea, false);
            points.displayManager = Make<PowerUpDisplayManager>("PowerUps", points.transform);
            points.displayManager.icons = new PowerUpImage[4];
            for (int p = 0; p < points.displayManager.icons.Length; p++)
                points.displayManager.icons[p] = new PowerUpImage { image = Make<Image>("PowerUp" + p, points.displayManager.transform, false) };
            points.EffectUI = Make<EffectUI>("Effects", points.transform);
            points.EffectUI.Icons = new Image[4];
            for (int e = 0; e < points.EffectUI.Icons.Length; e++) points.EffectUI.Icons[e] = Make<Image>("Effect" + e, points.EffectUI.transform, false);
            panel.killPanel = DeathmatchPoints("Kills", panel.transform, true);

            var join = panel.joinPanel = Make<InGameJoinPanel.PlayerJoinPanel>("Join", panel.transform, false);
            join.selectSound = Sound("SelectSound", join.transform);
            join.confirmSound = Sound("ConfirmSound", join.transform);
            // Slot s is tied to definitions[s], so the join panel's slots follow the colour order.
            join.players = new PlayerInGameSlot[definitions.Length];
            for (int s = 0; s < join.players.Length; s++)
            {
                var slot = join.players[s] = Make<PlayerInGameSlot>("Slot" + s, join.transform);
                slot.playerDefinition = definitions[s];
                slot.skeletonGraphic = slot.gameObject.AddComponent<SkeletonGraphic>();
                slot.skeletonGraphic.skeletonDataAsset = valkyrie;
                slot.button = slot.gameObject.AddComponent<RewiredButton>();
                slot.lvl = Make<TextMeshProUGUI>("Level", slot.transform);
                slot.charName = Make<TextMeshProUGUI>("Name", slot.transform);
            }
        }
    }

    /// <summary>A player's deathmatch score: a pip for each point to play to, lit as the points come (in game: the kills).</summary>
    static PlayerDeathmatchPoints DeathmatchPoints(string name, Transform parent, bool inGame)
    {
        var points = Make<PlayerDeathmatchPoints>(name, parent, false);
        // Prefabs.DeathmatchPoint supplies the pip object, and pointGoParrent is the RectTransform
        // the pips are put under.
        points.pointGo = Prefabs.DeathmatchPoint();
        points.pointGoParrent = Make<RectTransform>("Points", points.transform);
        points.nameLabel = Make<TextMeshProUGUI>("Name", points.transform);
        points.inGamePoints = inGame;
        return points;
    }

    static PlaySoundAction Sound(string name, Transform parent)
    {
        var sound = Make<PlaySoundAction>(name, parent);
        // The list holds one SoundEffect, added to the action's own GameObject.
        sound.Sounds = new List<SoundEffect> { sound.gameObject.AddComponent<SoundEffect>() };
        return sound;
    }
}
