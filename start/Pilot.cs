// The person at the controller: presses the menu's buttons through the UI stand-in and plays through Rewired player 0;
// in the level pauses once, then plays; presses Continue on the summary and submits on the rune board. With a mode to
// play (the Deathmatch or Challenge button), a second person joins on Rewired player 1 and they fight each other, unless
// the first plays alone.
using System.Linq;
using MainMenuUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Tick chooses one screen in a fixed order of priority and acts on it. Most branches then set
/// _waitUntil, which holds the next step back.
/// </summary>
public class Pilot
{
    readonly Narrator _narrator;
    readonly Player _input;
    /// <summary>
    /// One or two Rewired players; the second exists only with a mode and not alone.
    /// </summary>
    readonly Player[] _inputs;
    readonly string _mode;
    /// <summary>
    /// An unscaled time, so the waits still run out while the game is paused.
    /// </summary>
    float _waitUntil;
    /// <summary>
    /// _paused makes Pause happen once per run. _readSummary is set on the first tick a summary is
    /// seen, so Continue comes only on a later tick.
    /// </summary>
    bool _paused, _readSummary;

    public Pilot(Narrator narrator, string mode = null, bool alone = false)
    {
        _narrator = narrator;
        _mode = mode;
        // Each ActionId value is registered as an action with its number and member name.
        foreach (ActionId id in System.Enum.GetValues(typeof(ActionId))) ReInput.mapping.AddAction((int)id, id.ToString());
        _input = ReInput.players.AddPlayer("Player0");
        ReInput.controllers.AddJoystick("Gamepad 1");
        _inputs = new[] { _input };
        if (mode == null || alone) return;
        _inputs = new[] { _input, ReInput.players.AddPlayer("Player1") };
        ReInput.controllers.AddJoystick("Gamepad 2");
    }

    void Press(Button button, string what)
    {
        // The line is printed only for an active, interactable button, but Press runs either way.
        if (button.IsActive() && button.IsInteractable()) _narrator.Say("presses " + what);
        button.Press();
    }

    /// <summary>Sets this frame's input from what is on screen.</summary>
    public void Tick()
    {
        // Clearing first releases buttons set on the last tick, so each set value lasts a single
        // tick.
        foreach (var input in _inputs) input.ClearInput();
        // While waiting or loading, nothing is pressed.
        if (Time.unscaledTime < _waitUntil || GameGlobals.Global.blockUserInputLoading) return;
        var menu = Object.FindObjectOfType<MainMenuButtonHandlers>();
        if (menu != null && LobbyPlayersManager.Instance != null)
        {
            if (menu.mainMenu.activeInHierarchy && menu.newGame.IsInteractable())
            {
                if (_mode == null) Press(menu.newGame, "New Game");
                else Press(menu.mainMenu.transform.Find(_mode).GetComponent<Button>(), _mode);
            }
            else if (menu.slots.panel.activeInHierarchy && EventSystem.current.currentSelectedGameObject != null)
            {
                _narrator.Say("submits " + EventSystem.current.currentSelectedGameObject.name);
                EventSystem.current.Submit();
            }
            else if (menu.difficultyPanel.activeInHierarchy)
            {
                // The first DifficultyLevelInfo among the panel's children is chosen.
                var normal = menu.difficultyPanel.GetComponentsInChildren<DifficultyLevelInfo>().First();
                Press(normal.GetComponent<Button>(), "difficulty '" + normal.balancingData.difficultyName + "'");
            }
            else if (menu.playerProfiles.activeInHierarchy)
            {
                // The first input with no lobby player presses UISubmit to join. Once all have
                // joined, Player0 presses Start. With two inputs: tick 1 Player0 joins, tick 2
                // Player1 joins, tick 3 Start.
                var joining = _inputs.FirstOrDefault(p => LobbyPlayersManager.Instance.FindLobbyPlayer(p) == null);
                (joining ?? _input).SetButton(joining != null ? "UISubmit" : "Start", true);
                _narrator.Say((joining != null && joining != _input ? joining.name + " " : "") + (joining != null ? "presses Submit to join" : "presses Start"));
            }
            // Every menu step waits 0.25 s, even when no branch acted.
            _waitUntil = Time.unscaledTime + 0.25f;
            return;
        }
        var summary = Object.FindObjectOfType<SummaryScreen.SummaryScreenEvents>();
        var board = Object.FindObjectOfType<BoardManager>();
        var players = GameplayPlayersManager.Instance;
        // This resets once the summary is gone, so the next summary again waits a turn.
        _readSummary &= summary != null;
        if (summary != null)
        {
            // On the first sighting this only marks the summary and waits 1 s. The next pass
            // presses the first Button under it.
            if (_readSummary) Press(summary.GetComponentInChildren<Button>(), "Continue");
            _readSummary = true;
            _waitUntil = Time.unscaledTime + 1f;
        }
        else if (board != null && board.lobbyPlayer != null && !board.playerIsDone)
        {
            // Only Player0 submits on the board.
            _input.SetButton("UISubmit", true);
            _narrator.Say("submits on the rune board");
            _waitUntil = Time.unscaledTime + 0.25f;
        }
        else if (PauseMenuScript.Instance != null && PauseMenuScript.Instance.pauseMenu.activeInHierarchy)
        {
            // The pause menu is resumed whenever shown. After the single Pause press, the next
            // tick past the 1 s wait lands here.
            Press(PauseMenuScript.Instance.Resume, "Resume");
            _waitUntil = Time.unscaledTime + 0.25f;
        }
        else if (players != null && players.VikingPlayers.Count > 0 && !_paused)
        {
            _input.SetButton("Pause", true);
            _paused = true;
            _narrator.Say("presses Pause");
            _waitUntil = Time.unscaledTime + 1f;
        }
        else if (players != null && players.VikingPlayers.Count > 0)
        {
            // Each viking player plays with its own Rewired player.
            foreach (var p in players.VikingPlayers) Play(p, p._player.InputPlayer);
        }
    }

