/*
 * xUnit tests that drive the game's level code inside a shared host and check the results after
 * simulated time. Each test calls Fresh to destroy every object and reset the host. It then builds
 * a scene inside Host.Build from the factory helpers: BuildLevel for the level skeleton,
 * AddPlayServices for play-time services, and MakeModule, MakeEnemy, MakeActor and MakePlayer for
 * content. It advances time with Host.Step, Host.Run or Host.RunUntil and asserts on the
 * components' public state and events. The only state shared between tests is the cached
 * possession-hint prefab in EnemyGui, which Fresh clears along with the objects. The "Host"
 * collection keeps these tests from running alongside other classes that use the same host.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Com.LuisPedroFonseca.ProCamera2D;
using Xunit;
using MCStorage;
using Spine.Unity;
using UnityEngine.Audio;

// Level bootstrap and module chain, scene presentation, encounters, waves and spawners, module conditions, balancing data.
[Collection("Host")]
public class LevelTests : System.IDisposable
{
    // Other test classes share the host: leave no singleton of ours behind.
    public void Dispose()
    {
        // Cleaning up on teardown as well as at each test's start means that even a test that
        // fails midway leaves no objects or singletons for the next class in the collection.
        Fresh();
    }

    /// <summary>
    /// A unit multiplier set where every stat factor is 1, so balancing with it leaves an actor's
    /// stats as they were. With a factor of 2 instead, hp 10 becomes 20, as the balancing test
    /// checks.
    /// </summary>
    const string Unit = "{\"_hp\":1,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":1}";
    /// <summary>
    /// The template for balancing JSON. Its "_enemies" value is the placeholder token, which
    /// MakeBalancing replaces. The champions entry alone differs from Unit, with hp 3 and points 4.
    /// </summary>
    const string Balancing = "{\"_enemies\":" + Enemies + ",\"_vikings\":" + Unit + ",\"_followers\":" + Unit + ",\"_valkyries\":" + Unit
        + ",\"_destructibles\":" + Unit + ",\"_champions\":{\"_hp\":3,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":4},\"_uniques\":" + Unit
        + ",\"_encounterCountMultiplier\":1.0,\"_gloryDwarfFrequency\":{\"Min\":100,\"Max\":100},\"_pointsMultiplier\":[1.0]}";

    /// <summary>
    /// The placeholder for the enemies' multipliers. string.Replace is case-sensitive, so the
    /// lower-case "_enemies" key in the template is not touched; only the token value is swapped.
    /// </summary>
    const string Enemies = "ENEMIES";

    /// <summary>
    /// Builds a balancing asset for a difficulty. The caller can pass its own enemy multiplier
    /// JSON, which replaces the placeholder before parsing.
    /// </summary>
    static BalancingData MakeBalancing(string difficulty = "Normal", string enemies = Unit)
    {
        var data = ScriptableObject.CreateInstance<BalancingData>();
        // JsonUtility cannot construct ScriptableObjects, so the instance is created first and
        // then filled with FromJsonOverwrite. Fields absent from the JSON keep their defaults.
        JsonUtility.FromJsonOverwrite(Balancing.Replace(Enemies, enemies), data);
        // The difficulty name is not part of the JSON, so it is set afterwards. GameGod compares
        // it with the profile's difficultyLevel when choosing balancing, as the balancing test
        // shows with "Hard".
        data.difficultyName = difficulty;
        return data;
    }

    // A fresh player: the last test's objects destroyed (their singletons let go), then the host reset.
    internal static void Fresh()
    {
        // The cached hint prefab is destroyed with everything else below. Dropping the reference
        // makes the next enemy or player build a new one instead of pointing at a destroyed
        // object.
        EnemyGui = null;
        // The first pass includes inactive objects and destroys everything except objects carrying
        // a cameraScript. Those objects therefore outlive all other objects during teardown.
        foreach (var go in Object.FindObjectsOfType<GameObject>(true)) if (!go.GetComponent<cameraScript>()) Object.DestroyImmediate(go);
        // The second pass removes the camera objects and anything the first pass left behind.
        // DestroyImmediate is used because Destroy would wait for the end of the frame, after
        // Host.Reset.
        foreach (var go in Object.FindObjectsOfType<GameObject>(true)) Object.DestroyImmediate(go);
        // The host is reset only after the scene is empty, so the next test starts from nothing.
        Host.Reset();
    }

    /// <summary>
    /// Creates a named object with one component of type T. SetParent with worldPositionStays false
    /// keeps the object's local transform, so a new child sits at its parent's origin.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // In a level the screen fades out and in, darkness deepens the vignette and lifts, rain darkens the screen and stops;
    // the music fades its track in and crossfades to the fight track while enemies are on screen; the world jump swaps
    // backgrounds, foreground and ground; a garden prop turns to the region; a shadow shrinks as its actor's hitbox rises.
    [Fact]
    public void LevelPresentationFollowsTheGame()
    {
        // Several assertions below compare against absolute times and positions, so the scene must
        // start empty.
        Fresh();
        // GU_Garden is the level's region; the garden prop and the Garden world below are checked
        // against it.
        var level = BuildLevel(RegionName.GU_Garden);
        // The level services are added before the scene objects, so they already exist when those
        // objects start.
        AddPlayServices();
        EnvironmentManager env = null;
        FadeTools fade = null;
        MainSoundPlayer sound = null;
        WorldJumpManager worlds = null;
        Transform prop = null, bone = null, shadow = null;
        var far = new GameObject[2];
        Host.Build(() =>
        {
            // The vignette is attached directly, and darkness is expected to raise its intensity
            // to DarkVigneteMaxIntensity (0.8).
            env = Make<EnvironmentManager>("Environment");
            env.Vignete = env.gameObject.AddComponent<VignetteAndChromaticAberration>();
            env.DarkVigneteMaxIntensity = 0.8f;
            // Rain needs drop, splash and lightning particle systems plus a dark overlay. The
            // overlay should lerp to DarkScreenColorOn over ColorLerpDuration (1 s) while it
            // rains.
            var rain = env.RainManager = Make<RainManager>("Rain", env.transform);
            rain.RainParticles = Make<ParticleSystem>("Drops", rain.transform);
            rain.RainGroundParticles = Make<ParticleSystem>("Splashes", rain.transform);
            rain.LightningParticles = Make<ParticleSystem>("Lightning", rain.transform);
            rain.DarkScreen = Make<SpriteRenderer>("Dark", rain.transform);
            rain.DarkScreenColorOn = new Color(0, 0, 0.2f, 0.6f);
            rain.DarkScreenColorOff = new Color(0, 0, 0, 0);
            rain.ColorLerpDuration = 1f;

            // Two separate images and tweens: the fade-out goes to opaque black, and the fade-in
            // goes from black to fully transparent.
            fade = Make<FadeTools>("Fade");
            fade.FadeOutImage = Make<Image>("FadeOut", fade.transform);
            fade.FadeOutTween = fade.FadeOutImage.gameObject.AddComponent<LeanTweenColor>();
            fade.FadeOutTween.To = Color.black;
            fade.FadeInImage = Make<Image>("FadeIn", fade.transform);
            fade.FadeInTween = fade.FadeInImage.gameObject.AddComponent<LeanTweenColor>();
            fade.FadeInTween.From = Color.black;
            fade.FadeInTween.To = new Color(0, 0, 0, 0);

            sound = Make<MainSoundPlayer>("Sound");
            // DelayChecking sets how long the sound player waits between checks; at 0.5 s, enemies
            // placed later are noticed within the runs that follow.
            sound.DelayChecking = 0.5f;
            var music = new GameObject("Music");
            // Two AudioSources are added before the MultiAudioSource, one for each of the fight
            // track's two clips. The checks below read them in that order through GetComponents.
            music.AddComponent<AudioSource>();
            music.AddComponent<AudioSource>();
            sound.Music = music.AddComponent<MultiAudioSource>();
            sound.Music.PlayOnStart = false;

            worlds = Make<WorldJumpManager>("Worlds");
            worlds.Worlds = new System.Collections.Generic.List<WorldJumpManager.WorldJumpDestination>();
            // World 0 is Midgard and world 1 is Garden. Each world gets a background with one far
            // layer, recorded in far[w], plus a foreground marker and a ground material named
            // after the world, so the ground's current world can be read from the material's name.
            for (var w = 0; w < 2; w++)
            {
                var name = w == 0 ? "Midgard" : "Garden";
                var background = new GameObject(name + "Background");
                var layers = Make<BackgroundManager>("Layers", background.transform);
                layers.Layers.Add(new BackgroundManager.BackgroundLayer { BackgroundsParent = far[w] = new GameObject(name + "Far") });
                worlds.Worlds.Add(new WorldJumpManager.WorldJumpDestination { Name = name, Background = background, GroundMaterial = new Material(Shader.Find("Standard")) { name = name } });
                Make<WorldJumpRegisterForeground>(name + "Foreground").WorldName = name;
            }
            // The ground registers its renderer, and a world jump swaps that renderer's shared
            // material.
            var ground = Make<WorldJumpRegisterGround>("Ground");
            ground.Renderer = ground.gameObject.AddComponent<MeshRenderer>();

            // A RotateToLevel prop is expected to turn away from identity rotation once the
            // level's region is known.
            prop = Make<RotateToLevel>("GardenProp").transform;
            // The jumper actor stands at x 0. The shadow follows its hitbox, which sits on a bone
            // that the test later lifts.
            var actor = MakeActor("Jumper", 0f);
            bone = Make<BoneFollower>("Bone", actor.transform).transform;
            Make<HitBox>("HitBox", bone);
            var caster = Make<ShadowForActor>("ShadowCaster", actor.transform);
            // ShadowFallowType.Hitbox makes the shadow caster track the HitBox under the bone
            // rather than the actor's root.
            caster.fallowType = ShadowForActor.ShadowFallowType.Hitbox;
            caster.shadow = new GameObject("Shadow");
            shadow = caster.shadow.transform;
        });
        // Waits up to 5 s of host time for every stage's module to load.
        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));
        // Lets the services run their first updates after loading. After that, the garden prop has
        // turned, and the Garden far layer is still hidden because Midgard is the current world.
        Host.Run(0.6f);
        Assert.NotEqual(Quaternion.identity, prop.localRotation);
        Assert.False(far[1].activeSelf);

        // A two-clip fight track: clip 0 plays at 0.8 with no enemies on screen, and clip 1 at 0.5
        // while they are. Both start silent.
        var fight = ScriptableObject.CreateInstance<MultiTrackSound>();
        fight.clips = new System.Collections.Generic.List<AudioClipDefinition>
        {
            new AudioClipDefinition { clip = new AudioClip(), startVolume = 0, volume = 0.8f },
            new AudioClipDefinition { clip = new AudioClip(), startVolume = 0, volume = 0.5f }
        };
        // Sets the fight track, then in the same frame starts the fade-out, darkness, rain, the
        // world jump and the hitbox lift. A single 1.5 s run then lets each of them settle.
        sound.SetMusic(fight, 1f, 1f);
        var faded = false;
        // The fade-out takes 0.5 s, so after 1.5 s its callback has fired and the image alpha is
        // 1.
        fade.FadeOut(() => faded = true, 0.5f);
        env.EnterDarkness(1f, 2f);
        env.StartRaining();
        worlds.JumpToNextWorld();
        // Raises the bone 3 units. The expected shadow scale of 1/1.9 corresponds to this height,
        // and the shadow's y stays near the ground at 0.01.
        bone.position = new Vector3(0, 3, 5);
        Host.Run(1.5f);

        Assert.True(faded);
        Assert.Equal(1f, fade.FadeOutImage.color.a, 2);
        Assert.True(env.Vignete.enabled);
        Assert.Equal(0.8f, env.Vignete.intensity, 2);
        Assert.Equal(env.RainManager.DarkScreenColorOn, env.RainManager.DarkScreen.color);
        Assert.True(env.RainManager.RainParticles.isPlaying);
        Assert.True(sound.Music.isPlaying);
        var sources = sound.Music.GetComponents<AudioSource>();
        // No enemy is on screen yet, so only the first clip plays at full volume.
        Assert.Equal(0.8f, sources[0].volume, 2);
        Assert.Equal(0f, sources[1].volume, 2);
        // After the jump, Garden's far layer is shown, Midgard's is hidden, and the ground uses
        // the material named "Garden".
        Assert.True(far[1].activeSelf);
        Assert.False(far[0].activeSelf);
        Assert.Equal("Garden", Object.FindObjectOfType<WorldJumpRegisterGround>().Renderer.sharedMaterial.name);
        Assert.Equal(1f / 1.9f, shadow.localScale.x, 2);
        Assert.Equal(0.01f, shadow.position.y, 3);

        // An enemy at x 3 is within the camera's view, which makes the music cross over to the
        // second clip.
        Host.Build(() => MakeEnemy("Intruder", 3f));
        fade.FadeIn();
        env.ExitDarkness(2f);
        env.StopRaining();
        // 3 s covers the 2 s darkness exit, the 1 s rain colour lerp and the music crossfade.
        Host.Run(3f);
        Assert.Equal(0f, sources[0].volume, 2);
        Assert.Equal(0.5f, sources[1].volume, 2);
        // At the end of the fade-in its image is deactivated, not merely left transparent.
        Assert.False(fade.FadeInImage.gameObject.activeSelf);
        Assert.False(env.Vignete.enabled);
        // When the rain stops, the dark overlay's object is switched off.
        Assert.False(env.RainManager.DarkScreen.gameObject.activeSelf);
    }

    // Rule: a caller waits its delay, then calls its waves one interval apart (Duration spread over the waves).
    [Fact]
    public void ReinforcementsCallerBlackBoxCallsWavesOnTheirTimers()
    {
        // Records the time of each callback on the test's own clock, which advances in step with
        // the box's updates.
        var calls = new System.Collections.Generic.List<float>();
        var time = 0f;
        // With 3 waves spread over a Duration of 2 s, the waves are 1 s apart and start after the
        // 1 s delay, giving calls at 1, 2 and 3 s.
        var box = new ReinforcementsCallerBlackBox { Delay = 1f, Waves = 3, Duration = 2f, Callback = () => calls.Add(time) };
        // Start is called by hand here because the box is a plain object, not a component.
        box.Start();
        // 50 steps of 0.1 s cover 5 s, well past the last call at 3 s, so a count of 3 shows that
        // no extra wave is called.
        for (var i = 0; i < 50; i++)
        {
            time += 0.1f;
            box.Update(0.1f);
        }

        Assert.Equal(3, calls.Count);
        // A precision of one decimal absorbs the float drift of summing 0.1 repeatedly.
        Assert.Equal(1f, calls[0], 1);
        Assert.Equal(2f, calls[1], 1);
        Assert.Equal(3f, calls[2], 1);
    }

    // Rules: a distance condition needs the camera past it for more than 3 frames; an OR finishes on its first child
    // and turns the others off; a finish delay holds the Finished event back.
    [Fact]
    public void DistanceOrAndDelayedConditionsFinishOnTheirRules()
    {
        // The finish delay is checked against Time.time below, so the clock must start from the
        // host reset.
        Fresh();
        ProCamera2D camera = null;
        DistanceCondition near = null, far = null;
        OrModuleCondition or = null;
        Host.Build(() =>
        {
            camera = Make<ProCamera2D>("Camera");
            near = Make<DistanceCondition>("Near");
            // The near condition triggers once the camera is past x 5 and holds its Finished event
            // back for 0.5 s. The far one needs x 50, which the camera never reaches.
            near.TriggerDistance = 5f;
            near.FinishEventDelay = 0.5f;
            far = Make<DistanceCondition>("Far");
            far.TriggerDistance = 50f;
            or = Make<OrModuleCondition>("Or");
            // The OR finishes when either child finishes.
            or.Conditions.Add(near);
            or.Conditions.Add(far);
        });
        ModuleCondition finished = null;
        or.Finished.Add(c => finished = c);
        var nearFinishedAt = -1f;
        // Records when near's own Finished event fires, to compare with the delay.
        near.Finished.Add(c => nearFinishedAt = Time.time);

        // Frame 1 is past 5. Frame 2 is at 4, not past, which resets the count, so the frame at 6
        // before it does not count.
        camera.transform.position = new Vector3(6, 0, 0);
        Host.Step(0.1f);
        camera.transform.position = new Vector3(4, 0, 0);
        Host.Step(0.1f);
        camera.transform.position = new Vector3(6, 0, 0);
        // Three frames past 5 after the reset are not enough, because the rule needs more than
        // three.
        Host.Step(0.1f); Host.Step(0.1f); Host.Step(0.1f);
        Assert.False(near.IsFinished);

        // The fourth consecutive frame past 5 finishes the condition. The OR has not fired yet
        // because near's Finished event is still delayed.
        Host.Step(0.1f);
        Assert.True(near.IsFinished);
        Assert.Null(finished);

        // After the 0.5 s delay, near's event reaches the OR, which finishes and switches off its
        // other child.
        Host.Run(0.6f);
        Assert.Same(or, finished);
        // Near finished after six 0.1 s steps, at 0.6 s, and its event comes 0.5 s later, so no
        // earlier than about 1.1 s. The 0.01 absorbs float error.
        Assert.True(nearFinishedAt >= 0.5f + 0.6f - 0.01f);
        Assert.False(far.enabled);
        // The far condition is disabled without ever finishing.
        Assert.False(far.IsFinished);
    }

    // A level scene: GameGod (ground, extra modules, walls), the level's stages, pool, profile, clan, lobby, camera, players, UI.
    internal static Level BuildLevel(RegionName region, params LevelStage[] extraStages)
    {
        // Assigned inside the build callback and returned once Host.Build has run it.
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
            // Pool entries for the names the game asks for by string during play. Only
            // DamageParticle's prefab carries a component.
            pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = "DamageParticle", Prefab = Host.Prefab("DamageParticle", typeof(DamageParticle)) });
            foreach (var name in new[] { "dwarfGlory1", "TrapStun" })
                pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = name, Prefab = Host.Prefab(name) });

            var god = new GameObject("GameGod").AddComponent<GameGod>();
            god.BalancingData = MakeBalancing();
            // An empty list of alternatives, so GameGod keeps MakeBalancing's Normal data. The
            // balancing test supplies a real list instead.
            god.availableBalancingDatas = new BalancingData[0];
            god.gameObject.AddComponent<Ground>();
            god.ExtraModulesManager = god.gameObject.AddComponent<ExtraModulesManager>();
            god.EncounterWallsManager = god.gameObject.AddComponent<EncounterWallsManager>();
            god.EncounterWallsManager.LeftWall = new GameObject("LeftWall");
            god.EncounterWallsManager.RightWall = new GameObject("RightWall");
            // The walls start hidden; the kill encounter test expects them to appear only when an
            // encounter starts.
            god.EncounterWallsManager.Off();

            // Tagged MainCamera so Camera.main finds it. It is orthographic with size 5, giving a
            // view 10 units high.
            var camera = new GameObject("Camera") { tag = "MainCamera" };
            var cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 5;
            camera.AddComponent<ProCamera2D>();
            camera.AddComponent<ProCamera2DNumericBoundaries>();
            camera.AddComponent<AudioSource>();
            // The camera script's boundary colliders sit under the camera. Fresh spares objects
            // with this script in its first pass.
            var cs = camera.AddComponent<cameraScript>();
            cs.LeftBoundary = Make<BoxCollider>("Left", camera.transform);
            cs.RightBoundary = Make<BoxCollider>("Right", camera.transform);

            new GameObject("Players").AddComponent<GameplayPlayersManager>();
            new GameObject("Localization").AddComponent<LocalizationDictionary>();
            var encounters = new GameObject("Encounters").AddComponent<EncounterManager>();
            encounters.EncounterUI = Make<EncounterUI>("EncounterUI", encounters.transform);
            encounters.EncounterUI.Title = encounters.EncounterUI.gameObject.AddComponent<Text>();
            encounters.EncounterUI.Title.font = new Font();
            new GameObject("ActorHub").AddComponent<GlobalActorEventsHub>();
            god.EnemySpawner = Make<EnemySpawner>("EnemySpawner", god.transform);
            // The spawner's stat growth fields are set to fresh default instances.
            god.EnemySpawner.HP = new StatIncreaseOverTime();
            god.EnemySpawner.DMG = new StatIncreaseOverTime();
            god.EnemySpawner.Points = new StatIncreaseOverTime();
            // A pathing grid for the units that enemies carry. Its placement and size are fixed
            // here for every level test.
            var grid = new GameObject("Grid").AddComponent<Apex.WorldGeometry.GridComponent>();
            grid.transform.position = new Vector3(50, 0, 5);
            grid.sizeX = 200;
            grid.sizeZ = 10;
            var ground = god.GetComponent<Ground>();
            // The ground's depth band runs from z 3 to 7. The helpers place actors at z 5, inside
            // it.
            ground.MinZ = 3;
            ground.MaxZ = 7;
            var ui = new GameObject("UI").AddComponent<UIGod>();
            ui.MoveForwardArrow = new GameObject("Arrow");

            // The level is built last so the services above already exist. The starting stage
            // comes first, followed by the extra stages in the order given.
            level = new GameObject("Level").AddComponent<Level>();
            level.RegionName = region;
            var start = Make<StartingStage>("Start", level.transform);
            // The starting module is 20 units long, and its exit triggers at local x 10.
            start.StartingModule = MakeModule("StartModule", 20f, 10f);
            var stages = new System.Collections.Generic.List<LevelStage> { start };
            stages.AddRange(extraStages);
            // The extra stages were created outside the build, so they are moved under the level
            // here with their local transforms kept.
            foreach (var s in extraStages) s.transform.SetParent(level.transform, false);
            level.Stages = stages.ToArray();
        });
        return level;
    }

    /// <summary>
    /// The possession-hint prefab shared by every enemy and valkyrie in a test. It is built on
    /// first use and cleared by Fresh.
    /// </summary>
    static GameObject EnemyGui;

    // A playing person as GameplayPlayersManager holds one: a VikingPlayer with its valkyrie and her actor.
    static VikingPlayer MakePlayer(float x)
    {
        // A player whose valkyrie stands at x and z 5, with a skeleton shared by the valkyrie and
        // its actor, a resurrection GUI and 100 hp.
        var player = new GameObject("Player").AddComponent<VikingPlayer>();
        var valkyrie = player.Valkyrie = Make<Valkyrie>("Valkyrie", player.transform);
        valkyrie.transform.position = new Vector3(x, 0, 5);
        valkyrie.SpineSkeletonAnimation = valkyrie.gameObject.AddComponent<SkeletonAnimation>();
        valkyrie.IdleAnimation = "idle";
        valkyrie.DeatAnimation = "death";
        valkyrie.PlayerRessurectionGui = Make<Fenlemex.NestedPrefab>("ResurrectionGui", valkyrie.transform);
        // Reuses the cached hint prefab or builds it once, so every actor of one test nests the
        // same prefab.
        valkyrie.PlayerRessurectionGui.Prefab = EnemyGui ?? (EnemyGui = MakeEnemyGui());
        var actor = Make<ValkyrieActor>("ValkyrieActor", valkyrie.transform);
        // The wound animation is set to an empty name.
        actor.gameObject.AddComponent<lifeBrain>().WoundAnimation = "";
        actor.SpineSkeletonAnimation = valkyrie.SpineSkeletonAnimation;
        actor.hp = 100;
        return player;
    }

    // The possession hint an enemy carries as a nested prefab.
    static GameObject MakeEnemyGui()
    {
        // A host prefab whose sound, axis follower, hint canvas and two sliders are wired as the
        // ActorPlayersGui expects.
        var prefab = Host.Prefab("ActorPlayersGui", typeof(ActorPlayersGui));
        var gui = prefab.GetComponent<ActorPlayersGui>();
        gui.TieredSoundEffect = prefab.AddComponent<SoundEffectSFXClipTiered>();
        gui.DifferentAxisFollower = prefab.AddComponent<DifferentAxisFollower>();
        gui.possessionHints = Make<Canvas>("Hints", prefab.transform);
        gui.possessionSlider = new PossessionSlider { Image = Make<Image>("Fill", prefab.transform), standardButton = Make<Image>("Button", prefab.transform) };
        gui.ressurectionSlider = new PossessionSlider { Image = Make<Image>("ResurrectionFill", prefab.transform), standardButton = Make<Image>("ResurrectionButton", prefab.transform) };
        return prefab;
    }

    /// <summary>
    /// Places the enemy on the ground line at x and z 5, then equips it like a prefab.
    /// </summary>
    static EnemyBrain MakeEnemy(string name, float x)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 5);
        return SetUpEnemy(go);
    }

    // An enemy as its prefab is: life, brain, skeleton, the possession hint over it, a unit to path with.
    static EnemyBrain SetUpEnemy(GameObject go)
    {
        // Point drops are switched off, so killing test enemies spawns nothing extra.
        var life = go.AddComponent<lifeBrain>();
        life.WoundAnimation = "";
        life.CanDropPoints = false;
        var enemy = go.AddComponent<EnemyBrain>();
        // Each enemy starts with 10 hp and is worth 5 points; tests that care about cost, such as
        // a grunt costing 4, overwrite points afterwards.
        enemy.hp = 10;
        enemy.points = 5;
        enemy.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        enemy.LevelManager = new LevelManager();
        enemy.PlayerGuiSpawner = Make<Fenlemex.NestedPrefab>("Gui", go.transform);
        enemy.PlayerGuiSpawner.Prefab = EnemyGui ?? (EnemyGui = MakeEnemyGui());
        // The Apex unit lets the enemy move on the grid set up by BuildLevel.
        go.AddComponent<Apex.Units.UnitComponent>();
        return enemy;
    }

    // A plain actor (a shrine, a villager): life and a skeleton.
    static ActorBrain MakeActor(string name, float x)
    {
        // A destructible actor with 10 hp at x and z 5. Tests change ActorType or points where
        // they need another kind.
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 5);
        go.AddComponent<lifeBrain>().WoundAnimation = "";
        var actor = go.AddComponent<ActorBrain>();
        actor.ActorType = ActorType.Destructible;
        actor.hp = 10;
        actor.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        return actor;
    }

    /// <summary>
    /// Turns a host prefab into an enemy, so the pool or a generator can spawn copies of it by
    /// name.
    /// </summary>
    static GameObject EnemyPrefab(string name)
    {
        var prefab = Host.Prefab(name);
        SetUpEnemy(prefab);
        return prefab;
    }

    // What a played level adds (other tests bring their own): the game state watchman, the on-screen timer, the
    // valkyries' hub and the boss bar.
    static void AddPlayServices()
    {
        // These services are built in a separate Host.Build after BuildLevel, so GameGod.I already
        // exists for the boss bar below.
        Host.Build(() =>
        {
            new GameObject("Watchman").AddComponent<GameStateWatchman>();
            var timer = new GameObject("Timer").AddComponent<OnScreenTimer>();
            timer.timerLabel = Make<TMPro.TextMeshProUGUI>("TimerLabel", timer.transform);
            timer.titleLabel = Make<TMPro.TextMeshProUGUI>("TitleLabel", timer.transform);
            new GameObject("ValkyrieHub").AddComponent<GlobalValkyrieEventsHub>();
            GameGod.I.bossHpBar = Make<HPBarUIBoss>("BossHpBar", GameGod.I.transform);
            // The boss bar starts hidden.
            GameGod.I.bossHpBar.gameObject.SetActive(false);
        });
    }

    // A module of the given length whose exit is a distance condition at exitX (local).
    static Module MakeModule(string name, float length, float exitX, float unloadPreviousX = -1f)
    {
        // A module is placed by its Length. The next module starts where this one ends, as the
        // chaining test checks: start 0 to 20, ModA 20 to 50.
        var module = new GameObject(name).AddComponent<Module>();
        module.Length = length;
        var exit = Make<DistanceCondition>("Exit", module.transform);
        exit.transform.localPosition = new Vector3(exitX, 0, 0);
        // The exit is the only switch condition unless a test adds or clears others.
        module.SwitchToNextConditions.Add(exit);
        // An unloadPreviousX of -1 means no unload mark. Otherwise a second distance condition at
        // that local x unloads the module before this one.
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
        // Registers a loader under the scene name, so stages that reference that name get a
        // freshly built module.
        UnityEngine.SceneManagement.SceneManager.RegisterScene(name, () => MakeModule(name, length, exitX, unloadPreviousX));
    }

    // The level comes up with its services, the stages resolve a specific and a random module after the starting one,
    // modules are preloaded one after another; the camera script answers closest and on-screen enemy queries; the camera
    // passing a module's exit switches to the next module, passing its unload mark unloads the one before.
    [Fact]
    public void LevelBootsAndChainsModules()
    {
        Fresh();
        // ModA is 30 long, exits at local 15 and unloads the previous module at local 5. Placed at
        // x 20, these are world x 35 and 25.
        RegisterModuleScene("ModA", 30f, 15f, 5f);
        RegisterModuleScene("ModB", 25f, 10f);
        RegisterModuleScene("ModC", 25f, 10f);
        var specific = new GameObject("A").AddComponent<SpecificModuleStage>();
        specific.scene = new SceneField("ModA");
        var random = new GameObject("BorC").AddComponent<RandomModuleStage>();
        random.SceneNames = new System.Collections.Generic.List<SceneField> { new SceneField("ModB"), new SceneField("ModC") };
        // The stages are start, then ModA, then a random pick of ModB or ModC, giving three
        // modules.
        var level = BuildLevel(RegionName.None, specific, random);
        var changes = new System.Collections.Generic.List<string>();
        // Records the current module's name on each switch. The start module is current at load,
        // so it is never recorded.
        level.ModuleChanged.Add((l, args) => changes.Add(l.CurrentModule.name));

        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));
        Assert.Same(level, GameGod.I.Level);
        Assert.Equal(3, level.ModulesCount());
        Assert.Equal("StartModule", level.CurrentModule.name);
        // x 25 lies in ModA (20 to 50) and x 60 in the last module (50 to 75).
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
        // One short step lets the new enemies register with the camera script.
        Host.Step(0.02f);
        var from = new GameObject("From").transform;
        // The query point is at z 1, so distances include the 4 units of depth. Near (3, 0, 5) is
        // about 4.5 away, so a 1-unit radius finds nothing.
        from.position = new Vector3(1, 0, 1);
        Assert.Same(near, cameraScript.I.GetClosestEnemy(from, 50f));
        Assert.Null(cameraScript.I.GetClosestEnemy(from, 1f));
        // Enemies at x 3 and x -6 are in the camera's view around x 0; the one at x 40 is off
        // screen and missing from this list.
        Assert.Equal(new ActorBrain[] { near, far }, cameraScript.I.GetAllEnemies(false));
        from.position = new Vector3(30, 0, 1);
        // From x 30 the off-screen enemy is the closest, and it is found only when off-screen
        // enemies are included.
        Assert.Same(offscreen, cameraScript.I.GetClosestEnemy(from, 50f, includeOffscreen: true));
        // Destroy is deferred, so the enemies are gone by the first run below and cannot affect
        // the module switches.
        Object.Destroy(near.gameObject);
        Object.Destroy(far.gameObject);
        Object.Destroy(offscreen.gameObject);

        // passing each module's exit switches to the next; entering the last unloads the first
        var start = level.CurrentModule;
        var camera = ProCamera2D.Instance.transform;
        // x 12 is past the start module's exit at 10, so ModA becomes current. The camera has not
        // reached ModA's start at 20, so the player has not entered it.
        camera.position = new Vector3(12, 0, 0);
        Host.Run(1f);
        Assert.Same(modA, level.CurrentModule);
        Assert.True(modA.gameObject.activeSelf);
        Assert.False(modA.PlayerEnteredThisModule);

        // x 36 is past ModA's exit at 35 and its unload mark at 25, so the last module becomes
        // current and the start module is destroyed. Unity's overloaded == makes the destroyed
        // reference compare equal to null.
        camera.position = new Vector3(36, 0, 0);
        Host.Run(1f);
        Assert.True(modA.PlayerEnteredThisModule);
        Assert.Same(last, level.CurrentModule);
        Assert.True(start == null);
        // x 51 is inside the last module, which begins at 50. ModA is still loaded because only
        // the module before the current one gets unloaded.
        camera.position = new Vector3(51, 0, 0);
        Host.Run(1f);
        Assert.True(last.PlayerEnteredThisModule);
        Assert.True(modA != null);
        // Exactly two switches happened, in order.
        Assert.Equal(new[] { "ModA", last.name }, changes.ToArray());
    }

    // A kill encounter starts when the camera reaches it: walls go up at its boundaries, its wave spawns off screen;
    // when its target and the wave are dead it succeeds, fires Started/Success/Finished, finishes the module's condition
    // and lifts the camera boundaries. A time encounter's finished wave is reported in the title, then its own title comes back.
    [Fact]
    public void KillEncounterRunsItsWaveAndSucceeds()
    {
        Fresh();
        var level = BuildLevel(RegionName.None);
        AddPlayServices();
        var god = GameGod.I;
        // Encounter waves spawn their enemies from the pool by name, so "grunt" must be registered
        // before the wave starts.
        GameObjectPool.I.AddEntries(new System.Collections.Generic.List<GameObjectPool.ObjectPoolEntry>
        {
            new GameObjectPool.ObjectPoolEntry { Name = "grunt", Prefab = EnemyPrefab("grunt") }
        });
        KillEncounter encounter = null;
        EnemyBrain target = null;
        Host.Build(() =>
        {
            // A player is needed so the camera has a valkyrie to follow into the encounter.
            GameplayPlayersManager.Instance.VikingPlayers.Add(MakePlayer(2f));
            var module = level.Stages[0].Module;
            encounter = Make<KillEncounter>("Encounter", module.transform);
            encounter.transform.position = new Vector3(5, 0, 0);
            // GenerateEncounter false keeps the hand-made WavesDatas instead of generated waves.
            encounter.GenerateEncounter = false;
            encounter.Title = "encounter.kill";
            encounter.Boundaries = Make<ProCamera2DTriggerBoundaries>("Boundaries", encounter.transform);
            // Trigger boundaries 4 wide, centred on the encounter at x 5. The left wall is
            // expected at x 5 plus the boundaries' LeftBoundary.
            encounter.Boundaries.TriggerSize = new Vector2(4, 20);
            var waves = ScriptableObject.CreateInstance<EncounterWavesData>();
            // One wave of two grunts. Its 90 s Duration is far longer than this test runs.
            var wave = new EncounterWave { Duration = 90, Wave = new ReinforcementData() };
            wave.Wave.Reinforcments.Add(new Reinforcement { Name = "grunt", Count = 2 });
            waves.Waves = new[] { wave };
            encounter.WavesDatas = new System.Collections.Generic.List<EncounterWavesData> { waves };
            target = MakeEnemy("Target", 8f);
            // The target is an extra actor that must die, on top of the wave, before the encounter
            // succeeds.
            encounter.Actors = new System.Collections.Generic.List<ActorBrain> { target };
        });
        var events = new System.Collections.Generic.List<EncounterEvents>();
        encounter.EventHub.Add((e, args) => events.Add(args.Event));
        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));
        Assert.False(encounter.IsStarted);

        // Moving the followed valkyrie to x 5 brings the camera to the encounter's trigger.
        ProCamera2D.Instance.AddCameraTarget(GameplayPlayersManager.Instance.VikingPlayers[0].Valkyrie.Transform);
        GameplayPlayersManager.Instance.VikingPlayers[0].Valkyrie.Transform.position = new Vector3(5, 0, 5);
        Host.Run(3f);
        Assert.True(encounter.IsStarted);
        Assert.Equal(EncounterEvents.Started, events[0]);
        Assert.True(god.EncounterWallsManager.LeftWall.activeSelf);
        Assert.Equal(5 + encounter.Boundaries.LeftBoundary, god.EncounterWallsManager.LeftWall.transform.position.x);
        // Both grunts spawn outside the camera's limits, which are read from GameGlobals at
        // assertion time.
        Assert.Equal(2, encounter.CurrentWave.Actors.Count);
        foreach (var spawned in encounter.CurrentWave.Actors)
            Assert.True(spawned.Transform.position.x < GameGlobals.Global.ograniczenieLewe || spawned.Transform.position.x > GameGlobals.Global.ograniczeniePrawe);

        // ToArray copies the list first, because deaths may remove actors from it during the loop.
        foreach (var spawned in encounter.CurrentWave.Actors.ToArray()) spawned.LifeBrain.KillMe();
        Host.Run(1f);
        // With the wave dead but the target alive, the encounter is still running.
        Assert.False(encounter.IsFinished);
        target.LifeBrain.KillMe();
        Host.Run(1f);

        Assert.True(encounter.IsFinished);
        Assert.Contains(EncounterEvents.Success, events);
        Assert.Equal(EncounterEvents.Finished, events[events.Count - 1]);
        // The encounter's EncounterFinishedCondition on the current module must be finished; the
        // module's exit depends on it.
        Assert.Empty(level.CurrentModule.SwitchToNextConditions.FindAll(c => c is EncounterFinishedCondition && !c.IsFinished));
        // The camera's left boundary is switched off and both walls are hidden again.
        Assert.False(ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseLeftBoundary);
        Assert.False(god.EncounterWallsManager.LeftWall.activeSelf || god.EncounterWallsManager.RightWall.activeSelf);

        TimeEncounter timed = null;
        Host.Build(() =>
        {
            // A time encounter with two one-grunt waves, started by hand, not by the trigger.
            timed = Make<TimeEncounter>("Timed", level.Stages[0].Module.transform);
            timed.GenerateEncounter = false;
            timed.ActivateOnTriggerEnter = false;
            timed.Title = "encounter.time";
            timed.Duration = 60;
            timed.WavesDatas = new System.Collections.Generic.List<EncounterWavesData> { Waves(1, 1) };
        });
        // One step lets the new encounter start before it is activated.
        Host.Step();
        timed.ActivateEncounter();
        Host.Run(1f);
        // Killing the first wave's only grunt finishes that wave, and the title should report it.
        foreach (var spawned in timed.CurrentWave.Actors.ToArray()) spawned.LifeBrain.KillMe();
        Host.Run(0.5f);
        var title = Object.FindObjectOfType<EncounterUI>().Title;
        Assert.Equal(timed.GetWaveFinishedText(), title.text);
        // Two seconds later the title is back to the encounter's own key. The 60 s duration has
        // not run out, so the encounter is not finished.
        Host.Run(2f);
        Assert.False(timed.IsFinished);
        Assert.Equal("encounter.time", title.text);
    }

    // Rules: a defended actor's death reports OptionalFailed and the encounter then finishes without a Success;
    // an encounter whose failure conditions finish fails: Failure fires, the game is over, nothing reports it finished.
    [Fact]
    public void EncounterFailureRules()
    {
        // Both encounters share the level's starting module. Neither is generated or triggered by
        // entering, so each starts only on ActivateEncounter.
        Fresh();
        var level = BuildLevel(RegionName.None);
        AddPlayServices();
        DefendEncounter defend = null;
        Encounter guard = null;
        ActorBrain keeper = null, shrine = null, villager = null;
        DistanceCondition defendDone = null;
        Host.Build(() =>
        {
            var module = level.Stages[0].Module;
            keeper = MakeActor("Keeper", 30f);
            shrine = MakeActor("Shrine", 31f);
            villager = MakeActor("Villager", 32f);
            defend = Make<DefendEncounter>("Defend", module.transform);
            defend.Actors = new System.Collections.Generic.List<ActorBrain> { keeper, shrine };
            // With AnyActorDead, the first of keeper or shrine to die counts as a failure of the
            // defended actors.
            defend.ActorsKilledConditionType = ActorsKilledConditionType.AnyActorDead;
            defendDone = Make<DistanceCondition>("DefendDone", module.transform);
            // The defend encounter succeeds once the camera passes x 15.
            defendDone.transform.position = new Vector3(15, 0, 0);
            defend.SuccessConditions.Add(defendDone);
            guard = Make<Encounter>("Guard", module.transform);
            var never = Make<DistanceCondition>("Never", module.transform);
            never.transform.position = new Vector3(1000, 0, 0);
            // Guard's success needs x 1000, which the camera never reaches, so only its failure
            // can end it.
            guard.SuccessConditions.Add(never);
            var villagerDead = Make<ActorsKilledCondition>("VillagerDead", module.transform);
            villagerDead.Actors = new System.Collections.Generic.List<ActorBrain> { villager };
            // Guard fails when the villager dies.
            guard.FailureConditions.Add(villagerDead);
            foreach (var e in new[] { defend, guard })
            {
                e.GenerateEncounter = false;
                e.ActivateOnTriggerEnter = false;
                // Empty wave lists, so no enemies spawn and only the conditions decide the
                // outcome.
                e.WavesDatas = new System.Collections.Generic.List<EncounterWavesData>();
            }
        });
        var defendEvents = new System.Collections.Generic.List<EncounterEvents>();
        defend.EventHub.Add((e, args) => defendEvents.Add(args.Event));
        var guardEvents = new System.Collections.Generic.List<EncounterEvents>();
        guard.EventHub.Add((e, args) => guardEvents.Add(args.Event));
        var lost = false;
        // Flags a LevelLose event from the watchman; the failed guard encounter is expected to
        // raise it.
        GameStateWatchman.Instance.EventHub.Add((w, args) => lost |= args.Event == GameStateWatchmenEvents.LevelLose);
        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));

        defend.ActivateEncounter();
        // A defended actor's death reports OptionalFailed at once but does not finish the
        // encounter.
        keeper.LifeBrain.KillMe();
        Host.Step(0.02f);
        Assert.Equal(EncounterEvents.OptionalFailed, defendEvents[defendEvents.Count - 1]);
        Assert.False(defend.IsFinished);
        // Passing x 15 finishes the defend encounter. Because an actor was lost, neither Success
        // nor PerfectSuccess appears, and Finished is still the last event.
        ProCamera2D.Instance.transform.position = new Vector3(16, 0, 0);
        Host.Run(0.5f);
        Assert.True(defend.IsFinished);
        Assert.DoesNotContain(EncounterEvents.Success, defendEvents);
        Assert.DoesNotContain(EncounterEvents.PerfectSuccess, defendEvents);
        Assert.Equal(EncounterEvents.Finished, defendEvents[defendEvents.Count - 1]);

        guard.ActivateEncounter();
        villager.LifeBrain.KillMe();
        Host.Run(0.5f);
        // Exactly two events: no Finished follows the Failure.
        Assert.Equal(new[] { EncounterEvents.Started, EncounterEvents.Failure }, guardEvents.ToArray());
        Assert.True(guard.IsFinished);
        Assert.True(lost);
        // The module's condition for guard stays unfinished, so a failed encounter never opens the
        // module's exit.
        var guardCondition = level.CurrentModule.SwitchToNextConditions.Find(c => c is EncounterFinishedCondition && ((EncounterFinishedCondition)c).Encounter == guard);
        Assert.False(guardCondition.IsFinished);
    }

    // A wave generator for a region: one kind of known enemy, fixed points and wave count, no leader.
    static EncounterWavesGenerator MakeGenerator(RegionName region, ActorBrain enemy, int points, int waves)
    {
        // Equal bounds in each IntRange fix the values: the budget always comes from the given
        // points, in the last module too, with the given number of waves.
        var generator = ScriptableObject.CreateInstance<EncounterWavesGenerator>();
        generator.Region = region;
        generator.Points = new IntRange(points, points);
        generator.LastModulePoints = new IntRange(points, points);
        generator.WavesNumber = new IntRange(waves, waves);
        // Only one known enemy and no new enemies or leaders, so every generated reinforcement is
        // that enemy.
        generator.KnownEnemies = new System.Collections.Generic.List<ActorBrain> { enemy };
        generator.NewEnemies = new System.Collections.Generic.List<ActorBrain>();
        generator.FinalModuleLeaders = new System.Collections.Generic.List<ActorBrain>();
        generator.GenerationPatterns = new GenerationPatterns
        {
            WaveGroupingPattern = WaveGroupingPattern.LargerGroupAtOnce,
            CreatureTypesPattern = CreatureTypesPattern.MultiKulti,
            EncounterLeaderPattern = EncounterLeaderPattern.None
        };
        return generator;
    }

    static int Alive(System.Collections.Generic.IEnumerable<ActorBrain> actors)
    {
        var n = 0;
        // Unity's overloaded null check also skips destroyed actors. Only those that are present
        // and alive are counted.
        foreach (var a in actors) if (a != null && a.IsAlive()) n++;
        return n;
    }

    // The director picks the region's generator, the encounter's waves are generated from it and counted for the pool;
    // the first wave's enemies spawn off screen, no more at once than the throttle allows, the next comes as one dies;
    // a reinforcements caller calls its enemies when its delay is over; spawn points are switched on one a frame.
    [Fact]
    public void GeneratedWavesSpawnThrottledAndReinforcementsCome()
    {
        Fresh();
        var level = BuildLevel(RegionName.GU_Garden);
        AddPlayServices();
        // Each grunt costs 4 points. Both the generator's budget and the pool use this prefab.
        var grunt = EnemyPrefab("grunt");
        grunt.GetComponent<EnemyBrain>().points = 4;
        GameObjectPool.I.AddEntries(new System.Collections.Generic.List<GameObjectPool.ObjectPoolEntry>
        {
            new GameObjectPool.ObjectPoolEntry { Name = "grunt", Prefab = grunt }
        });
        Encounter encounter = null;
        ReinforcementsCaller caller = null;
        DistributeActivationForRandomSpawn spread = null;
        Host.Build(() =>
        {
            var director = new GameObject("WavesDirector").AddComponent<EncounterWavesDirector>();
            director.Data = ScriptableObject.CreateInstance<EncounterWavesGeneratorsData>();
            // Generators for two regions. The level is GU_Garden, so the 40-point, 2-wave
            // generator is the one expected, and the asserted wave count of 2 tells it apart from
            // the other.
            director.Data.Generators = new System.Collections.Generic.List<EncounterWavesGenerator>
            {
                MakeGenerator(RegionName._VikingPaths, grunt.GetComponent<EnemyBrain>(), 100, 5),
                MakeGenerator(RegionName.GU_Garden, grunt.GetComponent<EnemyBrain>(), 40, 2)
            };
            GameplayPlayersManager.Instance.VikingPlayers.Add(MakePlayer(2f));
            encounter = Make<Encounter>("Encounter", level.Stages[0].Module.transform);
            // The encounter has no hand-made waves and is left to be generated, since
            // GenerateEncounter keeps its default.
            encounter.ActivateOnTriggerEnter = false;
            encounter.WavesDatas = new System.Collections.Generic.List<EncounterWavesData>();
            caller = Make<ReinforcementsCaller>("Caller", level.transform);
            caller.Delay = 1f;
            caller.ReinforcementData = new ReinforcementData();
            caller.ReinforcementData.Reinforcments.Add(new Reinforcement { Name = "grunt", Count = 1 });
            // The caller is held off until the level has loaded, so its 1 s delay is measured from
            // when the test enables it.
            caller.enabled = false;
            spread = Make<DistributeActivationForRandomSpawn>("Spread", level.transform);
            // Two spawn points, both switched off. The spread component switches them on one at a
            // time, waiting DelayInFrames before it starts.
            spread.DelayInFrames = 2;
            for (var i = 0; i < 2; i++) new GameObject("SpawnPoint" + i).transform.SetParent(spread.transform, false);
            foreach (Transform point in spread.transform) point.gameObject.SetActive(false);
        });
        // At most one enemy at a time, so waves spawn one by one.
        GameGod.I.ThrottleEnemyCount = 1;
        Host.Step(0.02f);
        // One step is within the frame delay, so the first point is still off.
        Assert.False(spread.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => spread.transform.GetChild(0).gameObject.activeSelf, 1f));
        Assert.False(spread.transform.GetChild(1).gameObject.activeSelf);
        Host.Step(0.02f);
        // The second point comes on one frame after the first.
        Assert.True(spread.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));

        Assert.Equal(2, encounter.WavesCount);
        Assert.Equal("grunt", encounter.Counts[0].Name);
        // The pool counts are summed over the generated waves, so at least one grunt per wave.
        Assert.True(encounter.Counts[0].Count >= 2);

        caller.enabled = true;
        // 0.5 s is still inside the caller's 1 s delay, so no enemy exists yet.
        Host.Run(0.5f);
        Assert.Equal(0, Alive(cameraScript.I.GetAllEnemies()));
        Host.Run(1.5f);
        // By 2 s the caller's single grunt has come.
        Assert.Equal(1, Alive(cameraScript.I.GetAllEnemies()));

        encounter.ActivateEncounter();
        Host.Run(2f);
        var wave = encounter.CurrentWave;
        // The throttle allows one enemy at a time, so the wave has one live grunt, placed off
        // screen.
        Assert.Equal(1, Alive(wave.Actors));
        var first = wave.Actors[0];
        Assert.True(first.Transform.position.x < GameGlobals.Global.ograniczenieLewe || first.Transform.position.x > GameGlobals.Global.ograniczeniePrawe);
        first.LifeBrain.KillMe();
        Host.Run(2f);
        Assert.Equal(1, Alive(encounter.CurrentWave.Actors));
        // When it dies, a new grunt takes its place, not the same actor.
        Assert.NotSame(first, encounter.CurrentWave.Actors[0]);
    }

    // Rule: the generator spends the encounter's budget (half its points) on enemies and no more; a wave that can't
    // afford one enemy borrows from the waves after it.
    [Fact]
    public void WaveGeneratorSpendsItsBudget()
    {
        Fresh();
        // Generators price enemies by their points, here 4 per grunt.
        var grunt = EnemyPrefab("grunt").GetComponent<EnemyBrain>();
        grunt.points = 4;

        // Sums what the generated waves cost at 4 points per grunt. Count is a float and is
        // truncated to int.
        int Spent(EncounterWave[] generated)
        {
            var total = 0;
            foreach (var w in generated) foreach (var r in w.Wave.Reinforcments) total += (int)r.Count * 4;
            return total;
        }

        // 80 points gives a budget of 40, which buys 10 grunts at 4 each, spread over 2 waves,
        // spending exactly 40.
        var rich = MakeGenerator(RegionName.GU_Garden, grunt, 80, 2).GetWaves(null, false, false, false, -1, 0);
        Assert.Equal(2, rich.Length);
        Assert.Equal(40, Spent(rich));

        // 12 points gives a budget of 6, which buys one grunt. Four requested waves collapse to
        // one, because a wave that cannot afford a grunt borrows from the later waves.
        var poor = MakeGenerator(RegionName.GU_Garden, grunt, 12, 4).GetWaves(null, false, false, false, -1, 0);
        Assert.True(Spent(poor) <= 6, "spent " + Spent(poor));
        Assert.Single(poor);
    }

    // A module's exit needs every condition on it: two actors killed, an enemy killed, two static waves beaten, an
    // actor's hub event, a viking walking into a trigger. Each finishes on its own rule; the module switches after the last.
    [Fact]
    public void ModuleConditionsFinishOnTheirRulesAndSwitchTheModule()
    {
        Fresh();
        Module module = null;
        ActorBrain guardA = null, guardB = null, herald = null, viking = null, waveOne = null, waveTwo = null;
        EnemyBrain boss = null;
        ActorsKilledCondition actorsKilled = null;
        EnemiesKilledCondition enemiesKilled = null;
        WavesFinishedCondition wavesFinished = null;
        ActorEventCondition heraldEvent = null;
        AnyVikingEnteredTriggerCondition gate = null;
        UnityEngine.SceneManagement.SceneManager.RegisterScene("Conditions", () =>
        {
            // The exit distance condition at 1000 is removed at once, so only the five conditions
            // below gate the switch to the next module.
            module = MakeModule("Conditions", 40f, 1000f);
            module.SwitchToNextConditions.Clear();
            guardA = MakeActor("GuardA", 5f);
            guardB = MakeActor("GuardB", 6f);
            actorsKilled = Make<ActorsKilledCondition>("ActorsKilled", module.transform);
            actorsKilled.Actors = new System.Collections.Generic.List<ActorBrain> { guardA, guardB };
            // AllActorsDead needs both guards dead, not just one.
            actorsKilled.ActorsKilledConditionType = ActorsKilledConditionType.AllActorsDead;
            boss = MakeEnemy("Boss", 7f);
            enemiesKilled = Make<EnemiesKilledCondition>("EnemiesKilled", module.transform);
            enemiesKilled.Actors = new System.Collections.Generic.List<ActorBrain> { boss };
            var waves = Make<WavesManager>("Waves", module.transform);
            var one = Make<StaticWave>("WaveOne", waves.transform);
            waveOne = MakeActor("WaveOneActor", 8f);
            // Each wave actor is reparented under its static wave with its world position kept.
            waveOne.transform.SetParent(one.transform, true);
            var two = Make<StaticWave>("WaveTwo", waves.transform);
            waveTwo = MakeActor("WaveTwoActor", 9f);
            waveTwo.transform.SetParent(two.transform, true);
            // The second wave starts hidden, and the waves manager brings it on after the first
            // wave dies.
            two.gameObject.SetActive(false);
            wavesFinished = Make<WavesFinishedCondition>("WavesFinished", module.transform);
            wavesFinished.WavesManager = waves;
            herald = MakeActor("Herald", 10f);
            heraldEvent = Make<ActorEventCondition>("HeraldEvent", herald.transform);
            // The condition listens on the herald's event hub and finishes only on
            // KillOrderStarted.
            heraldEvent.Event = ActorEvents.KillOrderStarted;
            gate = Make<AnyVikingEnteredTriggerCondition>("Gate", module.transform);
            gate.transform.position = new Vector3(20, 0, 5);
            gate.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // The gate accepts any viking hitbox, possessed or not.
            gate.RequirePossessed = false;
            viking = MakeActor("Viking", 2f);
            viking.ActorType = ActorType.Viking;
            var hitbox = Make<HitBox>("HitBox", viking.transform);
            // The hitbox needs the HitBox layer, a collider and a kinematic rigidbody for the
            // gate's trigger to fire when they overlap.
            hitbox.gameObject.layer = (int)CollisionLayer.HitBox;
            hitbox.gameObject.AddComponent<BoxCollider>();
            hitbox.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            foreach (var c in new ModuleCondition[] { actorsKilled, enemiesKilled, wavesFinished, heraldEvent, gate })
                module.SwitchToNextConditions.Add(c);
        });
        RegisterModuleScene("After", 20f, 10f);
        var first = new GameObject("First").AddComponent<SpecificModuleStage>();
        first.scene = new SceneField("Conditions");
        var after = new GameObject("After").AddComponent<SpecificModuleStage>();
        after.scene = new SceneField("After");
        var level = BuildLevel(RegionName.None, first, after);
        AddPlayServices();
        // Moves the start module's exit from local 10 to 1. The camera at x 21 then passes it and
        // is inside the Conditions module, which begins at 20.
        level.Stages[0].Module.SwitchToNextConditions[0].transform.localPosition = new Vector3(1, 0, 0);
        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));
        ProCamera2D.Instance.transform.position = new Vector3(21, 0, 0);
        Host.Run(1f);
        Assert.Same(module, level.CurrentModule);
        Assert.True(module.PlayerEnteredThisModule);

        guardA.LifeBrain.KillMe();
        boss.LifeBrain.KillMe();
        // KillOrderEnded is the wrong event and leaves the herald condition open.
        herald.EventHub.Invoke(herald, new ActorEventsArgs(ActorEvents.KillOrderEnded));
        Host.Run(0.5f);
        // One guard of two is dead, so AllActorsDead is not met yet. The single boss is enough for
        // the enemies condition.
        Assert.False(actorsKilled.IsFinished);
        Assert.True(enemiesKilled.IsFinished);
        Assert.False(heraldEvent.IsFinished);

        guardB.LifeBrain.KillMe();
        herald.EventHub.Invoke(herald, new ActorEventsArgs(ActorEvents.KillOrderStarted));
        waveOne.LifeBrain.KillMe();
        Host.Run(0.5f);
        Assert.True(actorsKilled.IsFinished);
        Assert.True(heraldEvent.IsFinished);
        Assert.False(wavesFinished.IsFinished);
        // Wave one's death has activated wave two, whose actor must still die.
        Assert.True(waveTwo.gameObject.activeInHierarchy);

        waveTwo.LifeBrain.KillMe();
        Host.Run(0.5f);
        Assert.True(wavesFinished.IsFinished);
        // Every other condition is done, but the gate still holds the module, because all
        // conditions are needed.
        Assert.False(gate.IsFinished);
        Assert.Same(module, level.CurrentModule);

        // The viking's hitbox now overlaps the gate's trigger, which finishes the last condition
        // and switches to After.
        viking.transform.position = gate.transform.position;
        Host.Run(1f);
        Assert.True(gate.IsFinished);
        Assert.Equal("After", level.CurrentModule.name);
    }

    // Rules: all-enemies-killed waits its checking delay; a deathmatch ends when one player reaches the kill count;
    // the last valkyrie standing ends the match once and gets the bonus once.
    [Fact]
    public void DeathmatchAndLastManStandingConditions()
    {
        Fresh();
        var level = BuildLevel(RegionName.None);
        AddPlayServices();
        VikingPlayer one = null, two = null, three = null;
        AllEnemiesKilledCondition allKilled = null;
        DeathmatchCondition deathmatch = null;
        LastManStanding lastMan = null;
        Host.Build(() =>
        {
            one = MakePlayer(1f);
            two = MakePlayer(2f);
            three = MakePlayer(3f);
            GameplayPlayersManager.Instance.VikingPlayers.AddRange(new[] { one, two, three });
            allKilled = Make<AllEnemiesKilledCondition>("AllKilled");
            // No enemies exist, so the condition finishes once its 1 s checking delay has passed:
            // not at 0.5 s, but by 1.1 s.
            allKilled.DelayChecking = 1f;
            deathmatch = Make<DeathmatchCondition>("Deathmatch");
            // The kill count also sets the watchman's dm_pointToWin, which is checked below.
            deathmatch.KillCount = 3;
            lastMan = Make<LastManStanding>("LastMan");
            // The bonus added to the survivor's kill count: 3 kills plus 5 gives 8.
            lastMan.additionalPointsForStand = 5;
        });
        Assert.True(Host.RunUntil(() => level.IsLoaded, 5f));
        Host.Run(0.5f);
        Assert.False(allKilled.IsFinished);
        Host.Run(0.6f);
        Assert.True(allKilled.IsFinished);

        Assert.Equal(3, GameStateWatchman.Instance.dm_pointToWin);
        // Two kills are below the count of 3; the third finishes the match.
        one.Valkyrie.CountVikingsKilled = 2;
        Host.Run(0.2f);
        Assert.False(deathmatch.IsFinished);
        one.Valkyrie.CountVikingsKilled = 3;
        Host.Run(0.2f);
        Assert.True(deathmatch.IsFinished);

        // With one of three valkyries dead, two remain, so nobody is last yet.
        two.Valkyrie.Actor.LifeBrain.KillMe();
        Host.Run(0.2f);
        Assert.False(lastMan.IsFinished);
        three.Valkyrie.Actor.LifeBrain.KillMe();
        // The full second after the last death still yields 8, so the bonus was added only once.
        Host.Run(1f);
        Assert.True(lastMan.IsFinished);
        Assert.Equal(3 + 5, one.Valkyrie.CountVikingsKilled);
    }

    /// <summary>
    /// Each argument is the number of grunts in one wave; Waves(1, 3) makes two waves of 1 and 3
    /// grunts.
    /// </summary>
    static EncounterWavesData Waves(params float[] gruntsPerWave)
    {
        var data = ScriptableObject.CreateInstance<EncounterWavesData>();
        data.Waves = new EncounterWave[gruntsPerWave.Length];
        for (var i = 0; i < gruntsPerWave.Length; i++)
        {
            data.Waves[i] = new EncounterWave { Wave = new ReinforcementData() };
            data.Waves[i].Wave.Reinforcments.Add(new Reinforcement { Name = "grunt", Count = gruntsPerWave[i] });
        }
        return data;
    }

    // GameGod takes the balancing of the slot's difficulty and scales an actor's stats with it; the region scales
    // levelling; the horde table names a master's summons per region; the XP prediction draws the levels played at
    // random and writes the region's average level XP; the damage chart plots damage falling with defence.
    [Fact]
    public void BalancingByDifficultyAndRegionAndXpPrediction()
    {
        Fresh();
        // The profile asks for Hard, so GameGod is expected to choose the Hard balancing over the
        // Normal one it was given.
        Host.Build(() => new GameObject("Profiles").AddComponent<GameProfileManager>());
        GameProfileManager.Instance.gameProfile = new GameProfile { difficultyLevel = "Hard" };
        var normal = MakeBalancing();
        // Hard's enemy factors: hp ×2, atk ×1.5, points ×3.
        var hard = MakeBalancing("Hard", "{\"_hp\":2,\"_atk\":1.5,\"_def\":1,\"_spirit\":1,\"_points\":3}");
        var leveling = ScriptableObject.CreateInstance<RegionScalingData>();
        JsonUtility.FromJsonOverwrite("{\"Data\":[{\"RegionName\":" + (int)RegionName.GU_Garden + ",\"Scale\":1.5}]}", leveling);
        // The leveling scale is a non-public field, so it is set through reflection. It gives
        // GU_Garden 1.5; regions not listed fall back to 1.
        typeof(BalancingData).GetField("VikingLevelingScaling", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(hard, leveling);
        GameGod god = null;
        ActorBrain grunt = null;
        Host.Build(() =>
        {
            god = new GameObject("GameGod").AddComponent<GameGod>();
            god.BalancingData = normal;
            god.availableBalancingDatas = new[] { normal, hard };
            god.gameObject.AddComponent<Ground>();
            grunt = MakeActor("grunt", 0f);
            // Base stats hp 10, atk 4 and points 5 become 20, 6 and 15 under Hard.
            grunt.hp = 10;
            grunt.atk = 4;
            grunt.points = 5;
        });

        god.enabled = false;
        Assert.Same(hard, god.BalancingData);
        god.BalanceStats(grunt, god.BalancingData.Enemies);
        Assert.Equal(new[] { 20, 6, 15 }, new[] { grunt.hp, grunt.atk, grunt.points });
        grunt.ActorType = ActorType.Enemy;
        // Resetting an enemy twice applies the balancing from its base values again, without
        // compounding, so the stats stay at 20, 6 and 15.
        grunt.ResetActor();
        grunt.ResetActor();
        Assert.Equal(new[] { 20, 6, 15 }, new[] { grunt.hp, grunt.atk, grunt.points });
        Assert.Equal(1.5f, hard.GetVikingLevelingScale(RegionName.GU_Garden));
        Assert.Equal(1f, hard.GetVikingLevelingScale(RegionName._VikingPaths));

        var horde = ScriptableObject.CreateInstance<HordeSummoningTable>();
        // Lookup order: the region's table, then the region's fallback, then the global fallback.
        // Witch in Garden gives crow, troll in Garden gives imp, and another region gives rat.
        JsonUtility.FromJsonOverwrite("{\"Fallback\":\"rat\",\"Table\":[{\"Region\":" + (int)RegionName.GU_Garden
            + ",\"Fallback\":\"imp\",\"Table\":[{\"Master\":\"witch\",\"Summon\":\"crow\"}]}]}", horde);
        Assert.Equal("crow", horde.Get("witch", RegionName.GU_Garden));
        Assert.Equal("imp", horde.Get("troll", RegionName.GU_Garden));
        Assert.Equal("rat", horde.Get("witch", RegionName._VikingPaths));

        // Points go back to 5 after balancing raised them to 15, so the prediction prices a grunt
        // at its base value.
        grunt.points = 5;
        var actors = ScriptableObject.CreateInstance<ActorsData>();
        actors.Actors = new System.Collections.Generic.List<ActorBrain> { grunt };
        var main = ScriptableObject.CreateInstance<EncountersData>();
        // Two main encounters worth 2 and 4 grunts, and one random encounter of 1 grunt.
        main.Encounters = new System.Collections.Generic.List<EncounterWavesData> { Waves(2), Waves(1, 3) };
        var random = ScriptableObject.CreateInstance<EncountersData>();
        random.Encounters = new System.Collections.Generic.List<EncounterWavesData> { Waves(1) };
        var regionExp = ScriptableObject.CreateInstance<RegionExpData>();
        EncountersDataExpPrediction prediction = null;
        LineChart chart = null;
        Host.Build(() =>
        {
            prediction = new GameObject("Prediction").AddComponent<EncountersDataExpPrediction>();
            prediction.ActorsData = actors;
            prediction.BalancingData = normal;
            prediction.MainEncountersData = main;
            prediction.RandomEncountersData = random;
            // One level played, so each prediction draws a single level, and Value is either 20 or
            // 40, one per main encounter.
            prediction.LevelsPlayed = new IntRange(1, 1);
            prediction.RegionExpData = regionExp;
            prediction.RegionName = RegionName.GU_Garden;
            prediction.UpdateOnRequestOnly = true;
            chart = new GameObject("Chart").AddComponent<LineChart>();
            var damage = chart.gameObject.AddComponent<DamageDefToPoints>();
            damage.Chart = chart;
            damage.GameGod = god;
            damage.Damage = 100;
        });
        prediction.InvokeUpdate();
        Assert.Contains(prediction.Value, new[] { 20f, 40f });
        // Averaged over many draws, the result lands near the midpoint of 20 and 40, which is 30.
        // The same 30 is written into the region's XP data.
        Assert.InRange(prediction.Average1000, 27f, 33f);
        Assert.Equal(30, regionExp.Data.Find(r => r.RegionName == RegionName.GU_Garden).Exp);
        var pricier = ScriptableObject.CreateInstance<ActorsData>();
        pricier.Actors = new System.Collections.Generic.List<ActorBrain> { MakeActor("grunt", 0f) };
        pricier.Actors[0].points = 50;
        System.Func<ActorsData, int> chartPoints = data => EncountersDataExpToPoints.EncounterWaveDataPointsCalculator.GetPoints(main.Encounters[0], data, normal, 1, null);
        // A grunt worth 50 points instead of 5 makes the same encounter worth ten times as much.
        Assert.Equal(10 * chartPoints(actors), chartPoints(pricier));

        // One step lets the damage component fill the chart from GameGod's MaxDef.
        Host.Step(0.02f);
        // The chart covers defence up to 1.5 times MaxDef, one point per unit rounded up, and the
        // damage never rises as defence grows.
        Assert.Equal(Mathf.CeilToInt(god.MaxDef * 1.5f), chart.Points.Length);
        Assert.True(chart.Points[(int)god.MaxDef].y < chart.Points[0].y);
        for (var i = 1; i < chart.Points.Length; i++) Assert.True(chart.Points[i].y <= chart.Points[i - 1].y);
    }
}
