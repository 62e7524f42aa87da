/*
 * Drives one player's Valkyrie. It switches between carrying a Viking and flying free, and it
 * keeps a single nearest target to act on: a soul, a possessable enemy, an interactive element or
 * a dead ally. It also routes the player's button presses to that target. Update ticks two
 * multikill watches that CountKillForMultikill feeds, and only the short watch reports back
 * through OnMultikillEach and OnSingleHitMultikillSummary. Each target is tracked as a current and
 * previous pair, so a hint is moved from the old object to the new one only when the pick changes.
 * ResetInteractions drops those registrations. Start relies on the actor that Awake finds, and
 * state changes are announced through EventHub.
 */
using System;
using System.Collections.Generic;
using Fenlemex;
using UnityEngine;
using Random = UnityEngine.Random;

public class Valkyrie : MonoBehaviour, IHaveEventHub<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>
{
    [Header("Animations")]
    public SkeletonAnimation SpineSkeletonAnimation;

    [SpineAnimation("" ,dataField: "SpineSkeletonAnimation")]
    public   string      IdleAnimation;

    [SpineAnimation("" ,dataField: "SpineSkeletonAnimation")]
    public   string      DeatAnimation;
    
    public    float                   InfluenceH;
    public    float                   InfluenceV = 1;
    public    CharacterController     CharacterController;
    public    GameObject              WithVikingState;
    public    GameObject              NoVikingState;
    public    GameObject              OtherVisuals;
    public    float                   FollowMaxSpeed;
    public    float                   FollowSmoothTime;
    public    ManaSlider              ManaSlider;
    public    ValkyrieColoring        ValkyrieColoring;
    public    Range                   PlayValkyrieIdleRange;
    /// <summary>
    /// Incremented in RegisterKill for every victim, whatever its creature type.
    /// </summary>
    public    int                     CountActorsKilled   = 0;
    /// <summary>
    /// Incremented for Viking kills, and for Player kills outside a death match.
    /// </summary>
    public    int                     CountVikingsKilled  = 0;
    public    int                     CountVikingsSentToValhalla = 0;
    
    /// <summary>
    /// Enemy this Valkyrie is registered on through AddCanPossess. SetSeducee and ResetInteractions
    /// remove that registration before replacing or dropping it.
    /// </summary>
    private   PossessableActorBrain   seducee;
    /// <summary>
    /// Paired with closestSoul, which is this scan's pick. This one remembers the last pick, so
    /// SetClosestSoul can clear the nearby flag on a soul that is no longer closest.
    /// </summary>
    private   VikingSoul              previousClosestSoul;
    private   VikingSoul              closestSoul;
    private   Vector3                 _previousFacing = Vector3.zero;
    private   VikingPlayer            _player;
    private   MultikillWatch          _shortWatch;
    private   MultikillWatch          _longWatch;
    /// <summary>
    /// Stops ValkyriaDied from replaying the death animation and its event until Resurrected clears
    /// the flag.
    /// </summary>
    private   bool                    _deathAnimFired = false;
    private   ValkyrieActor           _actor;
    /// <summary>
    /// Target of the last ActionA. While it stays interactable, keeps an InteractionValue above
    /// 0.02 and stays in range, UpdateClosestSoulOrPossessible keeps it and picks nothing new.
    /// </summary>
    protected IInteractive            _interactionFocus;
    private   InteractiveElement      _interactiveElement;
    private   InteractiveElement      _previousInteractiveElement;
    /// <summary>
    /// Dead Valkyrie in reach that this one can revive. The previous pick is kept next to it, so
    /// the hint on the dead player's Valkyrie moves only when the pick changes.
    /// </summary>
    private   ValkyrieActor           _ressurectionPlayer;
    private   ValkyrieActor           _previousRessuretionPlayer;
    /// <summary>
    /// Living Valkyries currently offering to revive this one. The resurrection GUI is hidden once
    /// the last of them is removed.
    /// </summary>
    private   HashSet<Valkyrie>       _ressurectionPlayers = new HashSet<Valkyrie>();
    private   ActorPlayersGui         _actorRessurectionGui;
    public    NestedPrefab            PlayerRessurectionGui;
    private   PossessionSlider        _resurrectionSlider;
    /// <summary>
    /// Set while hidden without a Viking. Target scans return early until Show or ResetInteractions
    /// clears it.
    /// </summary>
    private   bool                    _isWaitingForViking;
    /// <summary>
    /// Assigned once in Awake, so the repeated searches reuse one delegate instead of converting
    /// the method group on every call.
    /// </summary>
    private   Func<ActorBrain, Vector3, bool> DoesNotBelongsToAPlayerAndIsNotABerserkAndCanPossess_Func;
    private   Func<VikingSoul, bool>  CanBeSent_Func;
    /// <summary>
    /// Toggled by UpdateClosestSoulOrPossessible_Please, so the scan runs on every second call.
    /// </summary>
    private   bool                    _flipUpdate = false;

