/*
 * Plays the game's start scenes in the test process and drives them by input. Boot resets players
 * and menus, redirects Console output into _log, registers and boots the scenes, and makes a
 * Narrator on the same writer and a Pilot built on that Narrator. Run advances frames of
 * Host.DefaultFrame up to a time budget, ticking the Pilot and an optional per-frame action before
 * each step and the Narrator after it, and stops early once a predicate holds. Tests press Rewired
 * buttons and UI Buttons directly, then check game objects and, in one test, the log for
 * exceptions.
 */
using System;
using System.IO;
using System.Linq;
using MainMenuUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The start's scenes as the game joins them, played in this process: the Pilot presses through the menu into Level_01.
[Collection("Host")]
public class StartScenesTests
{
    readonly StringWriter _log = new StringWriter();
    Pilot _pilot;
    Narrator _narrator;

    void Boot()
    {
        PlayersAndMenusTests.Fresh();
        // Capturing Console output lets a test search it for "Exception" after the game has run.
        Console.SetOut(_log);
        Scenes.Register();
        _narrator = new Narrator(_log);
        _pilot = new Pilot(_narrator);
        // Scenes.Register runs first so Boot can load the registered scenes.
        Host.Build(Scenes.Boot);
    }

    bool Run(float seconds, Func<bool> until = null, bool pilot = false, Action each = null)
    {
        // t counts simulated seconds, not wall time; until is checked only after each step, and
        // false is returned if it never holds within the budget.
        for (float t = 0; t < seconds; t += Host.DefaultFrame)
        {
            // The Pilot and the per-frame action run before the step so their input is seen in
            // that frame.
            if (pilot) _pilot.Tick();
            each?.Invoke();
            Host.Step();
            _narrator.Tick();
            if (until != null && until()) return true;
        }
        return false;
    }

    static VikingPlayer Player(int i) { return GameplayPlayersManager.Instance.VikingPlayers[i]; }