    /// <summary>In the level: as the valkyrie, walks to the nearest free viking (else right) and possesses it; with a
    /// viking, attacks the enemy in reach, with friendly fire on (a deathmatch) the nearest viking of another player, else
    /// walks right.</summary>
    void Play(VikingPlayer me, Player input)
    {
        // This is true every sixth frame, so Interact and Attack alternate between pressed and
        // released instead of staying held.
        bool tap = Time.frameCount % 6 == 0;
        var self = me.Actor;
        if (self == null || !self.IsAlive()) return;
        if (me.Possessed == null)
        {
            var viking = cameraScript.I.GetAllVikings().OfType<PossessableActorBrain>().Where(v => v.Player == null && v.IsAlive())
                .OrderBy(v => Mathf.Abs(v.Transform.position.x - self.Transform.position.x)).FirstOrDefault();
            // With no free viking, dx is 1 and the valkyrie walks right.
            float dx = viking != null ? viking.Transform.position.x - self.Transform.position.x : 1f;
            // Inside 80% of the possession radius, Interact is tapped instead of walking.
            if (Mathf.Abs(dx) < GameGod.I.PossessionRadius * 0.8f) input.SetButton("Interact", tap);
            else input.SetAxis("Horizontal", Mathf.Sign(dx));
            return;
        }
        // Only enemies within 8 units count.
        ActorBrain enemy = cameraScript.I.GetClosestEnemy(self.Transform, 8f);
        if (enemy == null && GameGod.I.IsFriendlyFireOn())
            enemy = GameplayPlayersManager.Instance.VikingPlayers.Where(p => p != me && p.Possessed != null && p.Possessed.IsAlive())
                .Select(p => p.Possessed).OrderBy(v => Mathf.Abs(v.Transform.position.x - self.Transform.position.x)).FirstOrDefault();
        if (enemy == null)
        {
            // With friendly fire on and no target, the viking stands still.
            if (!GameGod.I.IsFriendlyFireOn()) input.SetAxis("Horizontal", 1f);
            return;
        }
        var to = enemy.Transform.position - self.Transform.position;
        // Beyond 1 unit in x the axis is full. Closer, it is a small push toward the target: to.x
        // = -0.6 gives -0.05.
        input.SetAxis("Horizontal", Mathf.Abs(to.x) > 1f ? Mathf.Sign(to.x) : Mathf.Sign(to.x) * 0.05f);
        // Vertical moves only when the z gap exceeds 0.4, which avoids jitter around the target's
        // depth.
        input.SetAxis("Vertical", Mathf.Abs(to.z) > 0.4f ? Mathf.Sign(to.z) : 0f);
        // Attack is tapped only within 1.5 in x and 1 in z.
        if (Mathf.Abs(to.x) < 1.5f && Mathf.Abs(to.z) < 1f) input.SetButton("Attack", tap);
    }
}