    protected EventHub<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents> _eventsHub = new EventHub<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents>(default(ValkyrieEventsComparer));
    public    virtual  EventHub<Valkyrie, EventHubArgument<ValkyrieEvents>, ValkyrieEvents> EventHub
    {
        get { return _eventsHub; }
    }
    public     ValkyrieState State { get; private set; }
    public     VikingPlayer Player { get { return _player; } }
    public     Transform Transform { get; protected set; }

    /// <summary>
    /// Caches the search delegates and the child ValkyrieActor, which is found even when inactive,
    /// then builds both multikill watches. Only the short watch gets per-kill and summary handlers.
    /// </summary>
    protected virtual void Awake()
    {
        DoesNotBelongsToAPlayerAndIsNotABerserkAndCanPossess_Func = DoesNotBelongsToAPlayerAndIsNotABerserkAndCanPossess;
        CanBeSent_Func = CanBeSent;
        _actor = GetComponentInChildren<ValkyrieActor>(true);
        Transform = transform;
        _shortWatch = new MultikillWatch(this, GameGod.I.MultikillFalloffTimer);
        _shortWatch.OnEach.Add(OnMultikillEach);
        _shortWatch.OnSummary.Add(OnSingleHitMultikillSummary);
        _longWatch = new MultikillWatch(this, GameGod.I.LongMultikillFalloffTimer);
    }