    // Possessing, Defend starts the viking poll; ten clicks on a choice bring that kind of viking into the level.
    [Fact]
    public void ViewerPollBringsEachVikingKindIntoTheLevel()
    {
        Boot();
        // The Pilot presses through the menu until the first viking player has possessed
        // something, within 20 simulated seconds.
        Assert.True(Run(20, () => GameplayPlayersManager.Instance != null && GameplayPlayersManager.Instance.VikingPlayers.Count > 0 && Player(0).Possessed != null, pilot: true));
        var input = Player(0)._player.InputPlayer;
        foreach (var (choice, type) in new[] { (0, VikingTypes.Archer), (1, VikingTypes.Warrior), (2, VikingTypes.Berserker) })
        {
            // Counting first means the later wait needs a new viking of this type, whatever number
            // were already there.
            int before = UnityEngine.Object.FindObjectsOfType<VikingBrain>().Count(v => v.VikingType == type);
            // A press held 0.05 s then cleared opens the poll.
            input.SetButton("Defend", true);
            Run(0.05f);
            input.ClearInput();
            var button = GameGod.I.PollUI.PollChoices[choice];
            Assert.True(button.gameObject.activeInHierarchy);
            // All ten clicks land before any frame runs.
            for (int i = 0; i < 10; i++) button.Button.Press();
            Assert.True(Run(3, () => UnityEngine.Object.FindObjectsOfType<VikingBrain>().Count(v => v.VikingType == type) > before), type.ToString());
        }
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    // A second person joins; their valkyries show no resurrection hint while they live. One falls: beside her the
    // other sees the hint, and Interact ten times a second raises her within a few seconds.
    [Fact]
    public void FallenValkyrieIsRaisedByTenInteractsASecond()
    {
        Boot();
        var second = ReInput.players.AddPlayer("Player1");
        ReInput.controllers.AddJoystick("Gamepad 2");
        int frame = 0;
        // While the profiles panel is active, UISubmit alternates on and off each frame, so every
        // other frame is a fresh press for the second player.
        Assert.True(Run(20, () => GameplayPlayersManager.Instance != null && GameplayPlayersManager.Instance.VikingPlayers.Count > 1, true, () =>
        {
            var menu = UnityEngine.Object.FindObjectOfType<MainMenuButtonHandlers>();
            second.ClearInput();
            if (menu != null && menu.playerProfiles.activeInHierarchy) second.SetButton("UISubmit", frame++ % 2 == 0);
        }));
        var (raiser, fallen) = (Player(0), Player(1));
        Func<VikingPlayer, bool> hint = p => p.Valkyrie.PlayerRessurectionGui.Instance.GetComponent<ActorPlayersGui>().ressurectionHints.activeInHierarchy;
        // The check waits out ShortImmortalDuration plus 0.1 s, so it and the damage below come
        // after that window.
        Run(fallen.Valkyrie.Actor.ShortImmortalDuration + 0.1f);
        Assert.False(hint(raiser) || hint(fallen));

        fallen.Valkyrie.Actor.DoDamage(new DmgInfo { dmg = 100000, damageSource = raiser.Valkyrie.Actor });
        // The raiser is put 0.5 units from the fallen valkyrie so she counts as beside her.
        raiser.Valkyrie.Transform.position = fallen.Valkyrie.Transform.position + Vector3.right * 0.5f;
        Run(0.2f);
        Assert.True(!fallen.Valkyrie.IsAlive() && hint(fallen) && !hint(raiser));
        var input = raiser._player.InputPlayer;
        int presses = 0;
        // Interact is held on one frame in six; ++presses runs only when the modulo test is true,
        // so presses counts the frames the button was set.
        Assert.True(Run(5, () => fallen.Valkyrie.IsAlive(), each: () => input.SetButton("Interact", frame++ % 6 == 0 && ++presses > 0)));
        // The bounds confirm that raising takes a limited range of presses within the 5 s budget,
        // not a single one.
        Assert.InRange(presses, 20, 50);
        Assert.False(hint(fallen));
    }

    // Slot 2 holds a game. Selected, MainMenuDelete asks; No (selected, then pressed) closes the question and selects
    // slot 2 again; Yes deletes it and it shows empty. Moving to Back clears the slot labels.
    [Fact]
    public void DeleteQuestionAnswersForTheSelectedSlot()
    {
        Boot();
        MainMenuButtonHandlers menu = null;
        Assert.True(Run(2, () => (menu = UnityEngine.Object.FindObjectOfType<MainMenuButtonHandlers>()) != null && menu.newGame.IsInteractable()));
        var input = ReInput.players.GetPlayer(0);
        // select, press and button each run frames after acting so the menu can react before the
        // next step or assert.
        Action<GameObject> select = go => { EventSystem.current.SetSelectedGameObject(go); Run(0.1f); };
        Action<Button> press = button => { select(button.gameObject); button.Press(); Run(1f); };
        Action<string> button = name => { input.SetButton(name, true); Run(0.05f); input.ClearInput(); Run(0.2f); };
        var slot = menu.slots.slot2;
        // These steps start a game in slot 2, leave with MainMenuCancel and reopen the slot list,
        // where slot 2 should now be occupied.
        press(menu.newGame);
        press(slot.slotButton);
        press(menu.difficultyPanel.GetComponentInChildren<Button>());
        button("MainMenuCancel");
        press(menu.newGame);
        Assert.False(slot.isEmpty);

        select(slot.gameObject);
        button("MainMenuDelete");
        Assert.True(menu.deleteConfirmation.activeInHierarchy);
        press(menu.deleteConfirmation.transform.Find("No").GetComponent<Button>());
        Assert.False(menu.deleteConfirmation.activeInHierarchy);
        // Answering No puts the selection back on the slot that was asked about.
        Assert.Same(slot.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.False(slot.isEmpty);

        button("MainMenuDelete");
        press(menu.deleteConfirmation.transform.Find("Yes").GetComponent<Button>());
        Assert.True(slot.isEmpty);
        Assert.Equal("Empty", slot.progressLabel.text);

        select(slot.gameObject);
        // A selected slot fills the side labels; moving to Back must clear both.
        Assert.NotEqual("", menu.leftSlotLabel.text);
        select(menu.slots.backBtn.gameObject);
        Assert.Equal("", menu.leftSlotLabel.text + menu.rightSlotLabel.text);
    }
}
