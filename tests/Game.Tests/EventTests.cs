using System.Collections.Generic;
using Spine.Unity;
using TMPro;
using UnityEngine;
using Xunit;

// J23 hub events -> designer actions; rules: one-time handlers, event filters.
[Collection("Host")]
public class EventTests
{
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
        OnScreenTimer.Instance = null;
        OnScreenTimer timer = null;
        SetRandomPositionAction onGo = null, onSecs10 = null;
        Host.Build(() =>
        {
            timer = Child<OnScreenTimer>(null, "Timer");
            timer.timerLabel = Child<TextMeshProUGUI>(timer.gameObject, "Label");
            foreach (var (ev, x) in new[] { (OnScreenTimerEvents.Go, 3f), (OnScreenTimerEvents.Secs10, 7f) })
            {
                var handler = Child<ActionOnScreenTimerEvent>(timer.gameObject, "On" + ev);
                handler.Event = ev;
                var action = Child<SetRandomPositionAction>(null, "Move" + ev);
                action.useX = true;
                action.rangeX = new Range(x, x);
                handler.Actions = new List<EventAction> { action };
                if (ev == OnScreenTimerEvents.Go) onGo = action; else onSecs10 = action;
            }
        });
        Host.Step();

        timer.StartTimer(12f);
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
            data.AddAnimation("attack", 1f, (0.5f, "swing"));
            skeleton = Child<SkeletonAnimation>(null, "Viking");
            skeleton.skeletonDataAsset = data;
            animator = Child<Animator>(skeleton.gameObject, "Trail");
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
        Host.Run(0.3f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

        Host.Run(0.4f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Slash"));
    }

    [Fact]
    public void OneTimeHandlerRunsOnceWhileAPlainOneKeepsRunning()
    {
        var hub = new EventHub<OnScreenTimer, EventHubArgument<OnScreenTimerEvents>, OnScreenTimerEvents>();
        int plain = 0, once = 0;
        hub.Add((s, a) => plain++);
        hub.AddOneTime((s, a) => once++);

        hub.Invoke(null, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Go));
        hub.Invoke(null, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Go));

        Assert.Equal(2, plain);
        Assert.Equal(1, once);
    }
}