    /// <summary>
    /// The watches' falloff timers advance only through this per-frame call.
    /// </summary>
    protected virtual void Update()
    {
        float dt = Time.deltaTime;
        _shortWatch.Update(dt);
        _longWatch.Update(dt);
    }

    
    /// <summary>
    /// Taking on a Viking clears the actor's short immortality, dodge and parry, and tells
    /// listeners it is no longer a threat. It then strips every active effect and drops all target
    /// registrations. A repeated call in this state returns at once.
    /// </summary>
    public void SetWithVikingState()
    {
        if (State == ValkyrieState.WithViking)
        {
            return;
        }

        State = ValkyrieState.WithViking;
        NoVikingState.SetActive(false);
        _actor.ResetShortImmortal();
        _actor.ResetDodging();
        _actor.ResetParrying();
        _actor.NoLongerAThreat.Invoke(_actor);
        _actor.CleanUpEffects();
        ResetInteractions();
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.WithViking));
    }

    /// <summary>
    /// Leaving the Viking gives the actor short immortality and shows the free-flying visuals. A
    /// repeated call in this state returns at once.
    /// </summary>
    public void SetWithoutVikingState()
    {
        if (State == ValkyrieState.NoViking)
        {
            return;
        }

        State = ValkyrieState.NoViking;
        _actor.MakeShortImmortal();
        NoVikingState.SetActive(true);
        ResetInteractions();
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.WithoutViking));
    }

    /// <summary>
    /// A null or empty name picks a random skin. Unity's integer Random.Range excludes its upper
    /// bound, so with 10 skins the index lands in 1..8. The skeleton is then reset to its setup
    /// pose.
    /// </summary>
    public void SetSkin(string skinName)
    {
        if (skinName == null || skinName == string.Empty)
        {
            Spine.Skin[] allSkins = ValkyrieColoring.SkeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Skins.Items;
            Spine.Skin randomSkin = allSkins[Random.Range(1, allSkins.Length - 1)];
            skinName = randomSkin.Name;
        }
        ValkyrieColoring.SkeletonAnimation.skeleton.SetSkin(skinName);
        ValkyrieColoring.SkeletonAnimation.skeleton.SetToSetupPose();
    }

  

    /// <summary>
    /// Tints the mana ring image, its particles, the player indicator and each particle system in
    /// ValkyrieColoring. The main module is a struct handle, so setting startColor on the local
    /// copy still writes through to the particle system.
    /// </summary>
    public void SetColor(Color color)
    {
        ManaSlider.Image.color = color;
        var settings = ManaSlider.Particles.ParticleSystem.main;
        settings.startColor = color;
        ValkyrieColoring.PlayerColorIndicator.color = color;
        for (int i = 0; i < ValkyrieColoring.ParticleSystems.Length; i++)
        {
            var s = ValkyrieColoring.ParticleSystems[i].main;
            s.startColor = color;
        }
    }

    /// <summary>
    /// Only slots whose names appear in GameGod's ValkyrieSlotsToColor are tinted; every other slot
    /// keeps its color.
    /// </summary>
    private void SetSlotColors(SkeletonAnimation animation, Color color)
    {
        Spine.ExposedList<Spine.Slot> slots = animation.Skeleton.Slots;
        int count = animation.Skeleton.Slots.Count;
        List<string> t = GameGod.I.ValkyrieSlotsToColor;
        for (int index = 0; index < count; ++index)
        {
            Spine.Slot slot = slots.Items[index];
            if (t.Contains(slot.Data.Name))
            {
                slot.SetColor(color);
            }
        }
    } 
    /// <summary>
    /// Init on the actor stores the player and rebuilds its stats from the player's profile, so
    /// this must run before the actor's stats are relied on.
    /// </summary>
    public void SetPlayer(VikingPlayer vikingPlayer)
    {
        _player = vikingPlayer;
        _actor.Init(vikingPlayer);
        ManaSlider.SetPlayerRing(vikingPlayer._player.Id);
    }

    public float GetSpeed()
    {
        return _actor.GetSpeed();
    }  

    /// <summary>
    /// Plays the death animation once, without looping, and raises Died. Later calls do nothing
    /// until Resurrected resets the flag.
    /// </summary>
    public void ValkyriaDied()
    {
        if (!_deathAnimFired)
        {
            SpineSkeletonAnimation.state.SetAnimation(0, DeatAnimation, false);
            _deathAnimFired = true;
            EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.Died));
        }
    }

    public ValkyrieActor Actor
    {
        get { return _actor; }
    }
   
    /// <summary>
    /// Turns off collision detection on the CharacterController and hands the controller to the
    /// actor. The slider's first argument is 1 / ValkyrieResurrectionBaseTime, so a base time of 4
    /// gives 0.25. Hooking OnDeath here makes the actor's death drop all targets.
    /// </summary>
    protected virtual void Start()
    {
        CharacterController = GetComponent<CharacterController>();
        if (CharacterController != null)
        {
            CharacterController.detectCollisions = false;
            Actor.CharacterController = CharacterController;
        }
        
        GlobalValkyrieEventsHub.I.Subscribe(this);
        SpineSkeletonAnimation.state.SetAnimation(0, IdleAnimation, true);

        _actorRessurectionGui = PlayerRessurectionGui.Instance.GetComponent<ActorPlayersGui>();
        _resurrectionSlider = _actorRessurectionGui.ressurectionSlider;
        _resurrectionSlider.Init(1.0f / GameGod.I.ValkyrieResurrectionBaseTime, GameGod.I.ValkyrieResurrectionInfluenceFactor);
        _actor.Died.Add(OnDeath);
    }

    /// <summary>
    /// A focus that can still interact takes the press, and a successful TryInteract clears it; the
    /// method returns either way. A focus that can no longer interact is dropped and targets are
    /// rescanned first. A seducee wins over a soul, and one the actor's skills can't possess only
    /// raises LevelTooLowToSeduce. An interactive element in reach is tried afterwards and takes
    /// the focus last.
    /// </summary>
    public void ActionA(VikingPlayer player)
    {
        // Interaction handling
        if (_interactionFocus != null)
        {
            if (_interactionFocus.CanInteract())
            {
                if (_interactionFocus.TryInteract(player))
                {
                    _interactionFocus = null;
                }
                return;
            }
            else
            {
                _interactionFocus = null;
                UpdateClosestSoulOrPossessible();
            }
        }
        
        // New close interactions
        if (seducee != null)
        {
            if (CanPossess(seducee))
            {
                seducee.TrySeduce(player);
                _interactionFocus = seducee;
            }
            else
            {
                LevelTooLowToSeduce(seducee);
            }
        }
        else if (closestSoul != null)
        {
            closestSoul.TrySendToFreya(player);
            _interactionFocus = closestSoul;
        }

        if(_interactiveElement != null)
        {
            _interactiveElement.TryInteract(Player);
            _interactionFocus = _interactiveElement;
        }
    }

    /// <summary>
    /// Finds the nearest interactive element within PossessionRadius and moves the CanInteract hint
    /// only when the pick changed. Returns whether an element is in reach.
    /// </summary>
    public bool UpdateClosestInteractiveElement()
    {
        _interactiveElement = cameraScript.I.GetClosestInteractiveElement(transform, GameGod.I.PossessionRadius);

        if (_interactiveElement != _previousInteractiveElement)
        {
            if (_previousInteractiveElement != null)
            {
                _previousInteractiveElement.RemoveCanInteract(Player);
            }
            if (_interactiveElement != null)
            {
                _interactiveElement.AddCanInteract(Player);
            }
            _previousInteractiveElement = _interactiveElement;
        }

        return (_interactiveElement != null);
    }

    /// <summary>
    /// Progress goes onto the dead Valkyrie's slider, not onto this one's.
    /// </summary>
    public void ResurrectionAction()
    {
        if(_ressurectionPlayer != null)
            _ressurectionPlayer.GetActualPlayer().Valkyrie.TryResurrect(this);
    }

    /// <summary>
    /// Adds the helper's Resurrection influence to this Valkyrie's slider. Add returns true when
    /// the slider fills, which revives. TryResurrect is raised on every attempt, after Resurrected
    /// when it fires.
    /// </summary>
    public void TryResurrect(Valkyrie valkyrie)
    {
        if (_resurrectionSlider.Add(valkyrie.Player.GetSeduceInfluence(SeductionInteractions.Resurrection)))
        {
            Resurrected();
        }
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.TryResurrect));
    }

    /// <summary>
    /// Loops the idle animation again, hides the revive GUI and allows the death animation to play
    /// again. It then heals to full max HP with short immortality and re-enables the hit box
    /// collider.
    /// </summary>
    private void Resurrected()
    {
        SpineSkeletonAnimation.state.SetAnimation(0, IdleAnimation, true);
        _actorRessurectionGui.Hide();
        _deathAnimFired = false;
        _actor.Heal(_actor.LifeBrain.maxHp, true);
        _actor.MakeShortImmortal();
        _actor.Resurrect();
        GetComponentInChildren<HitBox>().EnableCollider();
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.Resurrected));
    }

    public void ActionX(VikingPlayer player)
    {
    }
    
    public void SetDirectionalInput(Vector3 input)
    {
        Actor.SetDirectionalInput(input);
    }

    /// <summary>
    /// The facing follows the sign of velocity.x; a zero x keeps the current facing.
    /// </summary>
    public void CameraClampedMove(Vector3 velocity, float deltaTime)
    {
        Actor.CameraClampedMove(velocity, deltaTime);

        if (velocity.x > 0)
        {
            SetFacing(Vector3.right);
        }
        if (velocity.x < 0)
        {
            SetFacing(Vector3.left);
        }
    }

    /// <summary>
    /// Skips the work when the new x has the same sign as the stored facing. The stored facing
    /// starts at zero, so the first call always applies. Positive x rotates the visuals to 0
    /// degrees about Y; anything else, zero included, rotates them to 180.
    /// </summary>
    private void SetFacing(Vector3 facing)
    {
        if (facing.x * _previousFacing.x > 0)
        {
            return;
        }// we are not changing direction anyway

        _previousFacing = facing;
        if (facing.x > 0)
        {
            var quaternion = Quaternion.Euler(0f, 0f, 0f);
            WithVikingState.transform.localRotation = quaternion;
            OtherVisuals.transform.localRotation = quaternion;
        }
        else // left
        {
            var quaternion = Quaternion.Euler(0f,180, 0f);
            WithVikingState.transform.localRotation = quaternion;
            OtherVisuals.transform.localRotation = quaternion;
        }
    }


    /// <summary>
    /// Snaps straight to the target's position, with no easing, then applies the given facing.
    /// </summary>
    public void MoveToFollow(Transform target, Vector3 facing)
    {
        Transform.position = target.position;
        SetFacing(facing);
    }
      
    public void TrySeduce(PossessableActorBrain seducee)
    {
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.TrySeduce));
    }

    public void Seduced(PossessableActorBrain seducee)
    {
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.Seduced));
    }

    public void LevelTooLowToSeduce(PossessableActorBrain seducee)
    {
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.LevelTooLowToSeduce));
    }

    /// <summary>
    /// A Player kill counts and raises KilledPlayer only outside a death match. Killed is raised
    /// and CountActorsKilled rises for every victim, humans and animals included.
    /// </summary>
    public void RegisterKill(ActorBrain killed)
    {
        CreatureType creatureType = killed.AffectedStats.CreatureType;
        switch (creatureType)
        {
            // killed is Viking
            case CreatureType.Viking:
                CountVikingsKilled++;
                break;

            // killed is Player
            case CreatureType.Player:
                if (killed.AffectedStats.ActorState != ActorState.InDeathMatch)
                {
                    CountVikingsKilled++;
                    EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.KilledPlayer));
                }
                break;
            
            case CreatureType.Human:
            case CreatureType.Animal:
            default:
                break;
        }
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.Killed));
            
        CountActorsKilled++;
    }

    /// <summary>
    /// The same kill goes to both watches, so it can belong to a short and a long streak at once.
    /// </summary>
    public void CountKillForMultikill(ActorBrain killed, int points)
    {
        _shortWatch.CountKillForMultikill(killed, points);
        _longWatch.CountKillForMultikill(killed, points);
    }

    /// <summary>
    /// The short watch passes its running count, so each victim learns its place in the streak.
    /// </summary>
    private void OnMultikillEach(MultikillWatch watch, ActorBrain victim)
    {
        victim.InvokeMultikillOrderEvent(watch.KillCount);
    }

    /// <summary>
    /// Bonus is ceil(BonusPoints × MultikillBonusMultiplier × KillCount), so 10, 0.5 and 3 kills
    /// give 15. The achievement stat and each victim's summary fire first. MultikillCompleted then
    /// goes to the possessed Viking if it is alive, otherwise to the Valkyrie actor. Streaks over 4
    /// kills save the recording. A multiplier of zero or less returns before awarding anything.
    /// Otherwise the bonus becomes Viking experience or player points.
    /// </summary>
    private void OnSingleHitMultikillSummary(MultikillWatch watch)
    {
        EventHub.Invoke(this, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.Multikill));
        int bonusPoints      = Mathf.CeilToInt(watch.BonusPoints * GameGod.I.MultikillBonusMultiplier * watch.KillCount);

        GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(
            new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.MultikillStat, 1, 0));

        // summarize multikill for each victim
        for(int i = 0; i < watch.MultikillList.Count; ++i)
        {
            watch.MultikillList[i].InvokeMultikillSummaryEvent();
        }
        PossessableActorBrain vikingActor = this._player.Possessed;
        bool vikingIsPossessed = vikingActor != null && vikingActor.IsAlive();
        if (vikingIsPossessed)
        {
            vikingActor.EventHub.Invoke(vikingActor, new ActorEventsArgs(ActorEvents.MultikillCompleted));
        }
        else
        {
            Actor.EventHub.Invoke(vikingActor, new ActorEventsArgs(ActorEvents.MultikillCompleted));
        }
        if (watch.KillCount > 4 && RecorderAdder.Exist)
        {
            RecorderAdder.I.Save();
        }
        if (GameGod.I.MultikillBonusMultiplier <= 0)
        {
            return;
        }
        if(vikingIsPossessed)
        {
            vikingActor.AddExp(bonusPoints);
        }
        else
        {
            _player.AddPoints(bonusPoints);
        }
    }

    /// <summary>
    /// Besides hiding the player's actor, a Valkyrie without a Viking drops its soul and seducee
    /// targets and stops scanning.
    /// </summary>
    public void Hide()
    {
        Player.Actor.Hide();
        Player.Actor.gameObject.SetActive(false);
        if (State == ValkyrieState.NoViking)
        {
            MarkAsWaitingForViking();
        }
    }

    /// <summary>
    /// Reactivates the player's actor, and a Valkyrie without a Viking resumes scanning.
    /// </summary>
    public void Show() 
    {
        Player.Actor.ExitHidingNow();
        Player.Actor.gameObject.SetActive(true);
        if (State == ValkyrieState.NoViking)
        {
            UnmarkWaitingForViking();
        }
    }

    /// <summary>
    /// Does nothing while no soul is the current pick.
    /// </summary>
    public void SendSoulToFreyaMasterfully(VikingPlayer vikingPlayer)
    {
        if (closestSoul == null)
        {
            return;
        }

        closestSoul.TrySendToFreyaMasterfully(vikingPlayer);
    }

    private bool CanBeSent(VikingSoul soul)
    {
        return soul.CanBeSent;
    }

    /// <summary>
    /// Possession level 0 always passes. Otherwise only a normal EnemyBrain with stats qualifies,
    /// and the actor must hold the skill tag for its size; for example, a Medium enemy needs
    /// CanPossessMediumEnemies. Any other size is refused.
    /// </summary>
    private bool CanPossess(PossessableActorBrain actor)
    {
        if (actor.PossessionLevel == 0)
        {
            return true;
        }
        
        if (actor.AffectedStats == null)
        {
            return false;
        }
        
        EnemyBrain enemy = actor as EnemyBrain;
        if (enemy == null)
        {
            return false;
        }

        if (enemy.IsSpecial != SpecialType.Normal)
        {
            return false;
        }

        if (actor.AffectedStats.CreatureSize == CreatureSize.Small)
        {
            return _actor.GetSkillTag(EffectTags.CanPossessSmallEnemies);
        }

        if (actor.AffectedStats.CreatureSize == CreatureSize.Medium)
        {
            return _actor.GetSkillTag(EffectTags.CanPossessMediumEnemies);
        }

        if (actor.AffectedStats.CreatureSize == CreatureSize.Large)
        {
            return _actor.GetSkillTag(EffectTags.CanPossessLargeEnemies);
        }

        return false;
    }

    /// <summary>
    /// Skipped until Start has fetched the slider.
    /// </summary>
    public void UpdateRessurectionSlider()
    {
        if (_resurrectionSlider != null)
        {
            _resurrectionSlider.Update(Time.deltaTime);
        }
    }

    private void OnDeath(ActorBrain actor, DeathHandler handler)
    {
        ResetInteractions();
    }

    /// <summary>
    /// Returns false without a camera or game manager, in a death match, or with resurrection off.
    /// Those early returns leave the previous pick and its hint as they were. Otherwise it picks
    /// the nearest dead player Valkyrie within PossessionRadius and moves the hint from the old
    /// dead Valkyrie to the new one.
    /// </summary>
    public bool UpdateClosestDeadValkirie()
    {
        if (cameraScript.I == null)
        {
            return false;
        }

        if (GameGod.I == null)
        {
            return false;
        }

        // no resurrection possible in death match
        if (GameGod.I.IsDeathMatch())
        {
            return false;
        }

        if (!GameGod.I.IsResurrectionOn())
        {
            return false;
        }

        _ressurectionPlayer = cameraScript.I.GetClosestDeadValkyrieActor(Actor.Transform, GameGod.I.PossessionRadius, 
                                        basicConditions: ActorSearchConditions.DeadPlayerValkyrie | ActorSearchConditions.VikingIsValkyrie) as ValkyrieActor;
        // Add Valkyrie hints to iniactive players
        if (_ressurectionPlayer != _previousRessuretionPlayer)
        {
            if(_previousRessuretionPlayer != null)
            {
                _previousRessuretionPlayer.GetActualPlayer().Valkyrie.RemoveRessurectionPlayer(this);
            }
            if(_ressurectionPlayer != null)
            {
                _ressurectionPlayer.GetActualPlayer().Valkyrie.AddRessurectionPlayer(this);
            }
            _previousRessuretionPlayer = _ressurectionPlayer;
        }
        
        return (_ressurectionPlayer != null);
    }

    /// <summary>
    /// The set stores a helper only once, but the hints are shown again on every call.
    /// </summary>
    public void AddRessurectionPlayer(Valkyrie valkyria)
    {
        _ressurectionPlayers.Add(valkyria);
        _actorRessurectionGui.ShowRessurectionHints(valkyria);
    }

    public void RemoveRessurectionPlayer(Valkyrie valkyria)
    {
        _ressurectionPlayers.Remove(valkyria);
        if(_ressurectionPlayers.Count == 0)
        {
            _actorRessurectionGui.Hide();
        }
    }

    /// <summary>
    /// Clears the focus, the souls and the seducee. Unlike ResetInteractions, it keeps the
    /// resurrection and interactive-element hints.
    /// </summary>
    public void MarkAsWaitingForViking()
    {
        _isWaitingForViking = true;
        _interactionFocus = null;
        if (closestSoul != null)
        {
            closestSoul.SetIsValkyrieNearby(this, false);
            closestSoul = null;
        }
        if (previousClosestSoul != null)
        {
            previousClosestSoul.SetIsValkyrieNearby(this, false);
            previousClosestSoul = null;
        }
        if (seducee != null)
        {
            seducee.RemoveCanPossess(this);
            seducee = null;
        }
    }

    public void UnmarkWaitingForViking()
    {
        _isWaitingForViking = false;
    }

    public void UpdateClosestSoulOrPossessible_Please()
    {
        _flipUpdate = !_flipUpdate;
        if(_flipUpdate)
            UpdateClosestSoulOrPossessible();
    }

    /// <summary>
    /// Unity's overloaded == makes this true once the component is destroyed.
    /// </summary>
    public void UpdateClosestSoulOrPossessible()
    {
        if (this == null)
        {
            return;
        }

        if (_isWaitingForViking)
        {
            return;
        }

        if (Transform == null)
        {
            return;
        }

        PossessableActorBrain actor = null;
        VikingSoul soul = null;

        if (_isWaitingForViking)
        {
            return;
        }

        // The focus is kept, and nothing else changes, while it is interactable, has an
        // InteractionValue above 0.02 and is strictly within PossessionRadius. Squared distances
        // are compared, so a radius of 3 means under 9. Otherwise the focus is dropped.
        if (_interactionFocus != null)
        {
            if (_interactionFocus.CanInteract() && _interactionFocus.InteractionValue > 0.02f)
            {
                float maxRange = GameGod.I.PossessionRadius;
                float maxRangeSquare = maxRange * maxRange;
                float distanceSquare = (Transform.position - _interactionFocus.T.position).sqrMagnitude;
                if (distanceSquare < maxRangeSquare)
                {
                    return;
                }
            }
            _interactionFocus = null;
        }
        // Souls and enemies are scanned only while neither a dead ally nor an interactive element
        // is in reach; either one clears both picks. When a soul and an enemy are both found, only
        // the closer one is kept.
        if (_ressurectionPlayer == null && _interactiveElement == null)
        {
            actor = cameraScript.I.GetClosestPossesable(Transform, GameGod.I.PossessionRadius, DoesNotBelongsToAPlayerAndIsNotABerserkAndCanPossess_Func,
                                              basicConditions:ActorSearchConditions.None) as PossessableActorBrain;

            soul  = cameraScript.I.GetClosestSoul(Transform, GameGod.I.PossessionRadius, CanBeSent_Func);
            
            if (actor != null && soul != null)
            {
                if (cameraScript.I.IsACloserThanB(Transform, soul.Transform, actor.Transform))
                {
                    actor = null;
                }
                else
                {
                    soul = null;
                }
            }
        }
        else
        {
            actor = null;
            soul = null;
        }
        
        SetClosestSoul(soul);
        SetSeducee(actor);
    }

    /// <summary>
    /// Drops every registration this Valkyrie holds on other objects and clears waiting, so
    /// scanning resumes.
    /// </summary>
    public void ResetInteractions()
    {
        if(_previousRessuretionPlayer != null)
        {
            _previousRessuretionPlayer.GetActualPlayer().Valkyrie.RemoveRessurectionPlayer(this);
            _previousRessuretionPlayer = null;
        }
        if (closestSoul != null)
        {
            closestSoul.SetIsValkyrieNearby(this, false);
            closestSoul = null;
        }
        if (previousClosestSoul != null)
        {
            previousClosestSoul.SetIsValkyrieNearby(this, false);
            previousClosestSoul = null;
        }
        if (seducee != null)
        {
            seducee.RemoveCanPossess(this);
            seducee = null;
        }
        if (_previousInteractiveElement != null)
        {
            _previousInteractiveElement.RemoveCanInteract(Player);
            _previousInteractiveElement = null;
        }
        UnmarkWaitingForViking();
    }

    /// <summary>
    /// The nearby flag is refreshed on each call and is on only while the soul has not been sent
    /// yet. The previous soul is cleared only when the pick changes, so a soul that stays closest
    /// keeps its flag.
    /// </summary>
    private void SetClosestSoul(VikingSoul soul)
    {
        closestSoul = soul;

        if (closestSoul != null)
        {
            // only display open souls
            if (!closestSoul.SentAlready())
            {
                 closestSoul.SetIsValkyrieNearby(this, true);
            }
            else
            {
                closestSoul.SetIsValkyrieNearby(this, false);
            }
        }

        if (closestSoul != previousClosestSoul)
        {
            if (previousClosestSoul != null)
            {
                
                previousClosestSoul.SetIsValkyrieNearby(this, false);
            }
                previousClosestSoul = closestSoul;
        }
       
    }

    /// <summary>
    /// Changing to an enemy the actor can't possess leaves the old seducee registered. A null pick
    /// unregisters the current one.
    /// </summary>
    private void SetSeducee(PossessableActorBrain actor)
    {
        if (actor != seducee)
        {
            if (actor != null)
            {
                if (CanPossess(actor))
                {
                    if (seducee != null)
                    {
                        seducee.RemoveCanPossess(this);
                    }

                    actor.AddCanPossess(this);
                    seducee = actor;
                }
            }
            else
            {
                if (seducee != null)
                {
                    seducee.RemoveCanPossess(this);
                    seducee = null;
                }
            }
        }
    }

    /// <summary>
    /// Search filter: accepts only a possessable brain that no player owns, that is not in a death
    /// match and that CanPossess accepts.
    /// </summary>
    private bool DoesNotBelongsToAPlayerAndIsNotABerserkAndCanPossess(ActorBrain actor, Vector3 position)
    {
        PossessableActorBrain possessable = actor as PossessableActorBrain;
        if (possessable == null)
        {
            return false;
        }

        if (possessable.Player != null)
        {
            return false;
        }

        if (possessable.AffectedStats.ActorState == ActorState.InDeathMatch)
        {
            return false;
        }
        
        return CanPossess(possessable);
    }

    public bool IsAlive()
    {
        return _actor.IsAlive();
    }

    /// <summary>
    /// Clears the event hub and both watches, so their handler lists no longer reference this
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        _eventsHub.Clear();
        _eventsHub = null;
        Transform = null;
        _actor = null;
        _player = null;
        _shortWatch.Clear();
        _longWatch.Clear();
        _shortWatch = null;
        _longWatch = null;
    }
}
