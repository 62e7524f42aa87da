// The level scene: built from the first commit's gameplay components as the level's scene file would hold them.
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEngine;

public static class LevelScene
{
    public const string Name = "Level_01";
    public const float ModuleLength = 40f;

    static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Scenes.Make<T>(name, parent, active);
    }

    public static void Build()
    {
        Make<GlobalEventHubResolver>("GlobalEventHubResolver");
        Make<LoadingManagerEventHub>("LoadingManagerEventHub");
        Make<GlobalActorEventsHub>("GlobalActorEventsHub");
        Make<GlobalValkyrieEventsHub>("GlobalValkyrieEventsHub");

        var god = Make<GameGod>("GameGod");
        var ground = god.gameObject.AddComponent<Ground>();
        ground.MinZ = 2f; ground.MaxZ = 8f;
        var grid = Make<Apex.WorldGeometry.GridComponent>("Grid");
        grid.transform.position = new Vector3(80f, 0f, 5f);
        grid.sizeX = 200; grid.sizeZ = 6; grid.cellSize = 1f;
        god.EnemySpawner = Make<EnemySpawner>("EnemySpawner", god.transform);
        god.EnemySpawner.HP = new StatIncreaseOverTime();
        god.EnemySpawner.DMG = new StatIncreaseOverTime();
        god.EnemySpawner.Points = new StatIncreaseOverTime();
        god.availableBalancingDatas = GameData.Difficulties().ToArray();
        god.BalancingData = god.availableBalancingDatas[0];
        god.vikingBeardColors = new VikingColorHSV[0];
        god.LevelFinishedEffects = new EffectDefinitionObject[0];
        god.ExtraModulesManager = Make<ExtraModulesManager>("ExtraModules", god.transform);
        god.EncounterWallsManager = Make<EncounterWallsManager>("EncounterWalls", god.transform);
        god.EncounterWallsManager.LeftWall = Make<BoxCollider>("LeftWall", god.EncounterWallsManager.transform, false).gameObject;
        god.EncounterWallsManager.RightWall = Make<BoxCollider>("RightWall", god.EncounterWallsManager.transform, false).gameObject;
        god.bossHpBar = Make<HPBarUIBoss>("BossHpBar", god.transform, false);
        god.PossessionRadius = 2f;
        god.PossessionBaseTime = 2f;
        god.ValkyrieResurrectionBaseTime = 2f;
        god.LevelTimeout = 1f;
        god.HeatVibrationFormula = new HeatVibrationFormula();

        ScriptableObject.CreateInstance<GlyphHelper.GlyphData>();
        var pool = Make<GameObjectPool>("GameObjectPool");
        Prefabs.Register(pool);

        var encounters = Make<EncounterManager>("EncounterManager");
        encounters.EncounterUI = Make<EncounterUI>("EncounterUI", encounters.transform);
        encounters.EncounterUI.Title = Make<UnityEngine.UI.Text>("Title", encounters.EncounterUI.transform);
        encounters.EncounterUI.Title.font = new Font { name = "Title" };
        var watchman = Make<GameStateWatchman>("GameStateWatchman");
        watchman.timeBeforeVictory = 0.2f;
        watchman.victoryDuration = 0.5f;
        var summary = watchman.summaryScreen = Make<SummaryScreen.SummaryScreenEvents>("SummaryScreen", watchman.transform, false);
        summary.Trees = new GameObject[5];
        for (int i = 0; i < summary.Trees.Length; i++) summary.Trees[i] = Make<RectTransform>("Panel" + i, summary.transform).gameObject;
        summary.PlayerLines = new UnityEngine.UI.Text[4];
        for (int i = 0; i < summary.PlayerLines.Length; i++) summary.PlayerLines[i] = Make<UnityEngine.UI.Text>("Player" + i, summary.transform);
        Make<UnityEngine.UI.Button>("Continue", summary.transform).onClick.AddListener(summary.Continue);

        // the pause menu (it keeps itself across scenes): the Pause button opens it, Resume closes it
        var pause = Make<PauseMenuScript>("PauseMenu");
        pause.pauseMenu = Make<RectTransform>("PausePanel", pause.transform, false).gameObject;
        pause.minorPanel = Make<RectTransform>("Buttons", pause.pauseMenu.transform).gameObject;
        pause.Resume = Make<UnityEngine.UI.Button>("Resume", pause.minorPanel.transform);
        pause.Resume.onClick.AddListener(pause.ResumeGame);
        pause.DisconnectPlayer = Make<UnityEngine.UI.Button>("DisconnectPlayer", pause.minorPanel.transform);
        var quit = Make<UnityEngine.UI.Button>("Quit", pause.minorPanel.transform);
        quit.onClick.AddListener(pause.ReturnToMenu);
        pause.ExitBtnText = Make<UnityEngine.UI.Text>("Text", quit.transform);
        pause.optionSpawner = Make<Fenlemex.NestedPrefab>("Options", pause.pauseMenu.transform);
        pause.optionSpawner.Prefab = Host.Prefab("OptionsPanel", typeof(OptionsButtonHandler));
        pause.saveIconIndicator = Make<RectTransform>("SaveIcon", pause.transform, false).gameObject;
        pause.quitConfirmation = Make<RectTransform>("QuitConfirmation", pause.transform, false).gameObject;
        pause.controllerDisconnected = Make<RectTransform>("ControllerDisconnected", pause.transform, false).gameObject;
        pause.profileSignOut = Make<RectTransform>("ProfileSignOut", pause.transform, false).gameObject;
        pause.saveFailedInd = Make<SaveFailedIndicator>("SaveFailed", pause.transform);
        pause.saveFailedInd.message = Make<UnityEngine.UI.Text>("Message", pause.saveFailedInd.transform);

        var camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        camera.gameObject.AddComponent<ProCamera2D>();
        camera.gameObject.AddComponent<ProCamera2DNumericBoundaries>();
        camera.gameObject.AddComponent<ProCamera2DShake>();
        camera.gameObject.AddComponent<AudioSource>();
        var cam = camera.gameObject.AddComponent<cameraScript>();
        cam.LeftBoundary = Make<BoxCollider>("LeftBoundary", camera.transform);
        cam.RightBoundary = Make<BoxCollider>("RightBoundary", camera.transform);

        var ui = Make<UIGod>("UIGod");
        ui.MoveForwardArrow = new GameObject("MoveForwardArrow");
        ui.MoveForwardArrow.transform.SetParent(ui.transform, false);
        var timer = Make<OnScreenTimer>("OnScreenTimer", ui.transform);
        timer.timerLabel = Make<TextMeshProUGUI>("Timer", timer.transform, false);
        timer.titleLabel = Make<TextMeshProUGUI>("Title", timer.transform, false);

        var players = Make<GameplayPlayersManager>("GameplayPlayersManager");
        players.VikingPlayerPrefab = Prefabs.VikingPlayer();

        var module = Make<Module>("Module_Start");
        module.Length = ModuleLength;

        // a viking waiting to be rescued, placed in the starting module
        var viking = Object.Instantiate(ClanManager.Instance.GetClanVikings()[0].Prefab, module.transform);
        viking.name = "Viking_Warrior";
        viking.transform.position = new Vector3(6f, 0f, 5f);

        // the encounter: entered when the camera's target reaches it; its waves come from the right
        var encounter = Make<Encounter>("Encounter_Draugrs", module.transform);
        encounter.transform.position = new Vector3(14f, 0f, 5f);
        encounter.Title = "encounter.draugrs";
        encounter.GenerateEncounter = false;
        encounter.WavesDatas = new System.Collections.Generic.List<EncounterWavesData> { GameData.Waves() };
        encounter.Boundaries = encounter.gameObject.AddComponent<ProCamera2DTriggerBoundaries>();
        encounter.Boundaries.TriggerSize = new Vector2(4f, 100f);
        encounter.Boundaries.LeftBoundary = -10f;
        encounter.Boundaries.RightBoundary = 10f;

        var level = Make<Level>("Level");
        level.RegionName = RegionName.None;
        var stage = Make<StartingStage>("StartingStage", level.transform);
        stage.StartingModule = module;
        level.Stages = new LevelStage[] { stage };
    }
}
