/*
 * Ties one lobby player to a valkyrie and to the actors it possesses, and each frame turns that
 * player's Rewired input into movement and actions. Init routes the valkyrie's hit, event and
 * death signals into the player's own events and makes a follower a camera target. AddPossessed
 * and LostControlOver subscribe and unsubscribe the same handlers on each possessed actor, and
 * switch the valkyrie between its with-viking and without-viking states. Update steers the first
 * living possessed actor, or otherwise the valkyrie.
 */
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using MCStorage;
using UnityEngine;

/// <summary>A playing person: a Rewired input player with a profile, a valkyrie and the vikings it possesses.</summary>
public class VikingPlayer : MonoBehaviour
{
    /// <summary>
    /// Set by Init; until then GetPlayerNo returns -1 and PlayerProfile is null.
    /// </summary>
    public LobbyPlayer _player;
    public Valkyrie Valkyrie;
    public DifferentAxisFollower DifferentAxisFollower;

    public int VikingCapacity = 1;
    public int points;
    /// <summary>
    /// Returned unchanged by GetSeduceInfluence for every interaction.
    /// </summary>
    public float SeduceInfluence = 0.2f;
    /// <summary>
    /// Cleared on the first frame the horizontal axis reads negative; nothing here sets it back to
    /// true.
    /// </summary>
    public bool DontMoveLeftYet = true;
    public bool currentHitCountedToStats = true;

    /// <summary>
    /// Default rumbles, passed to LobbyPlayersManager.Vibrate by the Vibrate* methods.
    /// </summary>
    public VibrationSetting SummonVibration = new VibrationSetting { Duration = .3f, LeftMotorSpeed = .5f, RightMotorSpeed = .5f };
    public VibrationSetting DeathVibration = new VibrationSetting { Duration = .5f, LeftMotorSpeed = 1f, RightMotorSpeed = 1f };
    public VibrationSetting BlockedVibration = new VibrationSetting { Duration = .15f, LeftMotorSpeed = .3f, RightMotorSpeed = .3f };
    public VibrationSetting SentAwayVibration = new VibrationSetting { Duration = .4f, LeftMotorSpeed = .7f, RightMotorSpeed = .7f };
    public VibrationSetting UltiVibration = new VibrationSetting { Duration = .4f, LeftMotorSpeed = 1f, RightMotorSpeed = .6f };

    public GenericEvent<VikingPlayer, HitArgs> OnHit = new GenericEvent<VikingPlayer, HitArgs>();
    public GenericEvent<VikingPlayer, HitArgs> OnBeingHit = new GenericEvent<VikingPlayer, HitArgs>();
    /// <summary>
    /// OnVikingEvent carries only the events of possessed actors; OnActorEvent carries those and
    /// the valkyrie's.
    /// </summary>
    public GenericEvent<ActorBrain, ActorEventsArgs> OnVikingEvent = new GenericEvent<ActorBrain, ActorEventsArgs>();
    public GenericEvent<ActorBrain, ActorEventsArgs> OnActorEvent = new GenericEvent<ActorBrain, ActorEventsArgs>();

    public SkillEffectManager StatEffectManager = new SkillEffectManager();

    /// <summary>
    /// The first entry is the one Possessed returns and Update steers.
    /// </summary>
    private readonly List<PossessableActorBrain> _possessed = new List<PossessableActorBrain>();

    public PlayerProfile PlayerProfile { get { return _player != null ? _player.profile : null; } }

    public PossessableActorBrain Possessed { get { return _possessed.Count > 0 ? _possessed[0] : null; } }

    public VikingBrain Viking { get { return Possessed as VikingBrain; } }

    /// <summary>The actor the player steers: the possessed viking, or the valkyrie without one.</summary>
    public ActorBrain Actor
    {
        get
        {
            var possessed = Possessed;
            if (possessed != null)
            {
                return possessed;
            }
            return Valkyrie != null ? Valkyrie.Actor : null;
        }
    }

    public int VikingsCount { get { return _possessed.Count; } }

