/*
 * Drives game components through the Host harness and checks that events reach the designer
 * actions and presentation hooks wired to them, reading the result from positions, animator states
 * or counters. Most tests call Host.Reset, create their objects inside Host.Build, and take one
 * Host.Step so the components start. They then raise the event and advance time with Host.Run
 * before asserting. The hub and filter tests call their components directly, with no frame at all.
 * SetRandomPositionAction with equal range ends, and TeleportAction with a fixed target, act as
 * visible markers: a moved x shows that an action ran.
 */
using System.Collections.Generic;
using Spine.Unity;
using TMPro;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using Xunit;

// Hub events, triggers -> designer actions; Spine events -> presentation; rules: one-time handlers, event filters.
[Collection("Host")]
public class EventTests
{
    /// <summary>
    /// Creates a new GameObject named name and adds T to it. When a parent is given, the object
    /// goes under it through SetParent's default, which keeps the world position, so a child made
    /// here stays at the world origin. With a null parent the object sits at the scene root.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    [Fact]
    public void TimerCountdownRunsOnlyTheActionsOfTheChosenEvent()
    {
        Host.Reset();
        // The singleton is cleared by hand before the new timer is built, so a timer left by an
        // earlier test is not what OnScreenTimer.Instance points at.
        OnScreenTimer.Instance = null;
        OnScreenTimer timer = null;
        SetRandomPositionAction onGo = null, onSecs10 = null;
        Host.Build(() =>
        {
            timer = Child<OnScreenTimer>(null, "Timer");
            timer.timerLabel = Child<TextMeshProUGUI>(timer.gameObject, "Label");
            // Each pair is an event and the x its action sets. Because the Range ends are equal,
            // the random position is fixed: Go puts its marker at 3 and Secs10 puts its marker at
            // 7.
            foreach (var (ev, x) in new[] { (OnScreenTimerEvents.Go, 3f), (OnScreenTimerEvents.Secs10, 7f) })
            {
                var handler = Child<ActionOnScreenTimerEvent>(timer.gameObject, "On" + ev);
                handler.Event = ev;
                var action = Child<SetRandomPositionAction>(null, "Move" + ev);
                action.useX = true;
                action.rangeX = new Range(x, x);
                handler.Actions = new List<EventAction> { action };
                // Kept so the asserts can tell which event's action ran.
                if (ev == OnScreenTimerEvents.Go) onGo = action; else onSecs10 = action;
            }
        });
        // One frame lets the new components start before the timer is used.
        Host.Step();

        timer.StartTimer(12f);
        // Of the 12 s countdown, 2.5 s leaves 9.5 s. Secs10 must therefore have fired and moved
        // its marker to x 7, while Go's marker is still at the origin. Ten more seconds take the
        // countdown past its end, and Go's action sets x to 3.
        Host.Run(2.5f);
        Assert.Equal(7f, onSecs10.transform.position.x);
        Assert.Equal(0f, onGo.transform.position.x);

        Host.Run(10f);
        Assert.Equal(3f, onGo.transform.position.x);
    }

    [Fact]
    public void SpineAnimationEventsDrivePresentation()
    {
        Host.Reset();
        SkeletonAnimation skeleton = null;
        Animator animator = null;
        Host.Build(() =>
        {
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // The attack animation lasts 1 s and carries one event, swing, at 0.5 s. The handler
            // below plays the Slash state on the Trail animator when that event arrives.
            data.AddAnimation("attack", 1f, (0.5f, "swing"));
            skeleton = Child<SkeletonAnimation>(null, "Viking");
            skeleton.skeletonDataAsset = data;
            animator = Child<Animator>(skeleton.gameObject, "Trail");
            // Idle is the default state, so it is what the animator shows until the handler acts.
            var controller = new RuntimeAnimatorController { defaultState = "Idle" };
            controller.states.Add(new RuntimeAnimatorController.State { name = "Idle" });
            controller.states.Add(new RuntimeAnimatorController.State { name = "Slash" });
            animator.runtimeAnimatorController = controller;
            var toAnimator = Child<UnityAnimationOnSpineEvent>(skeleton.gameObject, "OnSwing");
            toAnimator.Skeleton = skeleton;
            toAnimator.EventName = "swing";
            toAnimator.Animator = animator;
            toAnimator.AnimatorBlockToPlay = "Slash";
        });
        Host.Step();

        skeleton.state.SetAnimation(0, "attack", false);
        // At 0.3 s into the animation the swing event is still ahead, so the animator stays in
        // Idle. After 0.4 s more the animation is at 0.7 s, past the event at 0.5 s, and the
        // animator must be in Slash.
        Host.Run(0.3f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

        Host.Run(0.4f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Slash"));
    }

    [Fact]
    public void OneTimeHandlerRunsOnceWhileAPlainOneKeepsRunning()
    {
        // No Host is involved: the hub is a plain object invoked directly, with a null sender.
        var hub = new EventHub<OnScreenTimer, EventHubArgument<OnScreenTimerEvents>, OnScreenTimerEvents>();
        int plain = 0, once = 0;
        hub.Add((s, a) => plain++);
        // The AddOneTime handler is expected to run on the first Invoke only, while the Add
        // handler runs on every Invoke, so two invokes give counts of 2 and 1.
        hub.AddOneTime((s, a) => once++);

        hub.Invoke(null, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Go));
        hub.Invoke(null, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Go));

        Assert.Equal(2, plain);
        Assert.Equal(1, once);
    }

