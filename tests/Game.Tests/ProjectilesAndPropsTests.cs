/*
 * Tests in the shared "Host" collection that build small scenes, advance them in simulated time
 * and check projectiles, environment props and small helper components. Each test calls
 * Host.Reset, creates objects inside Host.Build, takes one Host.Step and then drives the scene
 * with Act calls while polling through Host.RunUntil. MakeGod supplies the object pool and a
 * disabled GameGod. MakeActor and MakeProp give each actor a child hitbox on the hitbox layer, and
 * MakeArcher wires a combo step whose spine event spawns a projectile. Pool counts in the asserts
 * rely on MakeGod giving every pooled prefab exactly one entry.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

// Projectiles, environment actors, misc helpers.
[Collection("Host")]
public class ProjectilesAndPropsTests
{
    /// <summary>
    /// Balancing JSON with every stat field set to 1; MakeGod reuses it for the enemy, viking and
    /// destructible sections.
    /// </summary>
    const string Unit = "{\"_hp\":1,\"_atk\":1,\"_def\":1,\"_spirit\":1,\"_points\":1}";

    /// <summary>
    /// Each prefab passed in gets one pool entry under its own name with Count 1, which is why the
    /// tests expect GameObjectPool.I.Count to be 1 once an object has come back.
    /// </summary>
    static GameGod MakeGod(params GameObject[] pooled)
    {
        var pool = new GameObject("Pool").AddComponent<GameObjectPool>();
        foreach (var p in pooled) pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = p.name, Prefab = p, Count = 1 });
        var god = new GameObject("GameGod").AddComponent<GameGod>();
        god.BalancingData = ScriptableObject.CreateInstance<BalancingData>();
        // FromJsonOverwrite only writes the fields named in the JSON; every other field keeps the
        // defaults from CreateInstance.
        JsonUtility.FromJsonOverwrite("{\"_enemies\":" + Unit + ",\"_vikings\":" + Unit + ",\"_destructibles\":" + Unit + "}", god.BalancingData);
        god.availableBalancingDatas = new BalancingData[0];
        god.CleanUpQueue.Limit = 0;
        // A disabled MonoBehaviour gets no Update calls, so GameGod does no per-frame work during
        // the tests.
        god.enabled = false;
        // Sets the global limits ograniczenieLewe and ograniczeniePrawe to -20 and 20. Every actor
        // these tests place is between x 0 and x 20.
        GameGlobals.Global.ograniczenieLewe = -20;
        GameGlobals.Global.ograniczeniePrawe = 20;
        return god;
    }

    /// <summary>
    /// A Creep becomes an Enemy and any other creature type becomes a Viking. The tests assert
    /// against the fixed hp of 100 set here.
    /// </summary>
    static ActorBrain MakeActor(string name, CreatureType type, float x)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<lifeBrain>().WoundAnimation = "";
        var actor = go.AddComponent<ActorBrain>();
        actor.Stats.CreatureType = type;
        actor.ActorType = type == CreatureType.Creep ? ActorType.Enemy : ActorType.Viking;
        actor.hp = 100;
        actor.atk = 20;
        // The child box is 1×2×1 with its centre one unit up, so it covers y 0 to 2 and x ±0.5
        // around the actor. An arrow travelling at y 1 passes through it.
        var box = new GameObject("HitBox").AddComponent<BoxCollider>();
        box.transform.SetParent(go.transform, false);
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 2, 1);
        box.gameObject.layer = (int)CollisionLayer.HitBox;
        // The HitBox component ties the collider back to its actor.
        box.gameObject.AddComponent<HitBox>().Actor = actor;
        return actor;
    }

    // The camera the environment actors register with (its frame work off).
    static cameraScript MakeCamera()
    {
        // The "MainCamera" tag makes Camera.main return this camera.
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var cs = camera.AddComponent<cameraScript>();
        cs.enabled = false;
        cs.LeftBoundary = new GameObject("Left").AddComponent<BoxCollider>();
        cs.RightBoundary = new GameObject("Right").AddComponent<BoxCollider>();
        return cs;
    }

    static GameObject OrbPrefab()
    {
        // Gravity is turned off, so a dropped orb stays where it spawns.
        var orb = Host.Prefab("orb", typeof(Rigidbody), typeof(SphereCollider), typeof(orbBrain));
        orb.GetComponent<Rigidbody>().useGravity = false;
        orb.GetComponent<orbBrain>().Mass = 1f;
        return orb;
    }

    /// <summary>
    /// A single possession GUI prefab, built by the first possessable prop MakeProp creates and
    /// shared by every later one.
    /// </summary>
    static GameObject PossessionGui;

    // The possession hint a possessable prop carries as a nested prefab.
    static GameObject MakePossessionGui()
    {
        var prefab = Host.Prefab("PossessionGui", typeof(ActorPlayersGui), typeof(DifferentAxisFollower));
        var gui = prefab.GetComponent<ActorPlayersGui>();
        gui.DifferentAxisFollower = prefab.GetComponent<DifferentAxisFollower>();
        gui.possessionSlider = new PossessionSlider();
        gui.possessionSlider.Image = new GameObject("Fill").AddComponent<UnityEngine.UI.Image>();
        gui.possessionSlider.Image.transform.SetParent(prefab.transform, false);
        return prefab;
    }

    /// <summary>
    /// Like MakeActor, but the caller picks hp and the component type. It also adds a
    /// SkeletonAnimation and leaves atk and ActorType unset.
    /// </summary>
    static T MakeProp<T>(string name, float x, int hp, CreatureType type) where T : ActorBrain
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<lifeBrain>().WoundAnimation = "";
        var prop = go.AddComponent<T>();
        prop.Stats.CreatureType = type;
        prop.hp = hp;
        prop.SpineSkeletonAnimation = go.AddComponent<SkeletonAnimation>();
        // For props that are not possessable the cast gives null and the possession wiring is
        // skipped.
        var possessable = prop as PossessableActorBrain;
        if (possessable != null)
        {
            possessable.LevelManager = new LevelManager();
            possessable.PlayerGuiSpawner = new GameObject("Gui").AddComponent<Fenlemex.NestedPrefab>();
            possessable.PlayerGuiSpawner.transform.SetParent(go.transform, false);
            // The ?? with assignment builds the GUI prefab on the first call and then reuses the
            // cached one.
            possessable.PlayerGuiSpawner.Prefab = PossessionGui ?? (PossessionGui = MakePossessionGui());
        }
        var box = new GameObject("HitBox").AddComponent<BoxCollider>();
        box.transform.SetParent(go.transform, false);
        box.center = new Vector3(0, 1, 0);
        box.size = new Vector3(1, 2, 1);
        box.gameObject.layer = (int)CollisionLayer.HitBox;
        box.gameObject.AddComponent<HitBox>().Actor = prop;
        return prop;
    }

    // An arrow flying flat to the right from one unit above the shooter: a trigger box with a kinematic rigidbody.
    static GameObject ArrowPrefab()
    {
        // The collider is a trigger and the rigidbody is kinematic, so the arrow reports trigger
        // contacts while its own script moves it.
        var prefab = Host.Prefab("Arrow", typeof(BoxCollider), typeof(Rigidbody), typeof(pociskBrain));
        prefab.GetComponent<BoxCollider>().isTrigger = true;
        prefab.GetComponent<Rigidbody>().isKinematic = true;
        var arrow = prefab.GetComponent<pociskBrain>();
        // Both scales point along +x only, so the arrow flies flat unless a test overrides them.
        arrow.DirectionalScale = arrow.MaxDirectionalScale = new Vector3(1, 0, 0);
        // An archer at x 0 releases the arrow at (0.5, 1), which is level with the middle of the
        // hitboxes.
        arrow.StartingOffset = new Vector3(0.5f, 1, 0);
        arrow.drag = 0;
        return prefab;
    }

    /// <summary>
    /// The archer is a Creep, so a Viking is its enemy and another Creep is its friend.
    /// </summary>
    static ActorBrain MakeArcher(GameObject arrowPrefab, float x)
    {
        var archer = MakeActor("Archer", CreatureType.Creep, x);
        var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // The "shoot" animation is 0.5 s long and fires the "arrow" event 0.1 s into it. The combo
        // step below links that event name to the projectile prefab.
        data.AddAnimation("shoot", 0.5f, (0.1f, "arrow"));
        archer.gameObject.AddComponent<SkeletonAnimation>().skeletonDataAsset = data;
        archer.ComboManager.Steps.Add(new ComboStep { Animation = "shoot", Projectiles = new List<ComboProjectile> { new ComboProjectile { EventName = "arrow", ProjectilePrefab = arrowPrefab } } });
        archer.gameObject.AddComponent<HasRangedAttacks>();
        return archer;
    }

    // The archer's shot animation fires a pooled arrow that flies to the viking, hurts it, reports its events and goes back to the pool.
    [Fact]
    public void ArrowFliesHitsAndReturnsToPool()
    {
        Host.Reset();
        var prefab = ArrowPrefab();
        ActorBrain archer = null, viking = null;
        // The viking stands 4 units in front of the archer, so its hitbox spans x 3.5 to 4.5.
        Host.Build(() => { MakeGod(prefab); archer = MakeArcher(prefab, 0); viking = MakeActor("Viking", CreatureType.Viking, 4); });
        Host.Step(0.02f);

        // Act returns something non-null when the light-attack combo starts.
        Assert.NotNull(archer.Act(ActionButton.Light, false));
        pociskBrain arrow = null;
        // The arrow only exists once the spine event fires, so the test polls for up to one
        // second.
        Assert.True(Host.RunUntil(() => (arrow = Object.FindObjectOfType<pociskBrain>()) != null, 1f));
        var events = new List<ProjectileEvents>();
        // The handler is attached after the arrow spawns, so only events raised from here on are
        // recorded.
        arrow.EventHub.Add((p, a) => events.Add(a.Event));
        float x = arrow.transform.position.x;
        Host.Step(0.02f);
        Assert.True(arrow.transform.position.x > x);

        Assert.True(Host.RunUntil(() => !arrow.gameObject.activeSelf, 2f));
        Assert.True(viking.LifeBrain.hp < 100);
        // The expected events are exactly one hit followed by the destroy request, in that order.
        Assert.Equal(new[] { ProjectileEvents.HitboxHit, ProjectileEvents.DestroyRequested }, events);
        Assert.Equal(1, GameObjectPool.I.Count("Arrow"));
    }

    // Rule: an arrow passes through the shooter's friends, and when its lifetime ends unspent it goes back to the pool having hurt no one.
    [Fact]
    public void MissingArrowPassesFriendsAndExpiresIntoPool()
    {
        Host.Reset();
        var prefab = ArrowPrefab();
        // A lifetime of 0.6 s lets the arrow fly well past the goblin but not reach the viking at
        // x 15.
        prefab.GetComponent<pociskBrain>().Lifetime = 0.6f;
        ActorBrain archer = null, goblin = null, viking = null;
        Host.Build(() =>
        {
            MakeGod(prefab);
            archer = MakeArcher(prefab, 0);
            // The goblin's hitbox spans x 1.5 to 2.5, right in the arrow's path, but it is on the
            // archer's side.
            goblin = MakeActor("Goblin", CreatureType.Creep, 2);
            viking = MakeActor("Viking", CreatureType.Viking, 15);
        });
        Host.Step(0.02f);

        archer.Act(ActionButton.Light, false);
        pociskBrain arrow = null;
        Assert.True(Host.RunUntil(() => (arrow = Object.FindObjectOfType<pociskBrain>()) != null, 1f));
        var events = new List<ProjectileEvents>();
        arrow.EventHub.Add((p, a) => events.Add(a.Event));
        Assert.True(Host.RunUntil(() => !arrow.gameObject.activeSelf, 2f));
        // Ending beyond x 3 shows the arrow passed the goblin instead of stopping at it.
        Assert.True(arrow.transform.position.x > 3f);
        Assert.Equal(100, goblin.LifeBrain.hp);
        Assert.Equal(100, viking.LifeBrain.hp);
        // Expiry shows up as AutoDestructedUponLifetime and then DestroyRequested, with no
        // HitboxHit.
        Assert.Equal(new[] { ProjectileEvents.AutoDestructedUponLifetime, ProjectileEvents.DestroyRequested }, events);
        Assert.Equal(1, GameObjectPool.I.Count("Arrow"));
    }

    // Rule: a falling arrow that meets the ground stops there, reports it and stays there, out of the pool.
    [Fact]
    public void FallingArrowSticksInGround()
    {
        Host.Reset();
        var prefab = ArrowPrefab();
        var arrow = prefab.GetComponent<pociskBrain>();
        // The upward tilt of 0.5 plus a gravity of -20 gives the arrow an arc that comes down to
        // the ground near the archer.
        arrow.DirectionalScale = arrow.MaxDirectionalScale = new Vector3(1, 0.5f, 0);
        arrow.gravity = new Vector3(0, -20, 0);
        ActorBrain archer = null;
        Host.Build(() =>
        {
            MakeGod(prefab);
            archer = MakeArcher(prefab, 0);
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            // The box is 1 unit tall and centred at y -0.5, so its top face is at y 0, where the
            // actors stand.
            ground.size = new Vector3(100, 1, 10);
            ground.transform.position = new Vector3(0, -0.5f, 0);
            ground.gameObject.layer = 14;
        });
        Host.Step(0.02f);

        archer.Act(ActionButton.Light, false);
        Assert.True(Host.RunUntil(() => (arrow = Object.FindObjectOfType<pociskBrain>()) != null, 1f));
        var events = new List<ProjectileEvents>();
        arrow.EventHub.Add((p, a) => events.Add(a.Event));
        // The test waits for the arrow's moving flag to clear rather than for it to deactivate.
        Assert.True(Host.RunUntil(() => !arrow.moving, 2f));
        Assert.Equal(new[] { ProjectileEvents.CollideWithGround }, events);
        var x = arrow.transform.position.x;
        // Half a second later the x position must be unchanged and the arrow still active, meaning
        // it was not returned to the pool.
        Host.Run(0.5f);
        Assert.Equal(x, arrow.transform.position.x);
        Assert.True(arrow.gameObject.activeSelf);
    }

    // Rule: a volley shoots its sub-arrows (the second later, reusing the first's pooled arrow) and goes back to the pool only once every sub-arrow is done.
    [Fact]
    public void VolleyEndsWhenAllItsArrowsAreDone()
    {
        Host.Reset();
        var arrowPrefab = ArrowPrefab();
        var volleyPrefab = Host.Prefab("Volley", typeof(pociskBrainMultiple));
        // The first sub-arrow has a default Delay and the second waits 0.5 s, with both using the
        // same arrow prefab.
        volleyPrefab.GetComponent<pociskBrainMultiple>().NewProjectilesPrefabs = new List<SubProjectileDefiniton>
        {
            new SubProjectileDefiniton { Prefab = arrowPrefab, Delay = new FloatOptionalRange() },
            new SubProjectileDefiniton { Prefab = arrowPrefab, Delay = new FloatOptionalRange { Value = 0.5f } },
        };
        ActorBrain archer = null, viking = null;
        // Both prefabs get one pool entry each, so the volley's two arrows have to share a single
        // pooled arrow instance.
        Host.Build(() => { MakeGod(arrowPrefab, volleyPrefab); archer = MakeArcher(volleyPrefab, 0); viking = MakeActor("Viking", CreatureType.Viking, 4); });
        Host.Step(0.02f);

        archer.Act(ActionButton.Light, false);
        pociskBrainMultiple volley = null;
        Assert.True(Host.RunUntil(() => (volley = Object.FindObjectOfType<pociskBrainMultiple>()) != null, 1f));
        int hits = 0;
        // Handlers go on the arrows active at this moment. Reaching two hits below shows that the
        // second shot came from the same reused instance.
        foreach (var a in Object.FindObjectsOfType<pociskBrain>()) a.EventHub.Add((p, e) => { if (e.Event == ProjectileEvents.HitboxHit) hits++; });
        Assert.True(Host.RunUntil(() => hits == 1, 1f));
        Host.Step(0.02f);
        // After the first hit the one arrow is back in the pool while the volley is still waiting
        // to fire its delayed second shot.
        Assert.Equal(1, GameObjectPool.I.Count("Arrow"));
        Assert.True(volley.gameObject.activeSelf);
        Assert.True(Host.RunUntil(() => !volley.gameObject.activeSelf, 2f));
        Assert.True(viking.LifeBrain.hp < 100);
        Assert.Equal(1, GameObjectPool.I.Count("Volley"));
        // Each sub-arrow hit the viking once.
        Assert.Equal(2, hits);
        Assert.Equal(1, GameObjectPool.I.Count("Arrow"));
    }

    // Rule: a particle shooter turns each particle it emits into a pooled bolt that rides the particle and hurts what it meets; the shooter and its bolts end in the pool.
    [Fact]
    public void ParticleShooterBoltsRideParticles()
    {
        Host.Reset();
        var boltPrefab = Host.Prefab("Bolt", typeof(SphereCollider), typeof(Rigidbody), typeof(ParticleProjectile));
        boltPrefab.GetComponent<SphereCollider>().isTrigger = true;
        boltPrefab.GetComponent<Rigidbody>().isKinematic = true;
        var shooterPrefab = Host.Prefab("Sparks", typeof(pociskBrainParticleShooter));
        var shooter = shooterPrefab.GetComponent<pociskBrainParticleShooter>();
        // The pool entry is named after this prefab, "Sparks", which the final assert checks.
        shooter.RotationBehaviour = RotationBehaviour.UseDirectionVector;
        shooter.ProjectilesPrefab = boltPrefab.GetComponent<ParticleProjectile>();
        shooter.Lifetime = 3f;
        var emitter = new GameObject("Emitter");
        emitter.transform.SetParent(shooterPrefab.transform, false);
        // A 90° yaw turns the emitter's forward axis to +x, and it sits one unit up, level with
        // the hitboxes.
        emitter.transform.localRotation = Quaternion.Euler(0, 90, 0);
        emitter.transform.localPosition = new Vector3(0, 1, 0);
        shooter.ParticleSystem = emitter.AddComponent<ParticleSystem>();
        var main = shooter.ParticleSystem.main;
        main.playOnAwake = false;
        // A non-looping burst at 3 particles per second over a 1 s duration gives three particles.
        // At speed 6 each one covers the 4 units to the viking in about 0.67 s, inside its 1.5 s
        // lifetime.
        main.loop = false;
        main.duration = 1f;
        main.startSpeed = 6f;
        main.startLifetime = 1.5f;
        // World simulation space lets particles move on independently of the emitter's transform.
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        var emission = shooter.ParticleSystem.emission;
        emission.rateOverTime = 3f;
        ActorBrain archer = null, viking = null;
        Host.Build(() => { MakeGod(boltPrefab, shooterPrefab); archer = MakeArcher(shooterPrefab, 0); viking = MakeActor("Viking", CreatureType.Viking, 4); });
        Host.Step(0.02f);

        archer.Act(ActionButton.Light, false);
        Assert.True(Host.RunUntil(() => viking.LifeBrain.hp < 100, 2f));
        // The damage from the first bolt is taken as the damage every bolt deals.
        int perBolt = 100 - viking.LifeBrain.hp;
        Host.Run(3f);
        // After 3 more seconds the viking must have lost exactly three bolts' worth of hp. For
        // example, 20 per bolt leaves 40.
        Assert.Equal(100 - 3 * perBolt, viking.LifeBrain.hp);
        // FindObjectsOfType only returns active objects, so an empty result means no pociskBrain
        // is still live.
        Assert.Empty(Object.FindObjectsOfType<pociskBrain>());
        Assert.Equal(1, GameObjectPool.I.Count("Sparks"));
    }

    // The turret shoots once its cooldown is over (one arrow however often told), the arrow breaks the barrel, and the broken barrel drops its glory as orbs.
    [Fact]
    public void TurretArrowBreaksBarrelIntoGlory()
    {
        Host.Reset();
        var arrow = ArrowPrefab();
        var orb = OrbPrefab();
        EnviroShooter turret = null;
        BarrelBrain barrel = null;
        Host.Build(() =>
        {
            MakeGod(arrow, orb);
            MakeCamera();
            turret = new GameObject("Turret").AddComponent<EnviroShooter>();
            turret.Stats.CreatureType = CreatureType.Enemy;
            // An atk of 50 against a barrel with hp 10 is meant to break the barrel with one
            // arrow.
            turret.atk = 50;
            turret.Projectiles.Add(new ButtonProjectileDefinition { Button = ActionButton.Light, ProjectilePrefab = arrow, Cooldown = 1f });
            barrel = MakeProp<BarrelBrain>("Barrel", 3, 10, CreatureType.Creep);
            // The barrel's 4 points must come back in full as the summed experience of its orbs.
            barrel.points = 4;
        });
        Host.Step(0.02f);

        // The cooldown is still running right after build, so this first Act spawns nothing.
        turret.Act(ActionButton.Light, false);
        Assert.Empty(Object.FindObjectsOfType<pociskBrain>());
        Host.Run(1f);
        // Once 1 s has passed, two Acts in a row produce only one arrow, because the first one
        // restarts the cooldown.
        turret.Act(ActionButton.Light, false);
        turret.Act(ActionButton.Light, false);
        Assert.Single(Object.FindObjectsOfType<pociskBrain>());
        Assert.True(Host.RunUntil(() => !barrel.IsAlive(), 1f));
        var orbs = Object.FindObjectsOfType<orbBrain>();
        Assert.NotEmpty(orbs);
        Assert.Equal(4f, orbs.Sum(o => o.experience));
    }

    // A patrolling trap snaps when a viking's hitbox touches it: its attack's spine event bites everything hostile in reach.
    [Fact]
    public void TrapSnapsOnContact()
    {
        Host.Reset();
        TrapABrain trap = null;
        ActorBrain viking = null;
        Host.Build(() =>
        {
            MakeGod();
            MakeCamera();
            trap = MakeProp<TrapABrain>("Trap", 5, 50, CreatureType.Creep);
            trap.Stats.ActorState = ActorState.Patrolling;
            trap.atk = 30;
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            data.AddAnimation("snap", 0.4f, (0.1f, "bite"));
            trap.SpineSkeletonAnimation.skeletonDataAsset = data;
            trap.ComboManager.Steps.Add(new ComboStep { Animation = "snap" });
            // This is a 1×1×1 trigger centred on the trap, covering x 4.5 to 5.5. It reaches the
            // viking's hitbox only when the viking stands on the trap.
            var zone = trap.gameObject.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(1, 1, 1);
            var bite = trap.gameObject.AddComponent<AOEOnEvent>();
            bite.Skeleton = trap.SpineSkeletonAnimation;
            bite.EventName = "bite";
            bite.Owner = trap;
            // A 1.5 unit radius bite reaches anything hostile standing on the trap.
            bite.Radius = 1.5f;
            viking = MakeActor("Viking", CreatureType.Viking, 2);
            // A kinematic rigidbody lets the teleported viking register trigger contacts without
            // being pushed by physics.
            viking.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        });
        // From x 2 the viking is 3 units from the trap, out of reach of both the zone and the
        // bite, so nothing should happen.
        Host.Run(0.5f);
        Assert.Equal(ActorState.Patrolling, trap.ActorState);
        Assert.Equal(100, viking.LifeBrain.hp);

        // Moving the viking onto the trap starts the snap. The bite lands 0.1 s into the 0.4 s
        // animation.
        viking.transform.position = new Vector3(5, 0, 0);
        Host.Run(0.5f);
        Assert.True(viking.LifeBrain.hp < 100);
        // The bite does not hurt the trap that owns it.
        Assert.Equal(50, trap.LifeBrain.hp);

        // the snap over, the trap re-arms and bites the next viking who steps on it
        viking.transform.position = new Vector3(20, 0, 0);
        Host.Run(0.5f);
        Assert.Equal(ActorState.Patrolling, trap.ActorState);
        // The current hp is the baseline for proving that the re-armed trap bites again.
        int hp = viking.LifeBrain.hp;
        viking.transform.position = new Vector3(5, 0, 0);
        Host.Run(0.5f);
        Assert.True(viking.LifeBrain.hp < hp);
    }

    // The small helpers - a nested prefab expands under itself, a text takes the language's font and follows a button's
    // interactable with its colour, a viking's hair is recoloured, the best score shows, a projector scales, forces push.
    [Fact]
    public void SmallHelpersDoWhatTheirNamesSay()
    {
        Host.Reset();
        // The best score is stored before the scene is built, so bestScoreShow can read it when it
        // starts.
        PlayerPrefs.SetInt("HighScore", 1234);
        var lamp = Host.Prefab("Lamp", typeof(SpriteRenderer));
        Font english = new Font(), polish = new Font();
        Fenlemex.NestedPrefab nested = null;
        UnityEngine.UI.Button button = null;
        UnityEngine.UI.Text label = null, score = null;
        SkeletonAnimation viking = null;
        AOEProjector projector = null;
        Host.Build(() =>
        {
            var dictionary = LocalizationDictionary.I;
            // The "en" entry is added first, and the label is expected to start in its font.
            dictionary.Languages.Add(new DFV.Localization.LanguageData { code = "en", font = english });
            dictionary.Languages.Add(new DFV.Localization.LanguageData { code = "pl", font = polish });
            nested = new GameObject("LampSpot").AddComponent<Fenlemex.NestedPrefab>();
            nested.Prefab = lamp;
            button = new GameObject("Play").AddComponent<UnityEngine.UI.Button>();
            label = new GameObject("Label").AddComponent<UnityEngine.UI.Text>();
            label.transform.SetParent(button.transform, false);
            label.color = Color.white;
            label.gameObject.AddComponent<RuntimeLocalizeFont>();
            // Gray is the colour the label should take while the button is not interactable.
            // White, set above, should come back when it is.
            label.gameObject.AddComponent<TextColorOnInteractable>().color = Color.gray;
            score = new GameObject("Best").AddComponent<UnityEngine.UI.Text>();
            score.gameObject.AddComponent<bestScoreShow>();
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // The skeleton data gets a "hair" slot for OverwriteVikingColor to recolour.
            data.GetSkeletonData(true).AddSlot("hair");
            viking = new GameObject("Viking").AddComponent<SkeletonAnimation>();
            viking.skeletonDataAsset = data;
            viking.gameObject.AddComponent<OverwriteVikingColor>().color = Color.red;
            projector = new GameObject("Ring").AddComponent<AOEProjector>();
            projector.Projector = projector.gameObject.AddComponent<Projector>();
            // With Size 2 and a uniform scale of 3, the expected orthographic size is 2 × 3 = 6.
            projector.Size = 2;
            projector.transform.localScale = new Vector3(3, 3, 3);
        });
        Host.Run(0.2f);

        Assert.Same(nested.transform, nested.Instance.transform.parent);
        Assert.Same(english, label.font);
        // The language switch changes the font at once, with no step in between.
        LocalizationDictionary.I.ChangeLanguage("pl");
        Assert.Same(polish, label.font);
        button.interactable = false;
        // The colour change is only checked after a step, so it happens during the frame update.
        Host.Step(0.02f);
        Assert.Equal(Color.gray, label.color);
        button.interactable = true;
        Host.Step(0.02f);
        Assert.Equal(Color.white, label.color);
        Assert.Equal("1234", score.text);
        Assert.Equal(Color.red, viking.Skeleton.FindSlot("hair").GetColor());
        Assert.Equal(6f, projector.Projector.orthographicSize);

        // A new Rigidbody has a mass of 1, so an impulse of 2 along +x should give a velocity of
        // 2/1 = 2.
        var body = new GameObject("Crate").AddComponent<Rigidbody>();
        var forces = ScriptableObject.CreateInstance<PhysicsForceData>();
        forces.ImpulseForce = 2;
        forces.ApplyForces(body, Vector3.right);
        // The velocity is compared to three decimal places, straight after ApplyForces and without
        // any physics step.
        Assert.Equal(2f / body.mass, body.velocity.x, 3);
    }
}
