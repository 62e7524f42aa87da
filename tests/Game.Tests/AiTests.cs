using System.Collections.Generic;
using Apex.Steering;
using Apex.Steering.Components;
using Apex.Units;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.DieForValhalla;
using BehaviorDesigner.Runtime.Tasks.DieForValhalla.Tactical;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using UnityEngine;
using Xunit;

// Locomotion and navigation, AI tasks (Behavior Designer) on actors registered with cameraScript.
[Collection("Host")]
public class AiTests
{
    /// <summary>
    /// One balancing entry with every stat at 1. Scene uses it for both the enemies' and the
    /// vikings' table.
    /// </summary>
    const string Unit = "{\"_hp\":1,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":1}";

    /// <summary>
    /// SetParent with worldPositionStays false keeps the new object's local position at zero, so it
    /// sits at its parent's origin.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Scene sets this and Actor reads it, so every Actor call must come after Scene in the same
    /// build.
    /// </summary>
    static GameObject Gui;

    // The level's services the AI asks: the camera (cameraScript sees x in -10..10), profiles, players, GameGod; the possession GUI.
    static void Scene()
    {
        Make<GameProfileManager>("Profiles");
        Make<LobbyPlayersManager>("Lobby");
        Gui = Host.Prefab("Gui", typeof(ActorPlayersGui));
        var gui = Gui.GetComponent<ActorPlayersGui>();
        gui.possessionSlider = new PossessionSlider { Image = Make<UnityEngine.UI.Image>("Fill", Gui.transform) };
        gui.DifferentAxisFollower = Gui.AddComponent<DifferentAxisFollower>();
        // The MainCamera tag is what lets Camera.main find this camera.
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        var cam = camera.AddComponent<Camera>();
        // With half-height 5 and aspect 2, the half-width is 5 * 2 = 10, which is where the
        // -10..10 view comes from.
        cam.orthographic = true;
        cam.orthographicSize = 5;
        cam.aspect = 2;
        camera.AddComponent<ProCamera2D>();
        camera.AddComponent<ProCamera2DNumericBoundaries>();
        camera.AddComponent<AudioSource>();
        var cs = camera.AddComponent<cameraScript>();
        cs.LeftBoundary = Make<BoxCollider>("Left", camera.transform);
        cs.RightBoundary = Make<BoxCollider>("Right", camera.transform);
        Make<GameplayPlayersManager>("Players");
        var god = Make<GameGod>("GameGod");
        god.BalancingData = ScriptableObject.CreateInstance<BalancingData>();
        // FromJsonOverwrite fills the serialized fields of the existing asset instead of creating
        // a new one.
        JsonUtility.FromJsonOverwrite("{\"_enemies\":" + Unit + ",\"_vikings\":" + Unit + "}", god.BalancingData);
        god.availableBalancingDatas = new BalancingData[0];
        god.HeatVibrationFormula = new HeatVibrationFormula { VibrationCurve = new CurveValue() };
        god.gameObject.AddComponent<Ground>();
        // Level is added to an inactive object, so Unity runs none of its Awake or OnEnable.
        var level = new GameObject("Level");
        level.SetActive(false);
        god.Level = level.AddComponent<Level>();
        // GetProperty without binding flags finds only public properties. If CurrentModule is
        // renamed, it returns null and this line throws.
        typeof(Level).GetProperty("CurrentModule").SetValue(god.Level, Make<Module>("Module"));
        Make<GameObjectPool>("Pool");
    }

    // A viking or an enemy as their prefabs are: life, skeleton, level table; registered with cameraScript when enabled.
    static T Actor<T>(string name, float x, float z = 1) where T : PossessableActorBrain
    {
        var go = new GameObject(name);
        // Actors stand at z 1, and the tests move them with z 1 too, so distances change only
        // along x.
        go.transform.position = new Vector3(x, 0, z);
        go.AddComponent<lifeBrain>().WoundAnimation = "";
        var actor = go.AddComponent<T>();
        actor.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        actor.IdleAnimation = "idle";
        actor.ForwardWalkAnimation = "walk";
        actor.BackwardWalkAnimation = "back";
        actor.Stats.CreatureType = typeof(T) == typeof(VikingBrain) ? CreatureType.Viking : CreatureType.Human;
        actor.hp = 100;
        actor.LevelManager = new LevelManager();
        // The spawner's prefab is the GUI built in Scene.
        actor.PlayerGuiSpawner = Make<Fenlemex.NestedPrefab>("Gui", go.transform);
        actor.PlayerGuiSpawner.Prefab = Gui;
        return actor;
    }

    /// <summary>
    /// A Sequence fails at its first failing child and succeeds only when all children succeed.
    /// StartWhenEnabled false leaves each run to Tick.
    /// </summary>
    static BehaviorTree Tree(ActorBrain owner, params Task[] children)
    {
        var tree = owner.gameObject.AddComponent<BehaviorTree>();
        tree.StartWhenEnabled = false;
        tree.RootTask = new Sequence { Children = new List<Task>(children) };
        return tree;
    }

    /// <summary>
    /// The status is read after one 0.02 s frame, so it reflects that frame's run of the tree.
    /// </summary>
    static TaskStatus Tick(BehaviorTree tree)
    {
        tree.EnableBehavior();
        Host.Step(0.02f);
        return tree.ExecutionStatus;
    }

    /// <summary>
    /// Name and IsShared are what let tree.GetVariable find the variable by that name.
    /// </summary>
    static T Shared<T>(string name) where T : SharedVariable, new() { return new T { Name = name, IsShared = true }; }

    // An enemy's tree picks the closest living viking on screen, counts the vikings near and the enemies on screen;
    // another takes its highest threat (the closest viking, by its threat engine) unless that threat is off screen.
    [Fact]
    public void TreePicksClosestVikingAndCounts()
    {
        Host.Reset();
        EnemyBrain enemy = null, other = null;
        VikingBrain near = null, far = null, offscreen = null;
        BehaviorTree pick = null, threat = null;
        var target = Shared<SharedActorBrain>("Target");
        var inRadius = Shared<SharedActorBrainList>("InRadius");
        var count = Shared<SharedInt>("Count");
        Host.Build(() =>
        {
            Scene();
            // Distances from the enemy: near 3, far 6, offscreen 12. A radius of 7 takes near and
            // far. GetClosestViking's radius of 20 would reach offscreen, so only the 10-wide view
            // keeps it out.
            enemy = Actor<EnemyBrain>("Enemy", 0);
            other = Actor<EnemyBrain>("Other", -4);
            near = Actor<VikingBrain>("Near", 3);
            far = Actor<VikingBrain>("Far", -6);
            offscreen = Actor<VikingBrain>("Offscreen", 12);
            pick = Tree(enemy,
                new GetClosestViking { radius = 20f, returnedActor = target },
                new GetVikingsInRadius { radius = 7f, returnedObjectList = inRadius },
                new GetEnemyCount { Count = count });
            threat = Tree(other, new GetHighestThreatActor { returnedActor = Shared<SharedActorBrain>("Threat") });
        });
        // One frame lets the actors start and register before any tree runs.
        Host.Step(0.02f);

        Assert.Equal(TaskStatus.Success, Tick(pick));
        Assert.Same(near, pick.GetVariable("Target").GetValue());
        Assert.Same(near, enemy.CurrentTarget);
        // Picking a target counts the enemy as chasing it.
        Assert.Equal(1, near.ChasingMeCount);
        Assert.Equal(new ActorBrain[] { near, far }, (List<ActorBrain>)pick.GetVariable("InRadius").GetValue());
        // Both enemies, at 0 and -4, are within the view.
        Assert.Equal(2, pick.GetVariable("Count").GetValue());

        // With near dead, far at distance 6 is the closest living viking.
        near.LifeBrain.hp = 0;
        Assert.Equal(TaskStatus.Success, Tick(pick));
        Assert.Same(far, pick.GetVariable("Target").GetValue());

        // Other stands at -4, so far at -6 is 2 away.
        Assert.Equal(TaskStatus.Success, Tick(threat));
        Assert.Same(far, threat.GetVariable("Threat").GetValue());
        // Offscreen at x 12 is out of view, so even as the highest threat it makes the task fail
        // and clear the variable.
        other.AddThreat(offscreen, 10);
        Assert.Equal(TaskStatus.Failure, Tick(threat));
        Assert.Null(threat.GetVariable("Threat").GetValue());
    }
    // State checks gate an enemy's tree in turn (wounded below half, max hp above 50, about to attack); then it reads
    // its target's position, finds it farther than 5 (with hysteresis), picks a spot on a circle and leaves defence mode.
    [Fact]
    public void StateChecksGateTheTreeAndPositionsAreShared()
    {
        Host.Reset();
        EnemyBrain enemy = null;
        VikingBrain viking = null;
        BehaviorTree tree = null;
        var home = Shared<SharedVector3>("Home");
        var far = new IsPositionFartherThan { targetPosition = home, distance = 5f, hysteresis = 0.5f };
        Host.Build(() =>
        {
            Scene();
            enemy = Actor<EnemyBrain>("Enemy", 0);
            // The attack clip is 1 s long and its attack time is 0.3 s, so IsAboutToAttack holds
            // only until 0.3 s after Act.
            enemy.ComboManager.Steps.Add(new ComboStep { Animation = "attack", AttackTime = 0.3f });
            enemy.SpineSkeletonAnimation.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            enemy.SpineSkeletonAnimation.skeletonDataAsset.AddAnimation("attack", 1f);
            viking = Actor<VikingBrain>("Viking", 6);
            tree = Tree(enemy,
                new IsHpPercentageBelow { Percentage = 0.5f },
                new IsMaxHPAbove { Threshold = 50f },
                new IsAboutToAttack(),
                new GetPositionFromGameObject { Target = viking.gameObject, Position = home },
                far,
                new GetPositionOnACircle { Radius = 3f, Position = Shared<SharedVector3>("Spot") },
                new StopDefenceMode());
        });
        Host.Step(0.02f);
        // Defence mode is started here so that StopDefenceMode has something to end.
        enemy.StartDefenceMode(null);

        // At full hp (100) the enemy is not below half.
        Assert.Equal(TaskStatus.Failure, Tick(tree));
        // 40 of 100 is 0.4, below 0.5, so the next gate to fail is IsAboutToAttack.
        enemy.LifeBrain.hp = 40;
        Assert.Equal(TaskStatus.Failure, Tick(tree));
        Assert.NotNull(enemy.Act(ActionButton.Light, false));
        Assert.Equal(TaskStatus.Success, Tick(tree));
        Assert.Equal(viking.transform.position, tree.GetVariable("Home").GetValue());
        // The spot lies on a circle of radius 3 about the origin, where the enemy stands.
        Assert.Equal(3f, ((Vector3)tree.GetVariable("Spot").GetValue()).magnitude, 3);
        Assert.False(enemy.DefenceMode);

        // 5.2 is past 5.
        viking.transform.position = new Vector3(5.2f, 0, 1);
        Assert.Equal(TaskStatus.Success, Tick(tree));
        // At 4 the target is within 5. From then on it counts as farther only beyond 5 + 0.5 =
        // 5.5, so 5.2 fails below.
        viking.transform.position = new Vector3(4f, 0, 1);
        Assert.Equal(TaskStatus.Failure, Tick(tree));
        viking.transform.position = new Vector3(5.2f, 0, 1);
        Assert.Equal(TaskStatus.Failure, Tick(tree));

        // Once the 0.3 s attack time has passed, IsAboutToAttack fails again.
        Host.Run(0.3f);
        Assert.Equal(TaskStatus.Failure, Tick(tree));
    }
    // An Apex unit chasing the closest viking runs to its side (the nearer of +-TargetOffset), walking forward and
    // facing right, and idles there; when the viking moves to its left, it re-paths and walks back facing left; killed, it stops.
    [Fact]
    public void ChaserRunsToTheClosestVikingAndFollowsIt()
    {
        Host.Reset();
        EnemyBrain enemy = null;
        VikingBrain viking = null;
        Host.Build(() =>
        {
            Scene();
            viking = Actor<VikingBrain>("Viking", 0);
            // The two sides of the viking at 0 are -3 and 3. From -9, -3 is nearer, and the 6
            // units take about 1 s at run speed 6.
            enemy = Actor<EnemyBrain>("Chaser", -9);
            enemy.gameObject.AddComponent<UnitComponent>();
            enemy.gameObject.AddComponent<SteerableUnitComponent>();
            enemy.gameObject.AddComponent<HumanoidSpeedComponent>().runSpeed = 6f;
            var chase = enemy.gameObject.AddComponent<ChaseBehaviour>();
            chase.TargetOffset = new Vector3(3, 0, 0);
            chase.IsOffsetAbsolute = true;
        });
        var skeleton = enemy.SpineSkeletonAnimation;
        Host.Run(0.2f);
        Assert.Equal("walk", skeleton.state.GetCurrent(0).Animation.Name);
        Assert.True(enemy.FacingVector.x > 0);
        Assert.True(Host.RunUntil(() => enemy.transform.position.x > -3.3f, 1f));
        Host.Run(0.3f);
        Assert.InRange(enemy.transform.position.x, -3.2f, -3f);
        Assert.Equal("idle", skeleton.state.GetCurrent(0).Animation.Name);

        // With the viking at -9 the sides are -12 and -6. From about -3, -6 is nearer, so the
        // chaser heads left.
        viking.transform.position = new Vector3(-9, 0, 1);
        Host.Run(0.3f);
        Assert.Equal("back", skeleton.state.GetCurrent(0).Animation.Name);
        Assert.True(enemy.FacingVector.x < 0);
        Assert.True(Host.RunUntil(() => enemy.transform.position.x < -4.5f, 1f));

        // 1000 damage against 100 hp kills the chaser.
        Assert.Equal(HitResult.Killed, enemy.DoDamage(new DmgInfo { dmg = 1000, damageSource = viking }));
        var x = enemy.transform.position.x;
        Host.Run(0.3f);
        Assert.Equal(x, enemy.transform.position.x);
    }
    // A follower moves toward its target by its step a frame on its free axes; a pulled body reaches the pull speed
    // (capped by its max speed) in the pull's direction and keeps its height.
    [Fact]
    public void FollowerStepsTowardItsTargetAndPullMovesABody()
    {
        Host.Reset();
        ObjectFollower follower = null;
        PullMovement pulled = null;
        Host.Build(() =>
        {
            follower = Make<ObjectFollower>("Follower");
            follower.target = new GameObject("Target");
            follower.target.transform.position = new Vector3(4, 3, 0);
            follower.maxDistanceDelta = 0.5f;
            follower.lockY = true;
            var body = new GameObject("Body");
            // With gravity off, only the pull moves the body, so its y stays 0.
            body.AddComponent<Rigidbody>().useGravity = false;
            pulled = body.AddComponent<PullMovement>();
            pulled.PullForce = 10f;
            pulled.MaxSpeed = 6f;
        });
        Host.Run(0.1f);
        Assert.InRange(follower.transform.position.x, 1.8f, 2.2f);
        // lockY keeps the follower's y at 0 while the target sits at y 3.
        Assert.Equal(0f, follower.transform.position.y);

        pulled.SetDirection(Vector3.left);
        Host.Run(1f);
        // The pull's 10 is capped at MaxSpeed 6, so 1 s leaves the body about 6 to the left.
        Assert.Equal(new Vector3(-6, 0, 0), pulled.GetComponent<Rigidbody>().velocity);
        Assert.InRange(pulled.transform.position.x, -6.2f, -5.7f);
        Assert.Equal(0f, pulled.transform.position.y);
    }
    // Rules: a tactical agent orders its unit only for a move of over 0.2 and at most every 0.1 s; it has arrived once
    // the unit stands at the destination; it turns its actor to a target through the locomotion (then holds that facing),
    // sees it within attack distance and attacks it.
    [Fact]
    public void TacticalAgentPathsTurnsAndAttacks()
    {
        Host.Reset();
        EnemyBrain enemy = null;
        VikingBrain viking = null;
        Host.Build(() =>
        {
            Scene();
            viking = Actor<VikingBrain>("Viking", -5);
            enemy = Actor<EnemyBrain>("Agent", 0);
            enemy.ComboManager.Steps.Add(new ComboStep());
            enemy.gameObject.AddComponent<Locomotion>();
            enemy.gameObject.AddComponent<UnitComponent>();
            enemy.gameObject.AddComponent<SteerableUnitComponent>();
        });
        Host.Run(0.2f);
        var agent = new dfvTacticalAgent(enemy.transform) { TargetTransform = viking.transform };

        // The agent stands at 0, so this move is 2, over 0.2.
        Assert.True(agent.SetDestination(new Vector3(2, 0, 1)));
        // A move of 0.1 is not over 0.2.
        Assert.False(agent.SetDestination(new Vector3(2.1f, 0, 1)));
        // A move of 1 passes the distance rule but comes within 0.1 s of the last order, so the
        // unit keeps heading for 2.
        Assert.False(agent.SetDestination(new Vector3(3, 0, 1)));
        Assert.False(agent.HasArrived());
        Host.Run(1f);
        Assert.True(agent.HasArrived());
        Assert.InRange(enemy.transform.position.x, 1.8f, 2f);

        Assert.True(enemy.FacingVector.x > 0);
        Assert.True(agent.RotateTowardsPosition(viking.transform.position));
        Assert.True(enemy.FacingVector.x < 0);
        // Turning toward x 9 is refused, and the facing stays left.
        Assert.False(agent.RotateTowardsPosition(new Vector3(9, 0, 1)));
        Assert.True(enemy.FacingVector.x < 0);

        // The viking at -5 is 7 away from the agent at 2. At 1.5 it is 0.5 away.
        Assert.False(agent.CanSeeTarget());
        viking.transform.position = new Vector3(1.5f, 0, 1);
        Assert.True(agent.CanSeeTarget());
        Assert.True(agent.TryAttack());
        Assert.True(enemy.IsAttacking());
    }

    // Rules: a player-driven viking turns to its stick; in defence (its WalkModeMachine set) it strafes without turning;
    // running fast past the activation time makes it sprint (Running), a stop-movement effect holds its facing and drops it
    // back to run.
    [Fact]
    public void VikingTurnsToItsStickStrafesInDefenceAndSprintsUntilStopped()
    {
        Host.Reset();
        VikingBrain viking = null;
        Host.Build(() =>
        {
            Scene();
            viking = Actor<VikingBrain>("Viking", 0);
            viking.gameObject.AddComponent<LookAtLocomotion>();
        });
        var events = new List<ActorEvents>();
        viking.ActorEventsHub.Add((a, args) => events.Add(args.Event));
        // Each frame sets the stick and moves by dx * 0.02, as player input would.
        System.Action<float, int> walk = (dx, frames) =>
        {
            for (int i = 0; i < frames; i++)
            {
                viking.SetDirectionalInput(new Vector3(Mathf.Sign(dx), 0, 0));
                viking.CameraClampedMove(new Vector3(dx, 0, 0), 0.02f);
                Host.Step(0.02f);
            }
        };

        walk(-2f, 2);
        Assert.True(viking.FacingVector.x < 0);
        viking.WalkModeMachine.StartDefence();
        // In defence, moving right keeps the leftward facing.
        walk(2f, 2);
        Assert.True(viking.FacingVector.x < 0);
        // Releasing defence returns the walk mode to Run, and turning to the stick resumes.
        viking.DefendUp(true);
        Assert.Equal(WalkMode.Run, viking.AffectedStats.WalkMode);
        walk(2f, 2);
        Assert.True(viking.FacingVector.x > 0);

        // 90 frames of 0.02 s is 1.8 s of fast running.
        walk(5f, 90);
        Assert.Equal(WalkMode.Sprint, viking.AffectedStats.WalkMode);
        Assert.Contains(ActorEvents.Running, events);
        viking.StopMovementFor(0.5f);
        // While movement is stopped, the left stick does not turn the viking.
        walk(-5f, 2);
        Assert.Equal(WalkMode.Run, viking.AffectedStats.WalkMode);
        Assert.Contains(ActorEvents.StopRunning, events);
        Assert.True(viking.FacingVector.x > 0);
    }
}
