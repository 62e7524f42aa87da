/*
 * Each test builds a Behavior Designer tree around one or more Rewired tasks, ticks it one frame
 * at a time through Host, and checks the root's TaskStatus and the shared variables the tasks
 * wrote. All state the tasks read (players, actions, controllers, element maps, button and axis
 * values) is set directly on ReInput between ticks. Each test starts with Host.Reset and
 * ReInput.Reset so ids and counts begin from a known set. Tree creates the component, Tick
 * restarts and steps it once, and Shared makes named tree-level variables that the test reads back
 * with GetVariable.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Rewired;
using Rewired.Integration.BehaviorDesigner;
using UnityEngine;
using Xunit;

// The game's Rewired tasks in a Behavior Designer tree read buttons, axes, players, controllers and element maps from ReInput.
[Collection("Host")]
public class RewiredTasksTests
{
    static BehaviorTree Tree(Task root)
    {
        BehaviorTree tree = null;
        // The component is created inside the callback given to Host.Build and captured into the
        // local that Tree returns.
        Host.Build(() => { tree = new GameObject("ai").AddComponent<BehaviorTree>(); tree.RootTask = root; });
        return tree;
    }

    // Runs the tree once more (it stops when its root completes) and returns how the root ended.
    static TaskStatus Tick(BehaviorTree tree)
    {
        tree.EnableBehavior();
        // A single step per tick means "just pressed" and "just released" tasks see exactly one
        // frame of change between consecutive ticks.
        Host.Step();
        return tree.ExecutionStatus;
    }

    /// <summary>
    /// Name plus IsShared make a task's storeValue write to the tree-level variable of that name,
    /// which is how the asserts read results back.
    /// </summary>
    static T Shared<T>(string name) where T : SharedVariable, new() { return new T { Name = name, IsShared = true }; }

    /// <summary>
    /// Sequence succeeds only if every child succeeds in order and fails at the first child that
    /// fails, so each Seq below is an AND of its conditions.
    /// </summary>
    static Sequence Seq(params Task[] children) { return new Sequence { Children = new List<Task>(children) }; }

    [Fact]
    public void ButtonConditionsFollowHeldJustPressedAndReleased()
    {
        Host.Reset();
        ReInput.Reset();
        ReInput.players.AddPlayer("P0");
        // Two players are needed so the press on player 0 below can show that the tasks read only
        // playerId 1.
        var p1 = ReInput.players.AddPlayer("P1");
        ReInput.mapping.AddAction("Attack");
        var pressed = Seq(new RewiredPlayerButtonHeld { playerId = 1, actionName = "Attack" },
            new RewiredPlayerButtonJustPressed { playerId = 1, actionName = "Attack" });
        var tree = Tree(pressed);

        // No button is set yet, so the sequence fails at the Held check.
        Assert.Equal(TaskStatus.Failure, Tick(tree));
        ReInput.players.GetPlayer(0).SetButton("Attack", true);
        Assert.Equal(TaskStatus.Failure, Tick(tree));   // another player's button
        p1.SetButton("Attack", true);
        Assert.Equal(TaskStatus.Success, Tick(tree));   // held and pressed this frame
        // Held still succeeds here; the sequence now fails at JustPressed.
        Assert.Equal(TaskStatus.Failure, Tick(tree));   // still held, no longer just pressed

        tree.RootTask = new RewiredPlayerButtonJustReleased { playerId = 1, actionName = "Attack" };
        // The button is still held, so JustReleased fails.
        Assert.Equal(TaskStatus.Failure, Tick(tree));
        p1.SetButton("Attack", false);
        Assert.Equal(TaskStatus.Success, Tick(tree));
        // The release happened on the previous tick only.
        Assert.Equal(TaskStatus.Failure, Tick(tree));

        tree.RootTask = new RewiredPlayerButtonHeld { playerId = 1, actionName = "NoSuchAction" };
        // An action name that was never added makes the task fail rather than succeed.
        Assert.Equal(TaskStatus.Failure, Tick(tree));
    }

    [Fact]
    public void AxisComparesFollowTheAxisValue()
    {
        Host.Reset();
        ReInput.Reset();
        var player = ReInput.players.AddPlayer("P0");
        ReInput.mapping.AddAction("Move", InputActionType.Axis);
        // The pair succeeds only on the frame |Move| rises above 0.5 from at or below 0.5. With
        // -0.8: current 0.8 > 0.5 and previous 0 <= 0.5, so Success; on the next tick previous is
        // 0.8, so Failure.
        var tree = Tree(Seq(
            new RewiredPlayerCompareAxis { actionName = "Move", operation = CompareOperation.GreaterThan, compareToValue = 0.5f, useAbsValues = true },
            new RewiredPlayerCompareAxisPrev { actionName = "Move", operation = CompareOperation.LessThanOrEqualTo, compareToValue = 0.5f, useAbsValues = true }));

        Assert.Equal(TaskStatus.Failure, Tick(tree));
        player.SetAxis("Move", -0.8f);
        Assert.Equal(TaskStatus.Success, Tick(tree));   // |axis| crossed 0.5 this frame
        Assert.Equal(TaskStatus.Failure, Tick(tree));   // previous value is past 0.5 too
        player.SetAxis("Move", 0.3f);
        // |0.3| is not above 0.5, so the first compare fails.
        Assert.Equal(TaskStatus.Failure, Tick(tree));

        // The raw compare uses the signed value without useAbsValues, matching 0.3 exactly.
        tree.RootTask = new RewiredPlayerCompareAxisRaw { actionName = "Move", operation = CompareOperation.EqualTo, compareToValue = 0.3f };
        Assert.Equal(TaskStatus.Success, Tick(tree));
    }

    [Fact]
    public void ListingsAndCountsMatchReInput()
    {
        Host.Reset();
        ReInput.Reset();
        var p0 = ReInput.players.AddPlayer("P0");
        var p1 = ReInput.players.AddPlayer("P1");
        var pad = ReInput.controllers.AddJoystick("Pad");   // auto-assigned to P0
        ReInput.controllers.CreateCustomController("Touch", 2, 4);
        var tree = Tree(Seq(
            new RewiredGetPlayers { storeValue = Shared<SharedRewiredObjectList>("players") },
            new RewiredGetPlayerCount { storeValue = Shared<SharedInt>("playerCount") },
            new RewiredGetAllPlayersCount { storeValue = Shared<SharedInt>("allPlayerCount") },
            new RewiredGetJoysticks { storeValue = Shared<SharedRewiredObjectList>("joysticks") },
            new RewiredGetCustomControllerCount { storeValue = Shared<SharedInt>("customCount") },
            new RewiredIsControllerAssignedToPlayer { controllerId = pad.id, playerId = 1, storeValue = Shared<SharedBool>("padOnP1") }));

        // The tree runs only getters, so the Sequence succeeds and every storeValue is filled in
        // the same tick.
        Assert.Equal(TaskStatus.Success, Tick(tree));
        Assert.Equal(new object[] { p0, p1 }, (List<object>)tree.GetVariable("players").GetValue());
        Assert.Equal(2, tree.GetVariable("playerCount").GetValue());
        // The all-players count is one more than the two players AddPlayer made.
        Assert.Equal(3, tree.GetVariable("allPlayerCount").GetValue());
        Assert.Equal(new object[] { pad }, (List<object>)tree.GetVariable("joysticks").GetValue());
        Assert.Equal(1, tree.GetVariable("customCount").GetValue());
        // The pad went to P0 when it was added, so it is not on P1.
        Assert.Equal(false, tree.GetVariable("padOnP1").GetValue());

        p1.controllers.AddController(pad, true);
        // Ticking again reruns every getter, so the stored bool reflects the assignment made
        // between ticks.
        Assert.Equal(TaskStatus.Success, Tick(tree));
        Assert.Equal(true, tree.GetVariable("padOnP1").GetValue());
    }

    [Fact]
    public void ElementMapGettersReadAndSettersChangeTheMap()
    {
        Host.Reset();
        ReInput.Reset();
        var player = ReInput.players.AddPlayer("P0");
        var pad = ReInput.controllers.AddJoystick("Pad");
        var move = ReInput.mapping.AddAction("Move", InputActionType.Axis);
        var aem = player.controllers.maps.AddMap(pad, "Gameplay")
            .CreateElementMap(move.id, Pole.Positive, 1, ControllerElementType.Axis, AxisRange.Positive);
        // Tasks can address a map by actionElementMapId or by a RewiredObject wrapping it; the
        // sequence mixes both to show they reach the same map.
        var held = new SharedRewiredObject { Value = new RewiredObject(aem) };
        // Order matters: the first GetInvert runs before SetInvert and stores false, the second
        // runs after and stores true.
        var tree = Tree(Seq(
            new RewiredActionElementMapGetInvert { actionElementMapId = aem.id, storeValue = Shared<SharedBool>("invertBefore") },
            new RewiredActionElementMapSetInvert { actionElementMapId = aem.id, value = true },
            new RewiredActionElementMapGetInvert { actionElementMap = held, storeValue = Shared<SharedBool>("invertAfter") },
            new RewiredActionElementMapGetElementIdentifierName { actionElementMap = held, storeValue = Shared<SharedString>("name") },
            new RewiredActionElementMapGetAxisRange { actionElementMapId = aem.id, storeValue = Shared<SharedInt>("range") },
            new RewiredActionElementMapSetEnabled { actionElementMap = held, value = false }));

        Assert.Equal(TaskStatus.Success, Tick(tree));
        Assert.Equal(false, tree.GetVariable("invertBefore").GetValue());
        Assert.Equal(true, tree.GetVariable("invertAfter").GetValue());
        Assert.True(aem.invert);
        Assert.False(aem.enabled);
        Assert.Equal("Axis 1 +", tree.GetVariable("name").GetValue());
        // The axis range is stored as the int value of AxisRange.
        Assert.Equal((int)AxisRange.Positive, tree.GetVariable("range").GetValue());

        // Id -1 names no element map, and with no storeValue set, the task fails.
        tree.RootTask = new RewiredActionElementMapGetInvert { actionElementMapId = -1 };
        Assert.Equal(TaskStatus.Failure, Tick(tree));   // no such element map
    }
}
