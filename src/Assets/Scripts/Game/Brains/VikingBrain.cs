/*
 * Drives a player-possessable viking actor: it scales stats from the player profile, runs the
 * glorious-death handover to the attached VikingSoul, drops carried potions on death and plays a
 * victory walk-off. When the glorious death starts, the soul is told WillAppearSoon; once the
 * ragdoll rests, it gets Show, the ragdoll is removed and DIED_GLORIOUS is raised. GoBerserk makes
 * the same soul calls at once. Threat gathering runs only while no player possesses the actor, and
 * cameraScript registration follows the actor's life and death.
 */
using System.Collections;
using Apex.Steering;
using UnityEngine;
using Spine;
using Apex;

public class VikingBrain : PossessableActorBrain
{
	/// <summary>
	/// Set by VikingSoul.Start when the soul is a child of this actor; the glorious-death and
	/// berserk paths call it without a null check, so they rely on that link.
	/// </summary>
	public VikingSoul Soul { get; set; }
	
	public VikingTypes VikingType;
	public VikingSex vikingSex;
	private Coroutine _victoryAnimationRoutine;
	[SpineAnimation("", "SpineSkeletonAnimation")]
	public string Victory;

	protected override void Awake()
	{
		base.Awake();
		_ragdollColliderLayer = 17;
		ActorType = ActorType.VIKING;
	}

