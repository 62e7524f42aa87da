// The person at the controller: presses the menu's buttons through the UI stand-in and plays through Rewired player 0;
// in the level pauses once, then plays; presses Continue on the summary and submits on the rune board.
using System.Linq;
using MainMenuUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Pilot
{
    readonly Narrator _narrator;
    readonly Player _input;
    float _waitUntil;
    bool _paused, _readSummary;

    public Pilot(Narrator narrator)
    {
        _narrator = narrator;
        foreach (ActionId id in System.Enum.GetValues(typeof(ActionId))) ReInput.mapping.AddAction((int)id, id.ToString());
        _input = ReInput.players.AddPlayer("Player0");
        ReInput.controllers.AddJoystick("Gamepad 1");
    }

    void Press(Button button, string what)
    {
        if (button.IsActive() && button.IsInteractable()) _narrator.Say("presses " + what);
        button.Press();
    }

    /// <summary>Sets this frame's input from what is on screen.</summary>
    public void Tick()
    {
        _input.ClearInput();
        if (Time.unscaledTime < _waitUntil) return;
        var menu = Object.FindObjectOfType<MainMenuButtonHandlers>();
        if (menu != null && LobbyPlayersManager.Instance != null)
        {
            if (menu.mainMenu.activeInHierarchy && menu.newGame.IsInteractable())
            {
                Press(menu.newGame, "New Game");
            }
            else if (menu.slots.panel.activeInHierarchy && EventSystem.current.currentSelectedGameObject != null)
            {
                _narrator.Say("submits " + EventSystem.current.currentSelectedGameObject.name);
                EventSystem.current.Submit();
            }
            else if (menu.difficultyPanel.activeInHierarchy)
            {
                var normal = menu.difficultyPanel.GetComponentsInChildren<DifficultyLevelInfo>().First();
                Press(normal.GetComponent<Button>(), "difficulty '" + normal.balancingData.difficultyName + "'");
            }
            else if (menu.playerProfiles.activeInHierarchy)
            {
                bool joined = LobbyPlayersManager.Instance.FindLobbyPlayer(_input) != null;
                _input.SetButton(joined ? "Start" : "UISubmit", true);
                _narrator.Say(joined ? "presses Start" : "presses Submit to join");
            }
            _waitUntil = Time.unscaledTime + 0.25f;
            return;
        }
        if (GameGlobals.Global.blockUserInputLoading) return;
        var summary = Object.FindObjectOfType<SummaryScreen.SummaryScreenEvents>();
        var board = Object.FindObjectOfType<BoardManager>();
        var players = GameplayPlayersManager.Instance;
        if (summary != null)
        {
            if (_readSummary) Press(summary.GetComponentInChildren<Button>(), "Continue");
            _readSummary = true;
            _waitUntil = Time.unscaledTime + 1f;
        }
        else if (board != null && board.lobbyPlayer != null && !board.playerIsDone)
        {
            _input.SetButton("UISubmit", true);
            _narrator.Say("submits on the rune board");
            _waitUntil = Time.unscaledTime + 0.25f;
        }
        else if (PauseMenuScript.Instance != null && PauseMenuScript.Instance.pauseMenu.activeInHierarchy)
        {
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
            Play(players.VikingPlayers[0]);
        }
    }

    /// <summary>In the level: as the valkyrie, possesses the viking in reach; with a viking, attacks the enemy in reach,
    /// else walks right.</summary>
    void Play(VikingPlayer me)
    {
        bool tap = Time.frameCount % 6 == 0;
        var self = me.Actor;
        if (self == null || !self.IsAlive()) return;
        if (me.Possessed == null)
        {
            var viking = cameraScript.I.GetAllVikings().OfType<PossessableActorBrain>()
                .FirstOrDefault(v => v.Player == null && v.IsAlive() && Mathf.Abs(v.Transform.position.x - self.Transform.position.x) < GameGod.I.PossessionRadius * 0.8f);
            if (viking != null) _input.SetButton("Interact", tap);
            else _input.SetAxis("Horizontal", 1f);
            return;
        }
        var enemy = cameraScript.I.GetClosestEnemy(self.Transform, 8f);
        if (enemy == null)
        {
            _input.SetAxis("Horizontal", 1f);
            return;
        }
        var to = enemy.Transform.position - self.Transform.position;
        _input.SetAxis("Horizontal", Mathf.Abs(to.x) > 1f ? Mathf.Sign(to.x) : Mathf.Sign(to.x) * 0.05f);
        _input.SetAxis("Vertical", Mathf.Abs(to.z) > 0.4f ? Mathf.Sign(to.z) : 0f);
        if (Mathf.Abs(to.x) < 1.5f && Mathf.Abs(to.z) < 1f) _input.SetButton("Attack", tap);
    }
}