    // One Spine event shakes the camera, bursts particles, plays a sound and runs the designer's actions.
    [Fact]
    public void SpineEventShakesBurstsSoundsAndActs()
    {
        Host.Reset();
        SkeletonAnimation skeleton = null;
        ProCamera2DShake shake = null;
        ParticleSystem particles = null;
        SoundEffect sound = null;
        SetRandomPositionAction action = null;
        Host.Build(() =>
        {
            var cam = Child<Camera>(null, "Camera");
            // Tagged MainCamera so that it serves as the scene's main camera. The shake component
            // on it records each requested preset name in ShakesRequested, which the asserts read.
            cam.tag = "MainCamera";
            shake = cam.gameObject.AddComponent<ProCamera2DShake>();
            var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            data.AddAnimation("attack", 1f, (0.5f, "hit"));
            skeleton = Child<SkeletonAnimation>(null, "Viking");
            skeleton.skeletonDataAsset = data;
            var shaker = Child<ScreenShakeOnEvent>(skeleton.gameObject, "Shake");
            (shaker.Skeleton, shaker.EventName, shaker.shakePresetName) = (skeleton, "hit", "Heavy");
            var burst = Child<ParticleBurstOnEvent>(skeleton.gameObject, "Burst");
            particles = Child<ParticleSystem>(burst.gameObject, "Sparks");
            var emission = particles.emission;
            // Continuous emission is switched off, so every live particle counted later comes from
            // the burst of 10 spread over 0.2 s.
            emission.enabled = false;
            (burst.Skeleton, burst.EventName, burst.ParticleSystem, burst.ParticleCount, burst.Duration) = (skeleton, "hit", particles, 10, 0.2f);
            var sounds = Child<SoundOnEvent>(skeleton.gameObject, "Sound");
            (sounds.Skeleton, sounds.EventName, sounds.Sounds) = (skeleton, "hit", new List<SoundEffect>());
            // The SoundEffect is a child of the SoundOnEvent object, and the Sounds list given to
            // that handler is empty. The test still expects this child's Source to be playing
            // after the hit.
            sound = Child<SoundEffect>(sounds.gameObject, "Clang");
            // A 1 s clip outlasts the 0.7 s covered by the test, so the source is still playing at
            // the last check.
            sound.Clip = new AudioClip { length = 1f };
            var onHit = Child<ActionOnSpineEvent>(skeleton.gameObject, "Act");
            action = Child<SetRandomPositionAction>(null, "Move");
            (action.useX, action.rangeX) = (true, new Range(4f, 4f));
            (onHit.Skeleton, onHit.EventName, onHit.Actions) = (skeleton, "hit", new List<EventAction> { action });
        });
        Host.Step();

        skeleton.state.SetAnimation(0, "attack", false);
        // At 0.3 s the hit event at 0.5 s has not happened yet, so no shake has been requested and
        // no sound is playing.
        Host.Run(0.3f);
        Assert.Empty(shake.ShakesRequested);
        Assert.False(sound.Source.isPlaying);

        // At 0.7 s each handler has reacted once: one Heavy shake, 9 or 10 live particles, the
        // sound playing, and the action's marker at x 4.
        Host.Run(0.4f);
        Assert.Equal(new[] { "Heavy" }, shake.ShakesRequested);
        Assert.InRange(particles.particleCount, 9, 10);
        Assert.True(sound.Source.isPlaying);
        Assert.Equal(4f, action.transform.position.x);
    }