	protected override void OnSeduced(bool mastery, VikingPlayer seducer)
	{
		// A mastery seduction raises no passive here; a plain one picks the female or male
		// summon-soul passive by this viking's sex.
		if(!mastery)
		{
			if (vikingSex == VikingSex.Female)
			{
				seducer.Valkyrie.EventHub.Invoke(seducer.Valkyrie, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.ActivateValkyriePassiveSummonSoul2));
			}
			else
			{
				seducer.Valkyrie.EventHub.Invoke(seducer.Valkyrie, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.ActivateValkyriePassiveSummonSoul));
			}
		}		
	}

	protected override void ResetStatsAndBalance()
	{
		base.ResetStatsAndBalance();
		// The god-mode cheat stacks a flat attack bonus on top of the freshly reset values.
		if(GameGlobals.Cheats.godMode)
			atk += 30000;
	}
	
	public override void ResetActor()
	{
		base.ResetActor();
		if (Soul != null) 
			Soul.Reset();
		// The hair colour is picked once and kept across later resets, so a reused actor keeps its
		// look.
		if (!_hairColor.HasValue)
			_hairColor = GameGlobals.EnumerableExtension.PickRandom(GameGlobals.Global.hairColors);
		SetHairColor((Color) _hairColor);
	}

	protected override void OnGloriousDeathRagdollRested()
	{
		base.OnGloriousDeathRagdollRested();
		// Show defines the soul's reward and registers it with the camera before the ragdoll goes
		// away, so the soul is present when DIED_GLORIOUS fires.
		Soul.Show();

		if (_ragdoll != null && _ragdoll.IsActive)
		{
			_ragdoll.Remove();
			// _ragdollCounter tracks active ragdolls, so each removal lowers it by one.
			_ragdollCounter--;
		}

		EventHub.Invoke(this, new ActorEventsArgs(ActorEvents.DIED_GLORIOUS));
	}

	protected override void OnGloriousDeath()
	{
		base.OnGloriousDeath();
		Soul.WillAppearSoon();
	}

	protected override void ApplyRagdoll(DeathHandler handler)
	{
		base.ApplyRagdoll(handler);
	}

	/// <summary>
	/// Attack, defence and spirit each grow by base times profile stat times the runes ratio,
	/// rounded up; attack and health also add ten per player level. Example: level 3, attack stat
	/// 20, ratio 0.01 gives (20 + 30) × 0.01 = 0.5, so baseAtk 10 becomes 10 + ceil(5) = 15.
	/// Stamina adds the profile value directly.
	/// </summary>
	protected override void SetBaseStats(MCStorage.PlayerProfile profile)
	{
		var playerLevel = profile.GetPlayerLevel();
		
		var levelBonus = playerLevel * 10f;
		var statsRatio = GameGod.I.BalancingData.RunesStatBonusRatio;
		var healthRatio = GameGod.I.BalancingData.RunesStatBonusRatioHealth;
		
		var atkBonus = (profile.stats.attack + levelBonus) * statsRatio;
		var healthBonus = (profile.stats.hp + levelBonus) * healthRatio;
		var defBonus = profile.stats.defence * statsRatio;
		var spiritBonus = profile.stats.spirit * statsRatio;
		
		atk = baseAtk + Mathf.CeilToInt(baseAtk * atkBonus);
		def = baseDef + Mathf.CeilToInt(baseDef * defBonus);
		spirit = baseSpirit + Mathf.CeilToInt(baseSpirit * spiritBonus);
		
		hp = baseHp + Mathf.CeilToInt(baseHp * healthBonus);
		
		stamina = baseStamina + profile.stats.stamina;
		StaminaManager.Init(stamina, GameGod.I.BaseStaminaRegenTime, this);

		// An existing life brain keeps its health fraction under the new maximum: 50 of 100 with a
		// new hp of 150 becomes 75 of 150, truncated to int.
		if (LifeBrain != null)
		{
			var hpRatio = (float) LifeBrain.hp / LifeBrain.maxHp;
			var newHp = (float) hp * hpRatio;
			LifeBrain.hp = (int) newHp;
			LifeBrain.maxHp = hp;
			LifeBrain.def = def;
		}

	}

	/// <summary>
	/// Waits half a second, then checks each frame until the ragdoll root's x velocity has stayed
	/// at or below 0.05 for 0.75 s in a row, or 5 s have passed in total.
	/// </summary>
	private IEnumerator WaitUntilStoppedOnX()
	{
		
		var d = 0.5f;
        // Pooled WaitForSeconds: the instance goes back to the pool under the same duration once
        // the wait ends.
        var w = WaitForSecondsPool.New(d);
        yield return w;
        WaitForSecondsPool.Store(w, d);
        
        float safeTimeCounter = 0;
        float timeCounter = 0;
        float safeTimeMax = 0.75f;
        float timeMax = 5f;
        while(safeTimeCounter < safeTimeMax && timeCounter < timeMax)
        {
	        var vel = _ragdoll.RootRigidbody.velocity.x;

	        var dt = Time.deltaTime;
	        if (vel > 0.05f)
		        safeTimeCounter = 0;
	        else
		        safeTimeCounter += dt;

	        timeCounter += dt;
	        yield return null;
        }

	}

	/// <summary>
	/// Runs the soul handover immediately: the actor is killed, the soul gets the sent-away event
	/// for this sex, is marked as needing sending and shown, then RAGDOLL_REMOVED and DIED_GLORIOUS
	/// are raised in that order.
	/// </summary>
	protected override void GoBerserk()
	{
		_ragdoll = null;

		ResetShortImmortal();
		LifeBrain.KillMe();
		PlayRagdollRestedDeathGloriousAnimation();
		Soul.PlayerSentAway(vikingSex);
		Soul.WillAppearSoon();
		Soul.Show();

		if (_ragdoll != null && _ragdoll.IsActive)
		{
			_ragdoll.Remove();
			_ragdollCounter--;
		}
		
		EventHub.Invoke(this, new ActorEventsArgs(ActorEvents.RAGDOLL_REMOVED));
		EventHub.Invoke(this, new ActorEventsArgs(ActorEvents.DIED_GLORIOUS));

		
	}

	/// <summary>
	/// The coroutine handle is kept so OnDestroy can stop it; an empty Victory name only logs an
	/// error.
	/// </summary>
	public void PlayVictoryAnimation()
	{
		if(!string.IsNullOrEmpty(Victory))
			_victoryAnimationRoutine = StartCoroutine(VictoryAnimationRoutine());
		else
			Debug.LogError("Brakuje animacji Voctory w "+gameObject.name);
	}

	protected IEnumerator VictoryAnimationRoutine()
	{
		
		// A viking still in the need-rescue idle stands up first and gets 0.9 s for that
		// transition before the victory animation replaces it.
		if (SpineSkeletonAnimation.AnimationName == NeedRescueIdle)
		{
			TransitionToStandingPose(false);
			
			var d = 0.9f;
            var w = WaitForSecondsPool.New(d);
            yield return w;
            WaitForSecondsPool.Store(w, d);
		}
		
		// The victory animation loops on track 0 and plays for 1.9 s before the walk state is
		// reset.
		var animationTrackEntry = SpineSkeletonAnimation.state.SetAnimation(0, Victory, true);
		animationTrackEntry.TimeScale = 1;
		
		var d2 = 1.9f;
        var w2 = WaitForSecondsPool.New(d2);
        yield return w2;
        WaitForSecondsPool.Store(w2, d2);
        
        Locomotion.ResetWalkState();
        
        // A random 0.1–0.5 s pause staggers the departure of vikings celebrating together.
        d2 = UnityEngine.Random.Range(0.1f, 0.5f);
        w2 = WaitForSecondsPool.New(d2);
        yield return w2;
        WaitForSecondsPool.Store(w2, d2);
        
		if(Player != null)
			Player.StopCameraFollowing();

		var steerable = GetComponent<SteerableUnitComponent>();
		if (steerable != null)
			steerable.enabled = true;

		if (_unitFacade == null)
			_unitFacade = UnityExtensions.GetUnitFacade(this);
		
		if (_unitFacade != null)
		{
			_unitFacade.Resume();

			var so = new SeekOrder();
			so.Initialize(this);
			// Seek target is 35 units right of the current camera x, at y 0 and this actor's own
			// z; for example, camera x 100 gives (135, 0, z).
			so.Seek(new Vector3(GameGlobals.Global.ActualCameraPosition.x, 0, 0) + new Vector3(35, 0, 0) + new Vector3(0, 0, Transform.position.z));

			// The seek order is stepped by hand each frame until the actor is no longer visible
			// within a margin of 2, and a possessing player's Valkyrie follows along.
			while (IsVisible(2f))
			{
				so.Update();

				if (Player != null)
				{
					Player.Valkyrie.MoveToFollow(Transform, FacingVector);
				}
				yield return null;
			}
			
		}
		else
		{
			Debug.LogErrorFormat("VikingBrain.VictoryAnimationRoutine() unitFacade is null and could not be found on actor: {0}", gameObject.name);
		}

	}

	protected override void EnqueueForCleanup()
	{
		//NOP
	}

	/// <summary>
	/// Health is stored as a fraction of max, so 30 of 120 is saved as 0.25.
	/// </summary>
	public MCStorage.StoredViking Serialize()
	{
		var data = new MCStorage.StoredViking();
		data.SetStoredViking(VikingType, LevelManager.CurrentLevel, HairColor.Value, LifeBrain.hp / (float)LifeBrain.maxHp, LevelManager.Exp, StoryActorName, vikingSex, enemiesKilledByThisChar, potionIDs);
		return data;
	}

	protected override void OnDestroy()
	{
		// Stops the victory walk-off before base teardown so it does not keep driving a destroyed
		// actor.
		if (_victoryAnimationRoutine != null)
		{
			StopCoroutine(_victoryAnimationRoutine);
			_victoryAnimationRoutine = null;
		}

		potionIDs.Clear();
		potionEffects.Clear();
		Soul = null;
		
		base.OnDestroy();
	}

	protected override void OnDeathAnimationFinished()
	{
		//NOP
	}

	protected override void UpdateThreatEngine()
	{
		// A possessed viking gathers no threat; for AI vikings, the closest enemy within 30 under
		// the Dying search condition and the closest enemy within 30 each add one threat.
		if(Player != null)
			return;

		base.UpdateThreatEngine();

		var enemy = cameraScript.I.GetClosestEnemy(transform, 30, null, ActorSearchConditions.Dying);
		if(enemy!=null)
			AddThreat(enemy, 1);

		enemy = cameraScript.I.GetClosestEnemy(transform, 30);
		if (enemy != null)
			AddThreat(enemy, 1);
	}

	protected override void OnActorDeath(DeathHandler handler)
	{
		// A death through disabling clears carried potions. A kill credited to another player
		// drops all of them. A kill by this viking's own player, or by a source with no player,
		// drops each potion with the PotionDropChange bonus as its chance, or clears them all when
		// that bonus is not positive. With no damage source, the list is left as is.
		if (handler.ThroughDisabling == false)
        {
            if (handler.DamageSource != null)
            {
                var killer = handler.DamageSource.GetActualPlayer();

                if (killer != null && killer != Player)
                {
                    StartCoroutine(DropPotions());
                }
                else
                {
	                var potionDropChance = GetAdditiveBonus(Stat.PotionDropChange);

	                if (potionDropChance > 0)
	                {
		                StartCoroutine(DropPotions(potionDropChance));
	                }
	                else
	                {
						potionIDs.Clear();
	                }

                }
            }
		}
		else
		{
			potionIDs.Clear();
		}

		// Remove potion effect
		foreach (var potionEffect in potionEffects)
		{
			potionEffect.Remove();
		}
		potionEffects.Clear();

		base.OnActorDeath(handler);

		// Unregistering in camera
		if (cameraScript.I != null)
			cameraScript.I.UnRegisterViking(this);
	}

	/// <summary>
	/// Drops every carried potion, one per frame, each with a 50/50 random flag, then empties the
	/// list.
	/// </summary>
	private IEnumerator DropPotions()
	{
		foreach (var potion in potionIDs)
		{
			PotionEffectManager.I.DropPotion(potion, Random.value > 0.5f, Transform.position);
			yield return null;
		}
		potionIDs.Clear();
	}

	/// <summary>
	/// Each potion drops when chance &gt;= Random.value, so 0.3 drops about 30% of them and 1 or
	/// more drops all; a frame is yielded only after a drop, and the list is emptied either way.
	/// </summary>
	private IEnumerator DropPotions(float chance)
	{
		foreach (var potion in potionIDs)
		{
			var randomValue = Random.value;
			if (chance >= randomValue)
			{
				PotionEffectManager.I.DropPotion(potion, Random.value > 0.5f, Transform.position);
				yield return null;
			}
		}
		potionIDs.Clear();
	}
	
	protected override void SetupStaminaMager()
	{
		StaminaManager = new StaminaManager();
	}

	protected override void RegisterInCamera()
	{
		//Registering in camera
		if (cameraScript.I != null)
			cameraScript.I.RegisterViking(this);
	}

	protected override void UnregisterFromCamera()
	{
		// Unregistering in camera
		if (cameraScript.I != null)
			cameraScript.I.UnRegisterViking(this);
	}

	public override bool Attack(Transform target)
	{
		ComboStep combo = null;
		// When weighted AI attack chances are configured, one is picked at random; otherwise the
		// default AI attack is used, after setting aiAtkTime to -0.1.
		if (ComboManager.AIUseAttackChance.Count > 0)
		{
			var weak = ComboManager.AIUseAttackChance.GetRandomByChance().Item;
			combo = Act(weak, ComboManager.CanAICombo);
		}
		else
		{
			aiAtkTime = -0.1f;
			combo = Act(ComboManager.DefaultAIAttack, ComboManager.CanAICombo, false, true);
		}
		

		
		// A returned combo step means the attack started: the weak animation is skipped ahead next
		// frame and the actor is turned toward the target.
		if (combo != null)
		{
			StartCoroutine(SkipToWeakAnimationNextFrame());
			ForceLookAt(target);
			LookAt(target, 0.1f);
			return true;
		}
		else
		{
			return false;
		}
	}
	
}
