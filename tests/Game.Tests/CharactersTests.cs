/*
 * Builds small game scenes in code and checks how characters behave in them: the valkyrie,
 * possessed vikings, enemies, a follower, a boss and behavior-tree tasks. Each test resets Host
 * and ReInput, builds its objects inside Host.Build through the factories here, joins players with
 * Join, and then drives them by Rewired axes and buttons or direct calls while stepping time.
 * World fills the singleton services that the other factories and the game code read, so it runs
 * first in every build. The xUnit "Host" collection keeps these tests from running in parallel
 * with others that share the static singletons, Pool and ReInput.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.DieForValhalla;
using Spine.Unity;
using Rewired;
using UnityEngine;
using Xunit;

// Valkyrie, vikings and followers, enemies and bosses, locomotion, AI tasks
// (Environment actors, projectiles and small helpers are in ProjectilesAndPropsTests.)
[Collection("Host")]
public class CharactersTests
{
    /// <summary>
    /// Balancing profile with every stat at 1, used for every group except enemies.
    /// </summary>
    const string Unit = "{\"_hp\":1,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":1}";
    /// <summary>
    /// Enemy profile: _hp and _atk are 2, the rest 1. The pooled-minion test expects a 50 hp, 10
    /// atk prefab to come out as 100 maxHp and 20 atk (50 × 2, 10 × 2).
    /// </summary>
    const string Twice = "{\"_hp\":2,\"_atk\":2,\"_def\":1,\"_spirit\":1,\"_points\":1}";
    /// <summary>
    /// Built by string concatenation, so each nested object is a full copy of Unit or Twice; the
    /// skill counts are 0, and the trip and short stun durations are 1.0 and 0.5.
    /// </summary>
    const string Balancing = "{\"_enemies\":" + Twice + ",\"_vikings\":" + Unit + ",\"_destructibles\":" + Unit + ",\"_followers\":" + Unit + ",\"_valkyries\":" + Unit + ",\"_champions\":" + Unit + ",\"_uniques\":" + Unit + ",\"_championSkillsCount\":0,\"_uniquesSkillsCount\":0,\"_tripDuration\":1.0,\"_shortStunDuration\":0.5}";

    /// <summary>
    /// Creates the GameGod with Balancing applied and fixed possession and resurrection times and
    /// radius, and gives it a Level on a separate object; World calls it after the singletons are
    /// cleared.
    /// </summary>
    static GameGod God()
    {
        // The two bounds are -20 and 20. The follower test later expects its follower to pass
        // ograniczeniePrawe + 2, that is x > 22.
        GameGlobals.Global.ograniczenieLewe = -20;
        GameGlobals.Global.ograniczeniePrawe = 20;
        var god = new GameObject("GameGod").AddComponent<GameGod>();
        god.BalancingData = ScriptableObject.CreateInstance<BalancingData>();
        // FromJsonOverwrite fills the fresh ScriptableObject in place; fields absent from the JSON
        // keep their defaults.
        JsonUtility.FromJsonOverwrite(Balancing, god.BalancingData);
        // An empty array, not null, so code that reads the list of balancing choices finds none.
        god.availableBalancingDatas = new BalancingData[0];
        god.PossessionBaseTime = 4f;
        god.ValkyrieResurrectionBaseTime = 4f;
        god.PossessionRadius = 2f;
        god.gameObject.AddComponent<Ground>();
        var level = new GameObject("Level");
        // The object is deactivated before Level is added; Unity does not run Awake on a component
        // of an inactive object, so Level's own startup is held back.
        level.SetActive(false);
        god.Level = level.AddComponent<Level>();
        return god;
    }

    /// <summary>
    /// Sets a property or field by name, public or not, searching the runtime type first and then
    /// each base type in turn. Within one type a property wins over a field of the same name. It
    /// returns target so calls can be chained, and throws MissingMemberException when no type in
    /// the chain declares the member.
    /// </summary>
    static T Set<T>(T target, string member, object value)
    {
        var type = target.GetType();
        while (type != null)
        {
            // DeclaredOnly limits each lookup to the type being examined, so private members of
            // base classes are found as the loop climbs.
            var p = type.GetProperty(member, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (p != null) { p.SetValue(target, value); return target; }
            var f = type.GetField(member, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return target; }
            type = type.BaseType;
        }
        throw new System.MissingMemberException(member);
    }

    /// <summary>
    /// Creates a named object, optionally parented without moving it relative to the parent
    /// (worldPositionStays false), and returns the added component.
    /// </summary>
    static C Make<C>(string name, Transform parent = null) where C : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<C>();
    }

    /// <summary>
    /// Every type whose static I, Instance or instance slot ClearSingletons resets; a scene type
    /// that holds such a slot and is missing here would keep the object from an earlier test.
    /// </summary>
    static readonly System.Type[] Singletons = { typeof(cameraScript), typeof(GameGod), typeof(GameProfileManager), typeof(LobbyPlayersManager),
        typeof(GameplayPlayersManager), typeof(GameObjectPool), typeof(GlobalEventHubResolver), typeof(GlobalValkyrieEventsHub),
        typeof(GlobalActorEventsHub), typeof(GlobalSoulEventsHub), typeof(ClanManager), typeof(GlyphHelper.GlyphData), typeof(EncounterManager) };

    // Host.Reset drops the objects without OnDestroy: the scene singletons are cleared as a new scene would find them.
    static void ClearSingletons()
    {
        // Only static members are searched, both public and non-public.
        var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        // Tries all three names on every type; a type that has only one of them is unaffected by
        // the other two.
        foreach (var type in Singletons)
            foreach (var name in new[] { "I", "Instance", "instance" })
            {
                // A property is nulled through its setter, falling back to the non-public setter;
                // a getter-only property is left alone, and a backing field of the same name is
                // nulled as well.
                var p = type.GetProperty(name, flags);
                if (p != null && p.CanWrite) p.SetValue(null, null);
                else if (p != null && p.GetSetMethod(true) != null) p.GetSetMethod(true).Invoke(null, new object[] { null });
                var f = type.GetField(name, flags);
                if (f != null) f.SetValue(null, null);
            }
    }

    // The level scene's services: camera (ProCamera2D, cameraScript), profiles, players, pool, GameGod with an entered module.
    static GameObjectPool Pool;

    /// <summary>
    /// Builds the shared services of a level scene in dependency order: singletons cleared, event
    /// hubs, glyph data, camera, profiles, lobby and gameplay managers, the pool, then GameGod with
    /// a module the player has entered. Every test calls it first inside Host.Build.
    /// </summary>
    static GameGod World()
    {
        // Must run before any Make of a singleton type, otherwise the new instance could find a
        // stale one still registered.
        ClearSingletons();
        Make<GlobalEventHubResolver>("Hubs");
        Make<GlobalValkyrieEventsHub>("ValkyrieHub");
        Make<GlobalActorEventsHub>("ActorHub");
        Make<GlobalSoulEventsHub>("SoulHub");
        // The created asset is not kept; only its creation matters here.
        ScriptableObject.CreateInstance<GlyphHelper.GlyphData>();
        var cam = Make<Camera>("Main Camera");
        // The "MainCamera" tag is what Unity's Camera.main looks for.
        cam.gameObject.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 5;
        // An orthographic size of 5 at y = 3 frames y from -2 to 8, with the actors placed on y =
        // 0.
        cam.transform.position = new Vector3(0, 3, -10);
        cam.gameObject.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
        var bounds = cam.gameObject.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DNumericBoundaries>();
        // Camera bounds of -30 to 30 lie wider than the ograniczenieLewe and ograniczeniePrawe
        // bounds of -20 to 20 set in God.
        bounds.LeftBoundary = -30;
        bounds.RightBoundary = 30;
        cam.gameObject.AddComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>();
        cam.gameObject.AddComponent<AudioSource>();
        var script = cam.gameObject.AddComponent<cameraScript>();
        // Both boundary colliders are parented to the camera, so they move with it.
        script.LeftBoundary = Make<BoxCollider>("Left", cam.transform);
        script.RightBoundary = Make<BoxCollider>("Right", cam.transform);

        var profiles = Make<GameProfileManager>("Profiles");
        // The profile has slot "GameSlot_01" and no player profiles; Join creates each player's
        // profile itself.
        profiles.gameProfile = new MCStorage.GameProfile("GameSlot_01", new MCStorage.PlayerProfile[0]);
        Make<LobbyPlayersManager>("Lobby");
        Make<GameplayPlayersManager>("Players");
        // Kept in the static Pool field so that tests can add entries to it inside Host.Build
        // before it is used.
        Pool = Make<GameObjectPool>("Pool");
        var god = God();
        var module = Make<Module>("Module");
        // Set reaches these members whatever their access; the module counts as entered and
        // becomes the level's current one.
        Set(module, "PlayerEnteredThisModule", true);
        Set(god.Level, "CurrentModule", module);
        return god;
    }

    /// <summary>
    /// PossessionSlider is a plain object, built with new rather than added to an object; its fill
    /// and button images are children of parent.
    /// </summary>
    static PossessionSlider Slider(Transform parent)
    {
        return new PossessionSlider { Image = Make<UnityEngine.UI.Image>("Fill", parent), standardButton = Make<UnityEngine.UI.Image>("Button", parent) };
    }

    // The GUI a NestedPrefab puts over an actor: possession and resurrection sliders and hints.
    static GameObject PlayersGui()
    {
        // The GUI is made through Host.Prefab, and every NestedPrefab spawner in these tests is
        // given one of these GUIs.
        var gui = Host.Prefab("ActorPlayersGui", typeof(ActorPlayersGui));
        var g = gui.GetComponent<ActorPlayersGui>();
        g.TieredSoundEffect = gui.AddComponent<SoundEffectSFXClipTiered>();
        g.DifferentAxisFollower = gui.AddComponent<DifferentAxisFollower>();
        g.possessionHints = Make<Canvas>("PossessionHints", gui.transform);
        g.ressurectionHints = new GameObject("ResurrectionHints");
        g.ressurectionHints.transform.SetParent(gui.transform, false);
        // Possession and resurrection sliders are separate instances, so filling one leaves the
        // other unchanged.
        g.possessionSlider = Slider(gui.transform);
        g.ressurectionSlider = Slider(gui.transform);
        return gui;
    }

    // A joined player: a VikingPlayer with its valkyrie (and her actor) driven by a Rewired player.
    static VikingPlayer Player(int id, float x)
    {
        // Each player has its own root object, placed at z = 1 like every actor here; the valkyrie
        // and her actor sit under it.
        var root = new GameObject("VikingPlayer" + id);
        root.transform.position = new Vector3(x, 0, 1);
        var player = root.AddComponent<VikingPlayer>();
        var valkyrie = Make<Valkyrie>("Valkyrie", root.transform);
        valkyrie.gameObject.AddComponent<CharacterController>();
        valkyrie.SpineSkeletonAnimation = valkyrie.gameObject.AddComponent<SkeletonAnimation>();
        valkyrie.IdleAnimation = "idle";
        valkyrie.DeatAnimation = "death";
        valkyrie.WithVikingState = new GameObject("WithViking");
        valkyrie.NoVikingState = new GameObject("NoViking");
        valkyrie.OtherVisuals = new GameObject("Visuals");
        // The three state objects are parented under the valkyrie, so they move with her.
        foreach (var state in new[] { valkyrie.WithVikingState, valkyrie.NoVikingState, valkyrie.OtherVisuals }) state.transform.SetParent(valkyrie.transform, false);
        var ring = Make<ParticleSystemArcAnimation>("Ring", valkyrie.transform);
        ring.ParticleSystem = Make<ParticleSystem>("Mana", ring.transform);
        // The mana slider is given an empty ring sprite array and a particle arc on a child.
        valkyrie.ManaSlider = new ManaSlider { Particles = ring, Image = Make<SpriteRenderer>("ManaImage", valkyrie.transform), playersRings = new Sprite[0] };
        valkyrie.ValkyrieColoring = new ValkyrieColoring { SkeletonAnimation = valkyrie.SpineSkeletonAnimation,
            PlayerColorIndicator = Make<SpriteRenderer>("Indicator", valkyrie.transform), ParticleSystems = new ParticleSystem[0] };
        valkyrie.PlayerRessurectionGui = Make<Fenlemex.NestedPrefab>("ResurrectionGui", valkyrie.transform);
        valkyrie.PlayerRessurectionGui.Prefab = PlayersGui();
        var actor = Make<ValkyrieActor>("ValkyrieActor", valkyrie.transform);
        // Each actor gets a lifeBrain with an empty WoundAnimation string; the valkyrie's actor is
        // a Player creature with 100 hp and speed 5.
        actor.gameObject.AddComponent<lifeBrain>().WoundAnimation = "";
        actor.SpineSkeletonAnimation = valkyrie.SpineSkeletonAnimation;
        actor.Stats.CreatureType = CreatureType.Player;
        actor.hp = 100;
        actor.speed = 5;
        // The hit box is a child with its own BoxCollider; it is not moved to the HitBox layer as
        // the viking, enemy and actor hit boxes are.
        Make<HitBox>("HitBox", actor.transform).gameObject.AddComponent<BoxCollider>();
        player.Valkyrie = valkyrie;
        return player;
    }

    // After the scene's Awake: the lobby player (a Rewired player and a profile) takes the VikingPlayer, as GameplayPlayersManager joins one.
    static Rewired.Player Join(VikingPlayer player)
    {
        // The Rewired player is named after the VikingPlayer, e.g. "VikingPlayer0".
        var input = ReInput.players.AddPlayer(player.name);
        // The action mapping is shared by all players, so each action is added only the first
        // time; a second Join finds all seven actions already there.
        foreach (var action in new[] { "Horizontal", "Vertical", "Attack", "Defend", "Ultimate", "Interact", "Mastery" })
            if (ReInput.mapping.GetAction(action) == null) ReInput.mapping.AddAction(action);
        // The profile is named after the VikingPlayer with valkiriaSkinName "Valkyrie"; its
        // levelStatistics are what the first test reads back after the viking dies.
        player.Init(new LobbyPlayer(input, new MCStorage.PlayerProfile(player.name) { valkiriaSkinName = "Valkyrie" }));
        // Registered after Init, so the manager only ever lists players already bound to input.
        GameplayPlayersManager.Instance.VikingPlayers.Add(player);
        return input;
    }

    // A possessable viking as the clan prefabs are: life, skeleton, the players' GUI over it, a level table, a soul, a berserk tree.
    static V Viking<V>(string name, float x, GameObject go = null) where V : VikingBrain
    {
        // With go given, as from Host.Prefab, the components are added to that object, so pool
        // entries can spawn copies of a fully built viking.
        go = go ?? new GameObject(name);
        go.transform.position = new Vector3(x, 0, 1);
        go.AddComponent<lifeBrain>().WoundAnimation = "";
        var viking = go.AddComponent<V>();
        viking.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        viking.IdleAnimation = "idle";
        viking.Stats.CreatureType = CreatureType.Viking;
        viking.hp = 100;
        viking.atk = 20;
        viking.stamina = 3;
        viking.PlayerGuiSpawner = Make<Fenlemex.NestedPrefab>("PlayersGui", go.transform);
        viking.PlayerGuiSpawner.Prefab = PlayersGui();
        var levels = ScriptableObject.CreateInstance<LevelingData>();
        // Three levels of 50 exp each; the fighting test removes the third one, leaving two.
        for (int i = 0; i < 3; i++) levels.Levels.Add(new LevelDefinition { ExpNeeded = 50 });
        viking.LevelManager = new LevelManager { LevelingData = levels };
        viking.BerserkBehavior = go.AddComponent<BehaviorTree>();
        // StartWhenEnabled false keeps the berserk tree idle until the game starts it.
        viking.BerserkBehavior.StartWhenEnabled = false;
        // One Light combo step is the minimum; tests that need animations set step 0's Animation
        // and add more steps.
        viking.ComboManager.Steps.Add(new ComboStep { Button = ActionButton.Light });
        Make<VikingSoul>("Soul", go.transform);
        var hitBox = Make<HitBox>("HitBox", go.transform);
        // The hit box goes on the HitBox collision layer with a kinematic Rigidbody, so physics
        // does not move it while its collider can still report contacts.
        hitBox.gameObject.layer = (int)CollisionLayer.HitBox;
        hitBox.gameObject.AddComponent<BoxCollider>();
        hitBox.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        return viking;
    }

    // An enemy as its prefab is: life, skeleton, the players' GUI (possessable ones), an empty level table, a berserk tree.
    static E Enemy<E>(string name, float x, int hp = 50, GameObject go = null) where E : EnemyBrain
    {
        go = go ?? new GameObject(name);
        go.transform.position = new Vector3(x, 0, 1);
        var life = go.AddComponent<lifeBrain>();
        life.WoundAnimation = "";
        // CanDropPoints false: the kill spawns no points that could show up in the glory or point
        // totals a test checks.
        life.CanDropPoints = false;
        var enemy = go.AddComponent<E>();
        // Every enemy here is a Human creature; the Dagon test's damage source is the Viking-typed
        // Actor instead.
        enemy.Stats.CreatureType = CreatureType.Human;
        enemy.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        enemy.IdleAnimation = "idle";
        enemy.hp = hp;
        enemy.atk = 10;
        enemy.points = 20;
        enemy.PlayerGuiSpawner = Make<Fenlemex.NestedPrefab>("PlayersGui", go.transform);
        enemy.PlayerGuiSpawner.Prefab = PlayersGui();
        enemy.ComboManager.Steps.Add(new ComboStep { Button = ActionButton.Light });
        enemy.BerserkBehavior = go.AddComponent<BehaviorTree>();
        enemy.BerserkBehavior.StartWhenEnabled = false;
        var hitBox = Make<HitBox>("HitBox", go.transform);
        hitBox.gameObject.layer = (int)CollisionLayer.HitBox;
        hitBox.gameObject.AddComponent<BoxCollider>();
        return enemy;
    }

    /// <summary>
    /// Builds a bare ActorBrain with life, skeleton and hit box, for targets, attackers and damage
    /// sources.
    /// </summary>
    static ActorBrain Actor(string name, float x, int hp = 100, CreatureType type = CreatureType.Human)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 1);
        var life = go.AddComponent<lifeBrain>();
        life.WoundAnimation = "";
        life.CanDropPoints = false;
        var actor = go.AddComponent<ActorBrain>();
        // Only a Viking creature becomes ActorType.Viking; every other creature type, Human
        // included, becomes ActorType.Enemy.
        actor.ActorType = type == CreatureType.Viking ? ActorType.Viking : ActorType.Enemy;
        actor.Stats.CreatureType = type;
        actor.hp = hp;
        actor.atk = 10;
        actor.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        var hitBox = Make<HitBox>("HitBox", go.transform);
        hitBox.gameObject.layer = (int)CollisionLayer.HitBox;
        hitBox.gameObject.AddComponent<BoxCollider>();
        return actor;
    }

    // Placeholder skeleton data: named animations of a duration, with events at times.
    static SkeletonDataAsset Skeleton(params (string name, float duration, string hitAt)[] animations)
    {
        // A tuple with a null hitAt adds a plain animation; otherwise the event sits at half the
        // duration, e.g. ("attack", 0.3f, "hit") fires "hit" at 0.15 s.
        var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        foreach (var a in animations)
            if (a.hitAt == null) asset.AddAnimation(a.name, a.duration);
            else asset.AddAnimation(a.name, a.duration, (a.duration / 2, a.hitAt));
        return asset;
    }

    /// <summary>
    /// Adds a second BehaviorTree to owner, separate from any berserk tree, with root as its root
    /// task.
    /// </summary>
    static BehaviorTree Tree(ActorBrain owner, Task root)
    {
        var tree = owner.gameObject.AddComponent<BehaviorTree>();
        tree.RootTask = root;
        return tree;
    }

    /// <summary>
    /// Enables the tree, runs one 0.02 s step and reports the status after that step; each call
    /// restarts the tree through EnableBehavior.
    /// </summary>
    static TaskStatus Tick(BehaviorTree tree)
    {
        tree.EnableBehavior();
        Host.Step(0.02f);
        return tree.ExecutionStatus;
    }

    /// <summary>
    /// Wraps the tasks in a Sequence in the given order, so a failing task stops the ones after it.
    /// </summary>
    static Sequence Seq(params Task[] children) { return new Sequence { Children = new List<Task>(children) }; }

    // Moved by her player's stick the valkyrie raises a fallen (dead) valkyrie, then finds the nearest viking and holding
    // Interact possesses it, which then walks by the stick (not while stunned); kills close together make a multikill that
    // pays bonus glory; when the viking dies she is left without one.
    [Fact]
    public void ValkyrieResurrectsPossessesAndCountsMultikills()
    {
        // Both Host and ReInput are reset first, so no objects, singletons or Rewired players
        // carry over from earlier tests.
        Host.Reset();
        ReInput.Reset();
        VikingPlayer player = null, fallen = null;
        WarriorBrain viking = null;
        ActorBrain enemy = null, second = null;
        // The valkyrie starts at -4, the one to be raised at -2, the viking at 1, and the enemies
        // at 6 and 7, out of the way.
        Host.Build(() =>
        {
            World();
            player = Player(0, -4);
            fallen = Player(1, -2);
            viking = Viking<WarriorBrain>("Warrior", 1);
            enemy = Actor("Enemy", 6);
            second = Actor("Second", 7);
        });
        // Join comes after the build, so the scene's Awake has run before the players are bound.
        var input = Join(player);
        Join(fallen);
        Host.Step(0.02f);
        var events = new List<ValkyrieEvents>();
        fallen.Valkyrie.EventHub.Add((v, e) => events.Add(e.Event));

        // Waiting out the short immortality first lets the 1000-damage hit land; a 1000 hit is far
        // above the 100 hp given in Player.
        Host.Run(fallen.Valkyrie.Actor.ShortImmortalDuration);
        fallen.Valkyrie.Actor.DoDamage(new DmgInfo { dmg = 1000, damageSource = enemy });
        Assert.False(fallen.Valkyrie.IsAlive());
        Assert.Contains(ValkyrieEvents.Died, events);
        // 0.3 s of full right stick must move her more than 0.5 from -4; Press then holds Interact
        // frame by frame until the fallen valkyrie is alive.
        input.SetAxis("Horizontal", 1f);
        Host.Run(0.3f);
        input.SetAxis("Horizontal", 0f);
        Assert.True(player.Valkyrie.Transform.position.x > -3.5f);
        Press(input, "Interact", () => fallen.Valkyrie.IsAlive());
        Assert.Contains(ValkyrieEvents.Resurrected, events);

        // A further 0.5 s to the right brings her near the viking at x = 1.
        input.SetAxis("Horizontal", 1f);
        Host.Run(0.5f);
        input.SetAxis("Horizontal", 0f);
        Press(input, "Interact", () => player.Viking != null);
        Assert.Same(viking, player.Viking);
        Assert.Same(player, viking.Player);
        Assert.Equal(ValkyrieState.WithViking, player.Valkyrie.State);

        float x = viking.Transform.position.x;
        input.SetAxis("Horizontal", 1f);
        Host.Run(0.6f);
        Assert.True(viking.Transform.position.x > x + 0.5f && viking.Velocity.x > 0);
        // Accurate to 1 decimal place: the valkyrie follows the viking she possesses.
        Assert.Equal(viking.Transform.position.x, player.Valkyrie.Transform.position.x, 1);
        viking.Stun(StunDuration.Short);
        x = viking.Transform.position.x;
        Host.Run(0.2f);
        input.SetAxis("Horizontal", 0f);
        // The stick is still held during the 0.2 s stun, yet x must not change beyond 3 decimal
        // places.
        Assert.Equal(x, viking.Transform.position.x, 3);

        int points = player.points;
        events.Clear();
        // A new listener on the possessing player's valkyrie; events was cleared, so only her
        // events are counted from here on.
        player.Valkyrie.EventHub.Add((v, e) => events.Add(e.Event));
        player.Valkyrie.CountKillForMultikill(enemy, 50);
        player.Valkyrie.CountKillForMultikill(second, 50);
        Host.Run(1.2f);
        Assert.Contains(ValkyrieEvents.Multikill, events);
        // Expected bonus: ceil(sum of kill points × MultikillBonusMultiplier × kill count), here
        // ceil(100 × m × 2); e.g. m = 0.25 gives 50 points on top.
        Assert.Equal(points + Mathf.CeilToInt(100 * GameGod.I.MultikillBonusMultiplier * 2), player.points);

        Host.Run(viking.ShortImmortalDuration);
        // CanDropPoints is switched off so the death adds no points; the check is on possession,
        // valkyrie state and the death statistics.
        viking.LifeBrain.CanDropPoints = false;
        viking.DoDamage(new DmgInfo { dmg = 1000, damageSource = enemy });
        Assert.Null(player.Possessed);
        Assert.Equal(ValkyrieState.NoViking, player.Valkyrie.State);
        // Exactly one entry: the one dead viking's type.
        Assert.Equal(new[] { ((VikingBrain)viking).VikingType }, player.PlayerProfile.levelStatistics.dieArray);
    }

    // Presses and releases a button frame by frame until done (at most 40 times).
    static void Press(Rewired.Player input, string button, System.Func<bool> done)
    {
        // Each press is one 0.02 s step down and one 0.02 s step up, so at most 1.6 s pass. If
        // done never becomes true it returns without failing, and the caller's next assert catches
        // it.
        for (int i = 0; i < 40 && !done(); i++)
        {
            input.SetButton(button, true);
            Host.Step(0.02f);
            input.SetButton(button, false);
            Host.Step(0.02f);
        }
    }

    // The player's viking strikes with its combo (the spine "hit" event damages what is in front), the kill counts for
    // its valkyrie and gives it experience and a level, the ultimate it earned (not before) is used and spent with the
    // Ultimate button, and holding Defend it parries a blow, which stuns the attacker; an actor of no set kind is no friend.
    [Fact]
    public void PossessedVikingFightsLevelsUpAndUsesItsUltimate()
    {
        Host.Reset();
        ReInput.Reset();
        VikingPlayer player = null;
        WarriorBrain viking = null;
        ActorBrain enemy = null;
        Host.Build(() =>
        {
            World();
            player = Player(0, -4);
            viking = Viking<WarriorBrain>("Warrior", 0);
            // Only "attack" carries the "hit" event, at 0.15 s; the ultimate and defend animations
            // have none.
            viking.SpineSkeletonAnimation.skeletonDataAsset = Skeleton(("attack", 0.3f, "hit"), ("ulti", 0.5f, null), ("defend", 0.3f, null));
            viking.ComboManager.Steps[0].Animation = "attack";
            viking.ComboManager.Steps.Add(new ComboStep { Button = ActionButton.Ultimate, Animation = "ulti" });
            viking.ComboManager.Steps.Add(new ComboStep { Button = ActionButton.ButtonB_Defend, Animation = "defend", IsDefence = true });
            // Two levels of 50 exp remain, so one kill's experience (enemy points 200) can reach
            // level 1.
            viking.LevelManager.LevelingData.Levels.RemoveAt(2);
            // AOEOnEvent listens for the skeleton's "hit" event and damages within radius 1.5,
            // which reaches the enemy at x = 1 from the viking at x = 0.
            var strike = viking.gameObject.AddComponent<AOEOnEvent>();
            strike.Skeleton = viking.SpineSkeletonAnimation;
            strike.Owner = viking;
            strike.EventName = "hit";
            strike.Radius = 1.5f;
            enemy = Actor("Enemy", 1, hp: 10);
            enemy.points = 200;
        });
        var input = Join(player);
        Host.Step(0.02f);
        // The viking is given to the player directly, with no Interact, and the wait that follows
        // lets its immortality lapse.
        viking.Seduce(false, player);
        Host.Run(viking.ShortImmortalDuration);
        var events = new List<ActorEvents>();
        viking.EventHub.Add((a, e) => events.Add(e.Event));
        // Pressed before any kill: the ultimate is not earned yet, so no UltiTauntExecuted event
        // may appear.
        input.SetButton("Ultimate", true);
        Host.Step(0.02f);
        input.SetButton("Ultimate", false);
        Assert.DoesNotContain(ActorEvents.UltiTauntExecuted, events);

        Press(input, "Attack", () => !enemy.IsAlive());
        Assert.False(enemy.IsAlive());
        Assert.Equal(1, viking.enemiesKilledByThisChar);
        Assert.Equal(1, player.Valkyrie.CountActorsKilled);
        Assert.Equal(1, viking.LevelManager.CurrentLevel);
        Assert.Contains(ActorEvents.LevelUp, events);
        Assert.True(viking.ConditionManager.IsAbleToUlti());

        // 0.5 s lets the attack combo finish before the Ultimate button is pressed.
        Host.Run(0.5f);
        Press(input, "Ultimate", () => events.Contains(ActorEvents.UltiTauntExecuted));
        Assert.Contains(ActorEvents.UltiTauntExecuted, events);
        Assert.False(viking.ConditionManager.IsAbleToUlti());
        // Using the ultimate spends the experience, bringing it back to 0.
        Assert.Equal(0, viking.LevelManager.Exp);

        Host.Run(viking.ShortImmortalDuration);
        var attacker = Actor("Attacker", 1);
        // One step lets the new attacker start up before Defend is held, then another before the
        // blow lands.
        Host.Step(0.02f);
        input.SetButton("Defend", true);
        Host.Step(0.02f);
        Assert.Equal(HitResult.Parried, viking.DoDamage(new DmgInfo { dmg = 10, damageSource = attacker }));
        Assert.True(attacker.IsStunned);
        // An ActorBrain on a bare object, with no type or creature set, is treated as no friend.
        Assert.False(viking.IsFriendlyTowards(new GameObject("Stranger").AddComponent<ActorBrain>()));
    }

    // Rules: an enemy above the valkyrie's possession level is refused; one she can take is possessed (its state Possessed),
    // and when its heat fills up it goes berserk: the player loses it and its berserk tree runs until it cools down.
    [Fact]
    public void PossessionRefusedAboveLevelAndFullHeatSendsBerserk()
    {
        Host.Reset();
        ReInput.Reset();
        VikingPlayer player = null;
        EnemyBrain strong = null, weak = null;
        Host.Build(() =>
        {
            World();
            player = Player(0, 0);
            strong = Enemy<EnemyBrain>("Strong", 1);
            // PossessionLevel 1 on a Medium creature at x = 1 is within reach of the valkyrie at 0
            // but above her possession level, so the first Press ends without possession.
            strong.PossessionLevel = 1;
            strong.Stats.CreatureSize = CreatureSize.Medium;
            // The weak enemy at x = 5 lies beyond the 2 possession radius until the valkyrie is
            // moved to 4.5.
            weak = Enemy<EnemyBrain>("Weak", 5);
        });
        var input = Join(player);
        Host.Step(0.02f);

        Press(input, "Interact", () => player.Possessed != null);
        Assert.Null(player.Possessed);
        Assert.Equal(ActorState.NeedRescue, strong.ActorState);

        player.Valkyrie.Transform.position = new Vector3(4.5f, 0, 1);
        Press(input, "Interact", () => player.Possessed != null);
        Assert.Same(weak, player.Possessed);
        Assert.Equal(ActorState.Possessed, weak.ActorState);

        var events = new List<ActorEvents>();
        weak.EventHub.Add((a, e) => events.Add(e.Event));
        // Heat 0.5 alone keeps the player; adding 0.6 brings it to 1.1, enough to go berserk and
        // drop the player.
        weak.AddHeat(0.5f);
        Assert.Same(player, weak.Player);
        weak.AddHeat(0.6f);
        Assert.Contains(ActorEvents.BecomeBerserk, events);
        Assert.Null(weak.Player);
        Assert.Null(player.Possessed);
        Assert.Equal(ValkyrieState.NoViking, player.Valkyrie.State);
        Assert.Equal(TaskStatus.Running, weak.BerserkBehavior.ExecutionStatus);
        // 70 steps of 0.1 s, 7 s in all, for the berserk state to run out and the enemy to return
        // to NeedRescue.
        for (int i = 0; i < 70; i++) Host.Step(0.1f);
        Assert.Equal(ActorState.NeedRescue, weak.ActorState);
    }

    // An enemy taken from the pool (as the spawner does) gets the balanced stats, takes the valkyrie near it as its
    // biggest threat over a viking, attacks only when its cooldown has passed (its attack over, it may turn again), and a
    // champion hint makes it a champion.
    [Fact]
    public void SpawnedEnemyIsBalancedPicksThreatAttacksOnCooldownAndBecomesChampion()
    {
        Host.Reset();
        ReInput.Reset();
        VikingPlayer player = null;
        VikingBrain viking = null;
        Host.Build(() =>
        {
            World();
            // The minion is built on a Host.Prefab object, so the pool entry named "Minion" (Count
            // 1) spawns a copy of it.
            var prefab = Host.Prefab("Minion");
            Enemy<minion1Brain>("Minion", 0, hp: 50, go: prefab).attackCooldown = 1f;
            Pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = "Minion", Prefab = prefab, Count = 1 });
            player = Player(0, 0);
            viking = Viking<VikingBrain>("Viking", 2);
        });
        Join(player);
        // Taken straight from the pool by name and moved to x = 1, between the valkyrie at 0 and
        // the viking at 2.
        var enemy = GameObjectPool.I.GetObjectForType("Minion").GetComponent<EnemyBrain>();
        enemy.Transform.position = new Vector3(1, 0, 1);
        // Run for 1 s so the spawned enemy can start up and pick a threat before the checks.
        Host.Run(1f);

        Assert.Equal(100, enemy.LifeBrain.maxHp);
        // 100 and 20 are the prefab's 50 hp and 10 atk doubled by the Twice profile for enemies.
        Assert.Equal(20, enemy.atk);
        Assert.Same(player.Valkyrie.Actor, enemy.Threat);

        Assert.True(enemy.CanAttack());
        // After one attack CanAttack stays false until the 1 s attackCooldown passes; 1.1 s is a
        // little past it.
        Assert.True(enemy.Attack(enemy.Threat.Transform));
        Assert.False(enemy.CanAttack());
        Host.Run(1.1f);
        Assert.True(enemy.CanAttack());
        Assert.False(enemy.IsAttackFacingLocked);

        int changed = 0;
        // Counts SpecialTypeChanged calls; hinting Champion once must raise it exactly once.
        enemy.SpecialTypeChanged.Add(e => changed++);
        enemy.HintSpecial(SpecialType.Champion, true);
        Assert.Equal(SpecialType.Champion, enemy.IsSpecial);
        Assert.Same(enemy, GameGod.I.GameDirector.CurrentSpecial);
        Assert.Equal(1, changed);
    }

    // An enemy chasing the closest player's viking steers its Apex unit to its offset beside it and follows when
    // the viking moves.
    [Fact]
    public void ChaserSteersBesideThePlayersVikingAndFollowsIt()
    {
        Host.Reset();
        ReInput.Reset();
        VikingPlayer player = null;
        WarriorBrain viking = null;
        EnemyBrain chaser = null;
        Host.Build(() =>
        {
            World();
            player = Player(0, -6);
            viking = Viking<WarriorBrain>("Warrior", 0);
            chaser = Enemy<minion1Brain>("Chaser", 10);
            chaser.gameObject.AddComponent<Apex.Units.UnitComponent>();
            chaser.gameObject.AddComponent<Apex.Steering.SteerableUnitComponent>();
            chaser.gameObject.AddComponent<Apex.Steering.Components.HumanoidSpeedComponent>();
            // TargetOffset (2, 0, 0) places the chase point 2 to the right of the viking: x = 2 at
            // first, 7 once the viking moves to 5, each checked to within 0.5.
            chaser.gameObject.AddComponent<ChaseClosestEnemy>().TargetOffset = new Vector3(2, 0, 0);
        });
        Join(player);
        Host.Step(0.02f);
        // The viking is seduced directly so it belongs to the player, making it the closest
        // player's viking for the chaser.
        viking.Seduce(false, player);
        Host.Run(2f);
        Assert.InRange(chaser.Transform.position.x, 1.5f, 2.5f);
        viking.Transform.position = new Vector3(5, 0, 1);
        Host.Run(1.5f);
        Assert.InRange(chaser.Transform.position.x, 6.5f, 7.5f);
    }

    // A free soul in the level, sent to Freya by the valkyrie holding Interact, brings a new viking of the
    // clan from the viking spawner (god-sent: shown again once it has landed), and the valkyrie possesses it.
    [Fact]
    public void SoulSentToFreyaBringsANewVikingToTheValkyrie()
    {
        Host.Reset();
        ReInput.Reset();
        VikingPlayer player = null;
        VikingSoul soul = null;
        Host.Build(() =>
        {
            var god = World();
            // RewardDelay 0.2 s, short enough for the new viking to arrive within the 1 s run
            // after sending.
            god.RewardDelay = 0.2f;
            god.VikingSpawner = Make<VikingSpawner>("VikingSpawner");
            var prefab = Host.Prefab("WarriorPrefab");
            Viking<WarriorBrain>("Warrior", 0, prefab).transform.position = Vector3.zero;
            // Unlike the Minion entry this one has no Name; the spawned viking keeps the prefab's
            // name "WarriorPrefab", which the test checks.
            Pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Prefab = prefab, Count = 1 });
            var clan = ScriptableObject.CreateInstance<ClansTools.ClanDefinitonsData>();
            // The clan has one definition, a male Warrior using the pooled prefab, so the soul's
            // FreyaReward can only be a Warrior.
            clan.Vikings.Add(new VikingDefinition { Name = "Warrior", Type = VikingTypes.Warrior, Sex = VikingSex.male, Prefab = prefab, SkinName = "green" });
            Make<ClanManager>("Clans").Clans.Add(clan);

            player = Player(0, -2);
            // The free viking stands at x = 0 within the 2 radius of the valkyrie at -2; its soul
            // and the soul's sending UI are its children.
            var free = Make<RandomizeVikingSkin>("FreeViking");
            free.transform.position = new Vector3(0, 0, 1);
            free.SpineSkeletonAnimation = free.gameObject.AddComponent<SkeletonAnimation>();
            soul = Make<VikingSoul>("Soul", free.transform);
            var ui = Make<SoulSendingUI>("SoulUI", soul.transform);
            ui.SendingSoundEffect = ui.gameObject.AddComponent<SoundEffectSFXClipTiered>();
            ui.SendingToFreya = Make<SendingInstructionsUI>("Instructions", ui.transform);
            ui.SendingToFreya.VikingIcon = Make<UnityEngine.UI.Image>("Icon", ui.transform);
            ui.SendingSlider = Slider(ui.transform);
            ui.SendingSlider.masteringButton = Make<UnityEngine.UI.Image>("Mastery", ui.transform);
            ui.Canvas = new GameObject("Canvas");
        });
        var input = Join(player);
        // 0.1 s lets the soul pick its reward from the clan before the check.
        Host.Run(0.1f);
        Assert.Equal(VikingTypes.Warrior, soul.FreyaReward.Type);

        Press(input, "Interact", () => soul.SentAlready());
        Assert.True(soul.SentAlready());
        Host.Run(1f);
        var viking = player.Viking;
        Assert.NotNull(viking);
        Assert.Equal("WarriorPrefab", viking.name);
        // The renderer being on again shows the god-sent viking was shown once it landed.
        Assert.True(viking.SpineSkeletonAnimation.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(ValkyrieState.WithViking, player.Valkyrie.State);

        // killed in battle, the viking leaves his own soul to be sent
        Host.Run(viking.ShortImmortalDuration);
        viking.LifeBrain.CanDropPoints = false;
        // The viking is its own damage source here; RunUntil gives the soul at most 1 s to become
        // sendable.
        viking.DoDamage(new DmgInfo { dmg = 1000, damageSource = viking });
        Assert.True(Host.RunUntil(() => viking.Soul.CanBeSent, 1f));
    }

    // When the level is won a follower plays its victory and then seeks its order, a point off the right
    // of the screen, walking its Apex unit there until it is out of sight.
    [Fact]
    public void VictoriousFollowerSeeksItsOrderOffScreen()
    {
        Host.Reset();
        FollowerBrain follower = null;
        Host.Build(() =>
        {
            World();
            var go = new GameObject("Follower");
            go.transform.position = new Vector3(0, 0, 1);
            go.AddComponent<lifeBrain>().WoundAnimation = "";
            follower = go.AddComponent<FollowerBrain>();
            follower.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
            follower.IdleAnimation = "idle";
            follower.Victory = "victory";
            follower.hp = 50;
            follower.PlayerGuiSpawner = Make<Fenlemex.NestedPrefab>("PlayersGui", go.transform);
            follower.PlayerGuiSpawner.Prefab = PlayersGui();
            go.AddComponent<Locomotion>();
            go.AddComponent<Apex.Units.UnitComponent>();
            // defaultSpeed 20 lets the follower cover more than 22 units in the 4 s run.
            go.AddComponent<Apex.Steering.SteerableUnitComponent>().defaultSpeed = 20f;
        });
        Host.Step(0.02f);

        follower.PlayVictoryAnimation();
        Host.Run(0.5f);
        Assert.Equal("victory", follower.SpineSkeletonAnimation.state.GetCurrent(0).Animation.Name);
        // After 0.5 s the follower is still at x = 0, within 3 decimal places, playing its
        // victory.
        Assert.Equal(0f, follower.Transform.position.x, 3);
        Host.Run(4f);
        // Past ograniczeniePrawe + 2, that is x > 22, and not visible with the 2 margin given to
        // IsVisible.
        Assert.True(follower.Transform.position.x > GameGlobals.Global.ograniczeniePrawe + 2f);
        Assert.False(follower.IsVisible(2f));
    }

    // The Dagon worshipper fights on its walker legs; losing 60% of its life makes it drop into its head
    // form (its head AI, locomotion, combos and sounds take over); healed back over half it stands up again.
    [Fact]
    public void DagonBossSwitchesPhasesWithItsLife()
    {
        Host.Reset();
        DagonWorshipperBrain dagon = null;
        ActorBrain viking = null;
        Host.Build(() =>
        {
            World();
            dagon = Enemy<DagonWorshipperBrain>("Dagon", 0, hp: 100);
            dagon.EnterHeadModeAnimation = "toHead";
            dagon.EnterWalkerModeAnimation = "toWalker";
            dagon.WalkerModeAnimations.ForwardWalkAnimation = "walk";
            dagon.HeadModeAnimations.IdleAnimation = "headIdle";
            dagon.WalkerModeAI = dagon.gameObject.AddComponent<BehaviorTree>();
            dagon.HeadModeAI = dagon.gameObject.AddComponent<BehaviorTree>();
            // The head tree is kept from starting when enabled, so only the walker tree runs at
            // first.
            dagon.HeadModeAI.StartWhenEnabled = false;
            dagon.WalkerLocomotion = dagon.gameObject.AddComponent<Locomotion>();
            dagon.HeadModeLocomotion = dagon.gameObject.AddComponent<LookAtLocomotion>();
            dagon.WalkerSounds = new GameObject("WalkerSounds");
            dagon.HeadSounds = new GameObject("HeadSounds");
            viking = Actor("Viking", 2, type: CreatureType.Viking);
        });
        Host.Step(0.02f);
        Assert.Same(dagon.WalkerLocomotion, dagon.Locomotion);
        Assert.Equal(TaskStatus.Running, dagon.WalkerModeAI.ExecutionStatus);

        // The damage is maxHp × 0.65 truncated, e.g. 65 of a maxHp of 100, past the 60% loss that
        // switches to head mode.
        dagon.DoDamage(new DmgInfo { dmg = (int)(dagon.LifeBrain.maxHp * 0.65f), damageSource = viking });
        // The switch is checked after one step, not at the moment of the damage call.
        Host.Step(0.02f);
        Assert.Same(dagon.HeadModeLocomotion, dagon.Locomotion);
        Assert.Same(dagon.HeadModeComboManager, dagon.ComboManager);
        Assert.True(dagon.HeadModeAI.ExecutionStatus == TaskStatus.Running && dagon.WalkerModeAI.IsPaused);
        Assert.True(dagon.HeadSounds.activeSelf && !dagon.WalkerSounds.activeSelf);

        // Healing by a full maxHp brings life back above half, which turns the boss back to walker
        // mode.
        dagon.Heal(dagon.LifeBrain.maxHp);
        Host.Step(0.02f);
        Assert.Same(dagon.WalkerLocomotion, dagon.Locomotion);
        Assert.True(dagon.WalkerSounds.activeSelf);
    }

    // A wounded enemy's tree finds its highest threat, shares it with the next task and checks what it is.
    [Fact]
    public void TasksCheckStateAndShareTheirTarget()
    {
        Host.Reset();
        ActorBrain enemy = null, viking = null;
        BehaviorTree tree = null;
        // IsShared and the name "Target" are what let GetVariable("Target") on the tree return the
        // value that GetHighestThreatActor wrote.
        var target = new SharedActorBrain { Name = "Target", IsShared = true };
        Host.Build(() =>
        {
            World();
            enemy = Actor("Enemy", 0);
            viking = Actor("Viking", 2, type: CreatureType.Viking);
            tree = Tree(enemy, Seq(
                new IsHpPercentageBelow { Percentage = 0.5f },
                new GetHighestThreatActor { returnedActor = target },
                new IsCreatureOfType { CreatureType = CreatureType.Viking, Actor = target }));
        });
        Host.Step(0.02f);

        // At full hp the first task, IsHpPercentageBelow 0.5, fails.
        Assert.Equal(TaskStatus.Failure, Tick(tree));
        enemy.LifeBrain.hp = 30;
        // At 30 of 100 hp the hp check passes, but with no threat added the sequence still fails.
        Assert.Equal(TaskStatus.Failure, Tick(tree));
        // With the viking added as a threat, all three tasks succeed: it is the highest threat,
        // and it is a Viking creature.
        enemy.AddThreat(viking, 1);
        Assert.Equal(TaskStatus.Success, Tick(tree));
        Assert.Same(viking, tree.GetVariable("Target").GetValue());
        Assert.Same(viking, enemy.CurrentTarget);
    }
}