    /// <summary>
    /// Builds a root-level ActorBrain of the given type; the tests raise events through its
    /// EventHub.
    /// </summary>
    static ActorBrain Actor(string name, ActorType type)
    {
        var actor = Child<ActorBrain>(null, name);
        actor.ActorType = type;
        return actor;
    }

    // An enemy's hub event, relayed by the global actors hub, runs the filtered handler's teleport on that enemy only.
    [Fact]
    public void GlobalActorEventRunsTheFilteredHandlersActions()
    {
        Host.Reset();
        ActorBrain enemy = null, viking = null;
        Host.Build(() =>
        {
            // The resolver and the global actors hub are the relay that a handler with
            // ListenToAllActors relies on to hear each actor's hub.
            Child<GlobalEventHubResolver>(null, "Resolver");
            Child<GlobalActorEventsHub>(null, "AllActors");
            enemy = Actor("Enemy", ActorType.Enemy);
            viking = Actor("Viking", ActorType.Viking);
            var handler = Child<ActionOnActorEvent>(null, "OnDeath");
            (handler.ListenToAllActors, handler.Event) = (true, ActorEvents.EnemyDeath);
            // The filter added to the handler's object limits it to actors of type Enemy.
            handler.gameObject.AddComponent<ActorEventFilter>().TypeRequired = ActorType.Enemy;
            var teleport = Child<TeleportAction>(null, "ToGrave");
            teleport.TargetPosition = new Vector3(5, 0, 0);
            handler.Actions = new List<EventAction> { teleport };
        });
        Host.Step();

        // These are two near misses, and neither actor moves. The viking raises the right event
        // but fails the Enemy type filter, and the enemy passes the filter but raises LevelUp,
        // which is not the handled event.
        viking.EventHub.Invoke(viking, new ActorEventsArgs(ActorEvents.EnemyDeath));
        enemy.EventHub.Invoke(enemy, new ActorEventsArgs(ActorEvents.LevelUp));
        Assert.Equal(Vector3.zero, viking.transform.position);
        Assert.Equal(Vector3.zero, enemy.transform.position);

        // Only the enemy's EnemyDeath passes both checks. The teleport then lands on the enemy
        // that raised the event, at x 5.
        enemy.EventHub.Invoke(enemy, new ActorEventsArgs(ActorEvents.EnemyDeath));
        Assert.Equal(new Vector3(5, 0, 0), enemy.transform.position);
    }

    // Rule: the actor filter matches by type flags (none = any) and, when required, by whether a player possesses the actor.
    [Fact]
    public void ActorFilterMatchesTypeFlagsAndPossession()
    {
        Host.Reset();
        // The filter is called directly through IsMatch, so no frame is needed.
        var filter = new GameObject("Filter").AddComponent<ActorEventFilter>();
        var berserker = Actor("Berserker", ActorType.Berserker);
        var enemy = Actor("Enemy", ActorType.Enemy);
        var args = new ActorEventsArgs(ActorEvents.Running);

        // TypeRequired is a flags value: Viking | Berserker matches the Berserker and rejects the
        // Enemy.
        filter.TypeRequired = ActorType.Viking | ActorType.Berserker;
        Assert.True(filter.IsMatch(berserker, args));
        Assert.False(filter.IsMatch(enemy, args));

        // None matches every type. Giving the Berserker a Player then makes it fail under the
        // default settings. Once IsPossessed is set, only a possessed actor passes, so the
        // unpossessed Enemy fails. With RequirePossessed off, possession is ignored again and the
        // Enemy passes.
        filter.TypeRequired = ActorType.None;
        Assert.True(filter.IsMatch(enemy, args));
        berserker.Player = new GameObject("P1").AddComponent<VikingPlayer>();
        Assert.False(filter.IsMatch(berserker, args));
        filter.IsPossessed = true;
        Assert.True(filter.IsMatch(berserker, args));
        Assert.False(filter.IsMatch(enemy, args));
        filter.RequirePossessed = false;
        Assert.True(filter.IsMatch(enemy, args));
    }

