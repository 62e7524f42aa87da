using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Com.LuisPedroFonseca.ProCamera2D;
using Xunit;
using MCStorage;
using Spine.Unity;

// J3 level bootstrap and module chain, J4 scene presentation, J20 encounters, J21 waves and spawners, J22 module conditions, J27 balancing data.
[Collection("Host")]
public class LevelTests
{
    const string Unit = "{\"_hp\":1,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":1}";
    const string Balancing = "{\"_enemies\":" + Unit + ",\"_vikings\":" + Unit + ",\"_followers\":" + Unit + ",\"_valkyries\":" + Unit
        + ",\"_destructibles\":" + Unit + ",\"_champions\":{\"_hp\":3,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":4},\"_uniques\":" + Unit
        + ",\"_encounterCountMultiplier\":1.0,\"_gloryDwarfFrequency\":{\"Min\":100,\"Max\":100},\"_pointsMultiplier\":[1.0]}";

    static BalancingData MakeBalancing()
    {
        var data = ScriptableObject.CreateInstance<BalancingData>();
        JsonUtility.FromJsonOverwrite(Balancing, data);
        return data;
    }

    // A fresh player: the last test's objects destroyed (their singletons let go), then the host reset.
    internal static void Fresh()
    {
        EnemyGui = null;
        foreach (var go in Object.FindObjectsOfType<GameObject>(true)) Object.DestroyImmediate(go);
        Host.Reset();
    }

    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // J4: the screen fades out and in, darkness deepens the vignette and lifts, rain darkens the screen and stops.
    [Fact]
    public void FadeDarknessAndRainRunOverTime()
    {
        Fresh();
        EnvironmentManager env = null;
        FadeTools fade = null;
        Host.Build(() =>
        {
            env = Make<EnvironmentManager>("Environment");
            env.Vignete = env.gameObject.AddComponent<VignetteAndChromaticAberration>();
            env.DarkVigneteMaxIntensity = 0.8f;
            var rain = env.RainManager = Make<RainManager>("Rain", env.transform);
            rain.RainParticles = Make<ParticleSystem>("Drops", rain.transform);
            rain.RainGroundParticles = Make<ParticleSystem>("Splashes", rain.transform);
            rain.LightningParticles = Make<ParticleSystem>("Lightning", rain.transform);
            rain.DarkScreen = Make<SpriteRenderer>("Dark", rain.transform);
            rain.DarkScreenColorOn = new Color(0, 0, 0.2f, 0.6f);
            rain.DarkScreenColorOff = new Color(0, 0, 0, 0);
            rain.ColorLerpDuration = 1f;

            fade = Make<FadeTools>("Fade");
            fade.FadeOutImage = Make<Image>("FadeOut", fade.transform);
            fade.FadeOutTween = fade.FadeOutImage.gameObject.AddComponent<LeanTweenColor>();
            fade.FadeOutTween.To = Color.black;
            fade.FadeInImage = Make<Image>("FadeIn", fade.transform);
            fade.FadeInTween = fade.FadeInImage.gameObject.AddComponent<LeanTweenColor>();
            fade.FadeInTween.From = Color.black;
            fade.FadeInTween.To = new Color(0, 0, 0, 0);
        });
        Host.Step(0.02f);

        var faded = false;
        fade.FadeOut(() => faded = true, 0.5f);
        env.EnterDarkness(1f, 2f);
        env.StartRaining();
        Host.Run(1.2f);

        Assert.True(faded);
        Assert.Equal(1f, fade.FadeOutImage.color.a, 2);
        Assert.True(env.Vignete.enabled);
        Assert.Equal(0.8f, env.Vignete.intensity, 2);
        Assert.Equal(env.RainManager.DarkScreenColorOn, env.RainManager.DarkScreen.color);
        Assert.True(env.RainManager.RainParticles.isPlaying);

        fade.FadeIn();
        env.ExitDarkness(2f);
        env.StopRaining();
        Host.Run(1.2f);

        Assert.False(fade.FadeInImage.gameObject.activeSelf);
        Assert.False(env.Vignete.enabled);
        Assert.False(env.RainManager.DarkScreen.gameObject.activeSelf);
    }

    // J21 rule: a caller waits its delay, then calls its waves one interval apart (Duration spread over the waves).
    [Fact]
    public void ReinforcementsCallerBlackBoxCallsWavesOnTheirTimers()
    {
        var calls = new System.Collections.Generic.List<float>();
        var time = 0f;
        var box = new ReinforcementsCallerBlackBox { Delay = 1f, Waves = 3, Duration = 2f, Callback = () => calls.Add(time) };
        box.Start();
        for (var i = 0; i < 50; i++)
        {
            time += 0.1f;
            box.Update(0.1f);
        }

        Assert.Equal(3, calls.Count);
        Assert.Equal(1f, calls[0], 1);
        Assert.Equal(2f, calls[1], 1);
        Assert.Equal(3f, calls[2], 1);
    }

    // J22 rules: a distance condition needs the camera past it for more than 3 frames; an OR finishes on its first child
    // and turns the others off; a finish delay holds the Finished event back.
    [Fact]
    public void DistanceOrAndDelayedConditionsFinishOnTheirRules()
    {
        Fresh();
        ProCamera2D camera = null;
        DistanceCondition near = null, far = null;
        OrModuleCondition or = null;
        Host.Build(() =>
        {
            camera = Make<ProCamera2D>("Camera");
            near = Make<DistanceCondition>("Near");
            near.TriggerDistance = 5f;
            near.FinishEventDelay = 0.5f;
            far = Make<DistanceCondition>("Far");
            far.TriggerDistance = 50f;
            or = Make<OrModuleCondition>("Or");
            or.Conditions.Add(near);
            or.Conditions.Add(far);
        });
        ModuleCondition finished = null;
        or.Finished.Add(c => finished = c);
        var nearFinishedAt = -1f;
        near.Finished.Add(c => nearFinishedAt = Time.time);

        camera.transform.position = new Vector3(6, 0, 0);
        Host.Step(0.1f);
        camera.transform.position = new Vector3(4, 0, 0);
        Host.Step(0.1f);
        camera.transform.position = new Vector3(6, 0, 0);
        Host.Step(0.1f); Host.Step(0.1f); Host.Step(0.1f);
        Assert.False(near.IsFinished);

        Host.Step(0.1f);
        Assert.True(near.IsFinished);
        Assert.Null(finished);

        Host.Run(0.6f);
        Assert.Same(or, finished);
        Assert.True(nearFinishedAt >= 0.5f + 0.6f - 0.01f);
        Assert.False(far.enabled);
        Assert.False(far.IsFinished);
    }

    // A level scene: GameGod (ground, extra modules, walls), the level's stages, pool, profile, clan, lobby, camera, players, UI.
    internal static Level BuildLevel(RegionName region, params LevelStage[] extraStages)
    {
        Level level = null;
        Host.Build(() =>
        {
            new GameObject("Profiles").AddComponent<GameProfileManager>();
            var clan = new GameObject("Clans").AddComponent<ClanManager>();
            clan.FallbackClan = ScriptableObject.CreateInstance<ClansTools.ClanDefinitonsData>();
            new GameObject("Lobby").AddComponent<LobbyPlayersManager>();
            new GameObject("Hubs").AddComponent<GlobalEventHubResolver>();
            new GameObject("LoadingHub").AddComponent<LoadingManagerEventHub>();
            var pool = new GameObject("Pool").AddComponent<GameObjectPool>();
            pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = "DamageParticle", Prefab = Host.Prefab("DamageParticle", typeof(DamageParticle)) });
            foreach (var name in new[] { "dwarfGlory1", "TrapStun" })
                pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = name, Prefab = Host.Prefab(name) });

            var god = new GameObject("GameGod").AddComponent<GameGod>();
            god.BalancingData = MakeBalancing();
            god.availableBalancingDatas = new BalancingData[0];
            god.gameObject.AddComponent<Ground>();
            god.ExtraModulesManager = god.gameObject.AddComponent<ExtraModulesManager>();
            god.EncounterWallsManager = god.gameObject.AddComponent<EncounterWallsManager>();
            god.EncounterWallsManager.LeftWall = new GameObject("LeftWall");
            god.EncounterWallsManager.RightWall = new GameObject("RightWall");
            god.EncounterWallsManager.Off();

            var camera = new GameObject("Camera") { tag = "MainCamera" };
            var cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 5;
            camera.AddComponent<ProCamera2D>();
            camera.AddComponent<ProCamera2DNumericBoundaries>();
            camera.AddComponent<AudioSource>();
            var cs = camera.AddComponent<cameraScript>();
            cs.LeftBoundary = Make<BoxCollider>("Left", camera.transform);
            cs.RightBoundary = Make<BoxCollider>("Right", camera.transform);

            new GameObject("Players").AddComponent<GameplayPlayersManager>();
            var ui = new GameObject("UI").AddComponent<UIGod>();
            ui.MoveForwardArrow = new GameObject("Arrow");

            level = new GameObject("Level").AddComponent<Level>();
            level.RegionName = region;
            var start = Make<StartingStage>("Start", level.transform);
            start.StartingModule = MakeModule("StartModule", 20f, 10f);
            var stages = new System.Collections.Generic.List<LevelStage> { start };
            stages.AddRange(extraStages);
            foreach (var s in extraStages) s.transform.SetParent(level.transform, false);
            level.Stages = stages.ToArray();
        });
        return level;
    }

    static GameObject EnemyGui;

    // The possession hint an enemy carries as a nested prefab.
    static GameObject MakeEnemyGui()
    {
        var prefab = Host.Prefab("EnemyGui", typeof(ActorPlayersGui));
        var gui = prefab.GetComponent<ActorPlayersGui>();
        gui.possessionSlider = new PossessionSlider();
        gui.possessionSlider.Image = Make<Image>("Fill", prefab.transform);
        return prefab;
    }

    static EnemyBrain MakeEnemy(string name, float x)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 1);
        go.AddComponent<lifeBrain>().WoundAnimation = "";
        var enemy = go.AddComponent<EnemyBrain>();
        enemy.hp = 10;
        enemy.points = 5;
        enemy.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        enemy.LevelManager = new LevelManager();
        enemy.PlayerGuiSpawner = Make<Fenlemex.NestedPrefab>("Gui", go.transform);
        enemy.PlayerGuiSpawner.Prefab = EnemyGui ?? (EnemyGui = MakeEnemyGui());
        return enemy;
    }

    // A module of the given length whose exit is a distance condition at exitX (local).
    static Module MakeModule(string name, float length, float exitX, float unloadPreviousX = -1f)
    {
        var module = new GameObject(name).AddComponent<Module>();
        module.Length = length;
        var exit = Make<DistanceCondition>("Exit", module.transform);
        exit.transform.localPosition = new Vector3(exitX, 0, 0);
        module.SwitchToNextConditions.Add(exit);
        if (unloadPreviousX >= 0)
        {
            var unload = Make<DistanceCondition>("UnloadPrevious", module.transform);
            unload.transform.localPosition = new Vector3(unloadPreviousX, 0, 0);
            module.UnloadPreviousConditions.Add(unload);
        }
        return module;
    }

    static void RegisterModuleScene(string name, float length, float exitX, float unloadPreviousX = -1f)
    {
        UnityEngine.SceneManagement.SceneManager.RegisterScene(name, () => MakeModule(name, length, exitX, unloadPreviousX));
    }

    // J3: the level comes up with its services, the stages resolve a specific and a random module after the starting one,
    // modules are preloaded one after another; the camera script answers closest and on-screen enemy queries; the camera
    // passing a module's exit switches to the next module, passing its unload mark unloads the one before.
    [Fact]
    public void LevelBootsAndChainsModules()
    {
        Fresh();
        RegisterModuleScene("ModA", 30f, 15f, 5f);
        RegisterModuleScene("ModB", 25f, 10f);
        RegisterModuleScene("ModC", 25f, 10f);
        var specific = new GameObject("A").AddComponent<SpecificModuleStage>();
        specific.scene = new SceneField("ModA");
        var random = new GameObject("BorC").AddComponent<RandomModuleStage>();
        random.SceneNames = new System.Collections.Generic.List<SceneField> { new SceneField("ModB"), new SceneField("ModC") };
        var level = BuildLevel(RegionName.None, specific, random);
        var changes = new System.Collections.Generic.List<string>();
        level.ModuleChanged.Add((l, args) => changes.Add(l.CurrentModule.name));

        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));
        Assert.Same(level, GameGod.I.Level);
        Assert.Equal(3, level.ModulesCount());
        Assert.Equal("StartModule", level.CurrentModule.name);
        var modA = level.GetModuleAtPosition(25f);
        var last = level.GetModuleAtPosition(60f);
        Assert.Equal("ModA", modA.name);
        Assert.Contains(last.name, new[] { "ModB", "ModC" });
        Assert.True(level.IsLast(last));
        Assert.Equal(20f, modA.transform.position.x);
        Assert.Equal(50f, last.transform.position.x);

        Assert.NotNull(GameplayPlayersManager.Instance);
        Assert.NotNull(UIGod.I);
        Assert.Same(ProCamera2D.Instance.GetComponent<cameraScript>(), cameraScript.I);

        // the camera script knows the enemies near and on screen
        EnemyBrain near = null, far = null, offscreen = null;
        Host.Build(() =>
        {
            near = MakeEnemy("Near", 3f);
            far = MakeEnemy("Far", -6f);
            offscreen = MakeEnemy("Offscreen", 40f);
        });
        Host.Step(0.02f);
        var from = new GameObject("From").transform;
        from.position = new Vector3(1, 0, 1);
        Assert.Same(near, cameraScript.I.GetClosestEnemy(from, 50f));
        Assert.Null(cameraScript.I.GetClosestEnemy(from, 1f));
        Assert.Equal(new ActorBrain[] { near, far }, cameraScript.I.GetAllEnemies(false));
        from.position = new Vector3(30, 0, 1);
        Assert.Same(offscreen, cameraScript.I.GetClosestEnemy(from, 50f, includeOffscreen: true));
        Object.Destroy(near.gameObject);
        Object.Destroy(far.gameObject);
        Object.Destroy(offscreen.gameObject);

        // passing each module's exit switches to the next; entering the last unloads the first
        var start = level.CurrentModule;
        var camera = ProCamera2D.Instance.transform;
        camera.position = new Vector3(12, 0, 0);
        Host.Run(1f);
        Assert.Same(modA, level.CurrentModule);
        Assert.True(modA.gameObject.activeSelf);
        Assert.False(modA.PlayerEnteredThisModule);

        camera.position = new Vector3(36, 0, 0);
        Host.Run(1f);
        Assert.True(modA.PlayerEnteredThisModule);
        Assert.Same(last, level.CurrentModule);
        Assert.True(start == null);
        camera.position = new Vector3(51, 0, 0);
        Host.Run(1f);
        Assert.True(last.PlayerEnteredThisModule);
        Assert.True(modA != null);
        Assert.Equal(new[] { "ModA", last.name }, changes.ToArray());
    }
}