    /// <summary>
    /// Expects a LobbyPlayer with a profile, since the valkyrie's skin and colour come from it, and
    /// a Valkyrie that is either assigned or found among the children, inactive ones included.
    /// </summary>
    public void Init(LobbyPlayer player)
    {
        _player = player;
        if (Valkyrie == null)
        {
            Valkyrie = GetComponentInChildren<Valkyrie>(true);
        }
        Valkyrie.SetPlayer(this);
        Valkyrie.SetSkin(PlayerProfile.valkiriaSkinName);
        Valkyrie.SetColor(PlayerProfile.playerColor);
        Valkyrie.SetWithoutVikingState();
        Valkyrie.Actor.OnHit.Add(OnActorHit);
        Valkyrie.Actor.OnBeingHit.Add(OnActorBeingHit);
        Valkyrie.Actor.EventHub.Add(OnAnyActorEvent);
        Valkyrie.Actor.Died.Add(OnValkyrieDied);
        if (DifferentAxisFollower != null)
        {
            // The follower trails the valkyrie with its own per-axis smoothing, and the camera
            // tracks the follower.
            DifferentAxisFollower.Target = Valkyrie.Transform;
            if (ProCamera2D.Instance != null)
            {
                ProCamera2D.Instance.AddCameraTarget(DifferentAxisFollower.transform);
            }
        }
    }

    public int GetPlayerNo()
    {
        return _player != null ? _player.Id : -1;
    }

    public Color GetPlayerColor()
    {
        return PlayerProfile != null ? PlayerProfile.playerColor : Color.white;
    }

    public float GetSeduceInfluence(SeductionInteractions interaction)
    {
        return SeduceInfluence;
    }

    public void AddPoints(int amount)
    {
        // The same amount goes to the local total, to the profile's collected glory and, when one
        // exists, to the berserk director.
        points += amount;
        if (PlayerProfile != null)
        {
            PlayerProfile.levelStatistics.collectedGlorry += amount;
        }
        if (BerserkDirector.Exist)
        {
            BerserkDirector.I.Add(amount);
        }
    }