    // A trigger zone runs its actions (here: back to the start) when a viking's hit box (layer 23) is inside, not for an enemy.
    [Fact]
    public void TriggerZoneRunsActionsForTheChosenActorType()
    {
        Host.Reset();
        ActorBrain viking = null, enemy = null;
        Host.Build(() =>
        {
            // ActionOnTriggerEnter already carries a BoxCollider, since GetComponent finds one the
            // test never adds. That collider is made a trigger, and the zone answers only to
            // Vikings.
            var zone = Child<ActionOnTriggerEnter>(null, "Pit");
            zone.transform.position = new Vector3(10, 0, 0);
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.ActorType = ActorType.Viking;
            var back = Child<TeleportAction>(null, "BackToStart");
            back.TargetPosition = new Vector3(1, 0, 0);
            zone.Actions.Add(back);
            viking = Actor("Viking", ActorType.Viking);
            enemy = Actor("Enemy", ActorType.Enemy);
            foreach (var actor in new[] { viking, enemy })
            {
                // The kinematic rigidbodies let Unity report trigger contacts while the test moves
                // the actors by hand.
                actor.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            }
            // The enemy's collider sits on its own body rather than on a HitBox-layer child, and
            // its type is Enemy, so it must not set the zone off.
            enemy.gameObject.AddComponent<BoxCollider>();
            var hitBox = Child<HitBox>(viking.gameObject, "HitBox");
            hitBox.gameObject.AddComponent<BoxCollider>();
            // The zone sees the viking only through this child: its collider is on the HitBox
            // layer, and HitBox.Actor points back to the viking.
            hitBox.gameObject.layer = (int)CollisionLayer.HitBox;
            hitBox.Actor = viking;
        });
        Host.Step();

        // The enemy stands at the zone's centre, x 10, and the viking stands outside the zone at x
        // 8. After 0.1 s neither one has been sent to x 1.
        enemy.transform.position = new Vector3(10, 0, 0);
        viking.transform.position = new Vector3(8, 0, 0);
        Host.Run(0.1f);
        Assert.Equal(new Vector3(10, 0, 0), enemy.transform.position);
        Assert.Equal(new Vector3(8, 0, 0), viking.transform.position);

        // Done twice: after the first teleport the viking re-enters at 10.5 and is sent to x 1
        // again, so the zone acts on every entry, not only the first.
        for (int i = 0; i < 2; i++)
        {
            viking.transform.position = new Vector3(10.5f, 0, 0);
            Host.Run(0.1f);
            Assert.Equal(new Vector3(1, 0, 0), viking.transform.position);
        }
    }

    // Designer actions do their work when invoked: a delayed spawn at an offset, a local move, a story status saved to the profile.
    [Fact]
    public void DesignerActionsSpawnMoveAndSetStoryStatus()
    {
        Host.Reset();
        SpawnObjectAction spawn = null;
        SetRandomLocalPositionAction move = null;
        SetStoryStatusAction story = null;
        Host.Build(() =>
        {
            // The profile manager has to exist before SetStoryStatusAction runs, because the
            // assert reads the status from GameProfileManager.Instance.
            Child<GameProfileManager>(null, "Profiles");
            spawn = Child<SpawnObjectAction>(null, "SpawnCrate");
            spawn.transform.position = new Vector3(3, 0, 0);
            (spawn.Prefab, spawn.Offset, spawn.NewDelay) = (Host.Prefab("Crate"), new Vector3(0, 2, 0), 0.5f);
            // The marker is parented to the spawn object at (3,0,0) through the default SetParent,
            // which keeps its world origin, so its local x is -3. Setting only local z to -1 then
            // puts it at world (0,0,-1).
            move = Child<SetRandomLocalPositionAction>(spawn.gameObject, "Marker");
            (move.useZ, move.RangeZ) = (true, new Range(-1f, -1f));
            story = Child<SetStoryStatusAction>(null, "MetDwarf");
            story.StoryStatus = "Met_DwarfGlory";
        });
        Host.Step();

        // Each action is invoked directly with empty arguments rather than through an event.
        foreach (var action in new EventAction[] { spawn, move, story })
        {
            action.Invoke(new EventActionArgs());
        }
        Assert.Equal(new Vector3(0, 0, -1), move.transform.position);
        Assert.True(GameProfileManager.Instance.gameProfile.StoryStatusExists("Met_DwarfGlory"));
        // The spawn waits its 0.5 s NewDelay, so no clone exists yet. After 0.6 s a clone stands
        // at the spawn's position plus Offset: (3,0,0) + (0,2,0) = (3,2,0).
        Assert.Null(GameObject.Find("Crate(Clone)"));

        Host.Run(0.6f);
        Assert.Equal(new Vector3(3, 2, 0), GameObject.Find("Crate(Clone)").transform.position);
    }
}