    public void AddPossessed(PossessableActorBrain actor)
    {
        // Null or already possessed actors are ignored, so handlers are never subscribed twice.
        if (actor == null || _possessed.Contains(actor))
        {
            return;
        }
        _possessed.Add(actor);
        // After Init, the state change and the subscriptions, the valkyrie enters its with-viking
        // state and a PlayerPossessed event is raised for each added actor.
        actor.Init(this);
        actor.ActorState = ActorState.Possessed;
        actor.OnHit.Add(OnActorHit);
        actor.OnBeingHit.Add(OnActorBeingHit);
        actor.EventHub.Add(OnPossessedEvent);
        actor.Died.Add(OnPossessedDied);
        Valkyrie.SetWithVikingState();
        Valkyrie.EventHub.Invoke(Valkyrie, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.PlayerPossessed));
    }

    public void LostControlOver(PossessableActorBrain actor)
    {
        // Returns early when this player did not possess the actor, so the teardown runs once per
        // actor.
        if (actor == null || !_possessed.Remove(actor))
        {
            return;
        }
        actor.OnHit.Remove(OnActorHit);
        actor.OnBeingHit.Remove(OnActorBeingHit);
        actor.EventHub.Remove(OnPossessedEvent);
        actor.Died.Remove(OnPossessedDied);
        // Only an actor still marked Possessed goes back to Active; any other state is left as it
        // is.
        if (actor.ActorState == ActorState.Possessed)
        {
            actor.ActorState = ActorState.Active;
        }
        if (PlayerProfile != null)
        {
            PlayerProfile.levelStatistics.LeaveVikingTime();
        }
        // The valkyrie leaves its with-viking state and raises PlayerForcedOut only once the last
        // possessed actor is gone.
        if (_possessed.Count == 0 && Valkyrie != null)
        {
            Valkyrie.SetWithoutVikingState();
            Valkyrie.EventHub.Invoke(Valkyrie, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.PlayerForcedOut));
        }
    }

    public void StopCameraFollowing()
    {
        if (DifferentAxisFollower != null && ProCamera2D.Instance != null)
        {
            ProCamera2D.Instance.RemoveCameraTarget(DifferentAxisFollower.transform);
        }
    }

    public void VibrateSummon() { Vibrate(SummonVibration); }
    public void VibrateDeath() { Vibrate(DeathVibration); }
    public void VibrateBlocked() { Vibrate(BlockedVibration); }
    public void VibrateSentAway() { Vibrate(SentAwayVibration); }
    public void VibrateUlti() { Vibrate(UltiVibration); }

    /// <summary>
    /// Rumble needs both the lobby manager and a bound player; otherwise it is skipped.
    /// </summary>
    private void Vibrate(VibrationSetting setting)
    {
        if (LobbyPlayersManager.Instance != null && _player != null)
        {
            LobbyPlayersManager.Instance.Vibrate(setting, _player);
        }
    }

    private void OnActorHit(ActorBrain sender, ActorBrain target)
    {
        OnHit.Invoke(this, new HitArgs { Sender = sender, Target = target });
    }

    private void OnActorBeingHit(ActorBrain sender, ActorBrain target)
    {
        OnBeingHit.Invoke(this, new HitArgs { Sender = sender, Target = target });
    }

    private void OnPossessedDied(ActorBrain actor, DeathHandler handler)
    {
        var viking = actor as VikingBrain;
        if (viking != null)
        {
            // A dying viking adds its type to the profile's death list before control is released;
            // other actor kinds only lose control.
            PlayerProfile.levelStatistics.dieArray.Add(viking.VikingType);
        }
        // LostControlOver also unsubscribes this same handler from the actor.
        LostControlOver(actor as PossessableActorBrain);
    }

    private void OnValkyrieDied(ActorBrain actor, DeathHandler handler)
    {
        Valkyrie.ValkyriaDied();
    }

    private void OnPossessedEvent(ActorBrain sender, ActorEventsArgs args)
    {
        OnVikingEvent.Invoke(sender, args);
        OnAnyActorEvent(sender, args);
    }

    private void OnAnyActorEvent(ActorBrain sender, ActorEventsArgs args)
    {
        OnActorEvent.Invoke(sender, args);
    }

    void Update()
    {
        if (_player == null || Valkyrie == null || _player.InputPlayer == null)
        {
            return;
        }
        var input = _player.InputPlayer;
        // While input is blocked the direction is zero and no buttons are read, but the per-frame
        // steering calls still run.
        bool blocked = GameGlobals.Global.blockUserInput;
        // Horizontal maps to world x and Vertical to world z, with y at 0, so movement stays on
        // the ground plane.
        Vector3 direction = blocked ? Vector3.zero : new Vector3(input.GetAxis("Horizontal"), 0f, input.GetAxis("Vertical"));
        if (direction.x < 0f)
        {
            DontMoveLeftYet = false;
        }

        var possessed = Possessed;
        // A living possessed actor takes all input and the valkyrie only follows it. A possessed
        // actor that is not alive falls through to valkyrie control.
        if (possessed != null && possessed.IsAlive())
        {
            possessed.SetDirectionalInput(direction);
            Valkyrie.MoveToFollow(possessed.Transform, possessed.FacingVector);
            if (!blocked)
            {
                if (input.GetButtonDown("Attack"))
                {
                    possessed.Act(ActionButton.Light, true);
                }
                if (input.GetButtonDown("Defend"))
                {
                    possessed.ActionB(true);
                }
                // Defend reports both the press (ActionB) and the release (DefendUp) to the actor.
                if (input.GetButtonUp("Defend"))
                {
                    possessed.DefendUp(true);
                }
                if (input.GetButtonDown("Ultimate"))
                {
                    possessed.Act(ActionButton.Ultimate, true);
                }
            }
            return;
        }

        // When there is no living possessed actor and the valkyrie is dead, nothing else is read
        // this frame.
        if (!Valkyrie.IsAlive())
        {
            Valkyrie.SetDirectionalInput(Vector3.zero);
            Valkyrie.UpdateRessurectionSlider();
            return;
        }
        Valkyrie.SetDirectionalInput(direction);
        // For example, an axis of 0.5 with a speed of 4 passes a vector of length 2, together with
        // this frame's deltaTime.
        Valkyrie.CameraClampedMove(direction * Valkyrie.GetSpeed(), Time.deltaTime);
        // The closest-target searches run even while input is blocked, so their results stay
        // current.
        Valkyrie.UpdateClosestSoulOrPossessible_Please();
        Valkyrie.UpdateClosestInteractiveElement();
        Valkyrie.UpdateClosestDeadValkirie();
        if (blocked)
        {
            return;
        }
        // Interact tries the valkyrie's A action and then a resurrection in the same frame.
        if (input.GetButtonDown("Interact"))
        {
            Valkyrie.ActionA(this);
            Valkyrie.ResurrectionAction();
        }
        if (input.GetButtonDown("Mastery"))
        {
            Valkyrie.SendSoulToFreyaMasterfully(this);
        }
        if (input.GetButtonDown("Attack"))
        {
            Valkyrie.ActionX(this);
        }
    }

    void OnDestroy()
    {
        OnHit.Clear();
        OnBeingHit.Clear();
        OnVikingEvent.Clear();
        OnActorEvent.Clear();
    }
}
