/*
 * Represents the soul a viking leaves behind, which a player turns into a freshly spawned viking
 * by filling its sending slider. A soul parented under a VikingBrain links itself as that brain's
 * Soul and waits for WillAppearSoon and Show. A soul with no brain parent reads its reward from a
 * RandomizeVikingSkin parent and can be sent from the start. Sending plays the RunestoneDisabled
 * animation and fires Valkyrie passive events. DelayedSpawn then spawns the reward at the
 * Valkyrie, levels it to her level and seduces it. The parent Spine animation is switched off
 * while idle and back on, highlighted, when a Valkyrie comes near.
 */
using System.Collections;
using Spine;
using UnityEngine;

public class VikingSoul : MonoBehaviour, IHaveEventHub<VikingSoul, SoulEventArgs, SoulEvents>, IInteractive
{
	public virtual EventHub<VikingSoul, SoulEventArgs, SoulEvents> EventHub
	{
		get { return _eventsHub; }
	}
	
	protected EventHub<VikingSoul, SoulEventArgs, SoulEvents> _eventsHub = new EventHub<VikingSoul, SoulEventArgs, SoulEvents>(new SoulEventsComparer());
	public PossessionSlider SendingSlider { get; set; }
	public Transform Transform { get; protected set; }
	public VikingDefinition FreyaReward { get; protected set; }
	/// <summary>
	/// NeedSending gates slider updates in Update; CanBeSent becomes true one frame after Show, or
	/// at Start for a soul without a brain parent.
	/// </summary>
	public bool NeedSending { get; protected set; } = false;
	public bool CanBeSent { get; protected set; } = false;

	private SkeletonAnimation ParentSpineAnimation { get; set; }
	private VikingBrain _actor;
	/// <summary>
	/// Set only in PickReward and never cleared, so a soul yields at most one reward.
	/// </summary>
	private bool _sentAlready;
	private bool _isNearby;

	public Material PossessionHighlightMaterial;

	public GenericEvent<VikingSoul, bool> OnValkyrieNearbyChanged = new GenericEvent<VikingSoul, bool>();
	public GenericEvent<VikingSoul, VikingGods> OnVikingSoulSent = new GenericEvent<VikingSoul, VikingGods>();
	public GenericEvent<VikingSoul> OnVikingSoulRewardsDefined = new GenericEvent<VikingSoul>();
	
	public Valkyrie nearbyValkyrie { get; set; }

	protected virtual void Awake()
	{
		Transform = transform;
	}

	protected virtual void OnEnable()
	{
		// Registers with the camera on every enable; a soul without a VikingBrain parent also
		// raises Shown here, and again from DelayedInvokeRewardDefinition.
		cameraScript.I.RegisterSoul(this);
		
		_actor = GetComponentInParent<VikingBrain>();
		if (_actor == null)
		{
			EventHub.Invoke(this, new SoulEventArgs(SoulEvents.Shown));
		}
	}
	
	protected virtual void Start()
	{
		NeedSending = false;
		Transform = transform;
		GlobalSoulEventsHub.I.Subscribe(this);
		_actor = GetComponentInParent<VikingBrain>();

		if (_actor != null)
		{
			_actor.Soul = this;
			ParentSpineAnimation = _actor.SpineSkeletonAnimation;
		}
		else
		{
			// With no brain parent, the soul can be sent right away and takes its reward type and
			// sex from the RandomizeVikingSkin parent.
			NeedSending = true;
			CanBeSent = true;
			var skinner = GetComponentInParent<RandomizeVikingSkin>();
			FreyaReward = GameGod.I.GetSpecificViking(skinner.VikingDefinition.Type, skinner.VikingDefinition.Sex);
			ParentSpineAnimation = skinner.SpineSkeletonAnimation;
			StartCoroutine(DelayedInvokeRewardDefinition());
		}
	}

	private IEnumerator DelayedInvokeRewardDefinition()
	{
		yield return null; // Wait for next frame so Probability randomisation is done
		InvokeRewardDefinition();
		EventHub.Invoke(this, new SoulEventArgs(SoulEvents.Shown));
		yield return null; // Blink Fix: We wait one more frame because ParentSpineAnimation can also be enabled by OnValkyrieInNearby
		if (_isNearby)
			yield break;
		// The animation is switched off only if no Valkyrie came near during those frames.
		ParentSpineAnimation.enabled = false;
	}
	
	private void Update()
	{
		// The slider advances only while the soul awaits sending and a slider has been assigned.
		if (NeedSending && SendingSlider != null)
		{
			SendingSlider.Update(Time.deltaTime);
		}
	}

	public void PlayerSentAway(VikingSex sex)
	{
		if (sex == VikingSex.Female)
		{
			EventHub.Invoke(this, new SoulEventArgs(SoulEvents.PlayerSentAwayFemale));
		}
		else
		{
			EventHub.Invoke(this, new SoulEventArgs(SoulEvents.PlayerSentAway));
		}
	}
	public void WillAppearSoon()
	{
		NeedSending = true;
		EventHub.Invoke(this, new SoulEventArgs(SoulEvents.WillAppearSoon));
	}
	
	private void InvokeRewardDefinition()
	{
		OnVikingSoulRewardsDefined.Invoke(this);
	}

	/// <summary>
	/// The reward comes from the parent actor's type and sex, so Show needs a VikingBrain parent;
	/// listeners get RewardsDefined before Shown.
	/// </summary>
	public void Show()
	{
		FreyaReward = GameGod.I.GetSpecificViking(_actor.VikingType, _actor.vikingSex); 
		InvokeRewardDefinition();
		
		cameraScript.I.RegisterSoul(this);
		EventHub.Invoke(this, new SoulEventArgs(SoulEvents.Shown));
		StartCoroutine(TimeOut());
	}

	/// <summary>
	/// Undoes WillAppearSoon's flag and drops the camera registration when the owning actor is
	/// reset.
	/// </summary>
	public void Reset()
	{
		NeedSending = false; 
		cameraScript.I.UnRegisterSoul(this);
	}

	private IEnumerator TimeOut()
	{
		// CanBeSent turns true one frame after showing; if the soul is still unsent and no
		// Valkyrie is near after another 2 s, the Spine animation is disabled.
		yield return null;
		CanBeSent = true;
		yield return new WaitForSeconds(2f);
		if (CanBeSent && !_isNearby)
		{
			ParentSpineAnimation.enabled = false;
		}
	}
	
	public void Hide()
	{
	}

	public bool SentAlready()
	{
		return _sentAlready;
	}

	public void SetIsValkyrieNearby(Valkyrie valkyria, bool isNearby)
	{
		// A repeat call with the same state only reapplies the highlight when near; only a change
		// toggles the animation, updates nearbyValkyrie and raises OnValkyrieNearbyChanged.
		if (_isNearby == isNearby)
		{
			if (_isNearby)
				ParentSpineAnimation.SetMaterialOvveride(PossessionHighlightMaterial);
			return;
		}

		_isNearby = isNearby;

		if (_isNearby)
		{
			onIsValkyrieNearby();
		}
		else
		{
			StartCoroutine(onIsValkyrieNearby_NotAnymore());
		}

		// Adds Valkyrie to spawn Viking future (Beard Color)
		nearbyValkyrie = valkyria;
		
		// Event
		OnValkyrieNearbyChanged.Invoke(this, isNearby);
	}

	private void onIsValkyrieNearby()
	{
		// A disabled animation is turned back on so the highlight material can show.
		bool needReEnable = !ParentSpineAnimation.enabled;
		if (needReEnable)
			ParentSpineAnimation.enabled = true;
		
		// Needed for getting the highlight
		ParentSpineAnimation.SetMaterialOvveride(PossessionHighlightMaterial);
	}

	private IEnumerator onIsValkyrieNearby_NotAnymore()
	{
		// Needed to ensure the highlight is cleared when you turn a viking
		ParentSpineAnimation.ResetOvverideMaterial();
		yield return null; // Blink Fix: We wait one more frame because ParentSpineAnimation can also be enabled by OnValkyrieInNearby
		if (_isNearby)
			yield break;
		// A soul already sent keeps animating, so its RunestoneDisabled clip is not cut off here.
		if (_sentAlready)
			yield break;
		ParentSpineAnimation.enabled = false;
	}
	
	
	/// <summary>
	/// On a mastery hit, a summon mastery is counted, 1 is added to the slider, the soul is sent
	/// with mastery and one summoned soul is reported to achievements. On a miss, the slider fails
	/// unless the Valkyrie carries the NoReset mastery tag, and the failure is counted either way.
	/// </summary>
	public void TrySendToFreyaMasterfully(VikingPlayer vikingPlayer)
	{
		if (SendingSlider.CheckMastery())
		{
			vikingPlayer.PlayerProfile.levelStatistics.summonMastery++;
			SendingSlider.Add(1);
			SendToFreya(vikingPlayer, true);
			GameProfileManager.Instance.globalProfile.achievementStats.UpdateStats(
				new DFVAchievements.AchievementStatsChangedArgs(DFVAchievements.AchievementReportType.SOULS_SUMMONED,
					1, 0));
		}
		else
		{
			if (!vikingPlayer.StatEffectManager.IsTagSet(vikingPlayer.Valkyrie.Actor,
				    EffectTags.Valkyrie_Passive_MasterySummon_NoReset))
			{
				SendingSlider.Fail();
			}

			vikingPlayer.PlayerProfile.levelStatistics.summonMasteryFailed++;
		}
	}

	public Transform T
	{
		get { return Transform; }
	}
	
	public float InteractionValue
	{
		get { return SendingSlider != null ? SendingSlider.Value : 0; }
	}
	public bool TryInteract(VikingPlayer player)
	{
		return TrySendToFreya(player);
	}

	public bool CanInteract()
	{
		// Interaction ends once the soul is sent or its object is inactive in the hierarchy.
		return !_sentAlready && gameObject != null && gameObject.activeInHierarchy;
	}

	public bool TrySendToFreya(VikingPlayer vikingPlayer)
	{
		// Adds this player's summoning influence; a true result from Add triggers a normal,
		// non-mastery send.
		if(SendingSlider.Add(vikingPlayer.GetSeduceInfluence(SeductionInteractions.Summoning)))
		{
			SendToFreya(vikingPlayer, false);
			return true;
		}
		else
		{
			return false;
		}
	}
	public void SendToFreya(VikingPlayer vikingPlayer, bool mastery)
	{
		// Guards against a second send; the flag itself is set in PickReward.
		if (_sentAlready)
			return;


		
		EventHub.Invoke(this, new SoulEventArgs(SoulEvents.SentToFreya));
		OnVikingSoulSent.Invoke(this, VikingGods.Freya);
		
		
		PickReward(vikingPlayer, FreyaReward, mastery );

	}

	private void PickReward(VikingPlayer vikingPlayer, VikingDefinition reward, bool mastery)
	{
		// The animation may have been disabled while idle, so it is re-enabled before the
		// RunestoneDisabled clip is set.
		if(!ParentSpineAnimation.enabled)
			ParentSpineAnimation.enabled = true;
		
		var track = ParentSpineAnimation.state.SetAnimation(0, "RunestoneDisabled", false);
		
		// When the one-shot clip completes, the handler unsubscribes and disables the animation
		// two frames later.
		track.Complete += OnDeathAnimationFinished;

		EventHub.Invoke(this, new SoulEventArgs(SoulEvents.Sent));

		_sentAlready = true;
		CanBeSent = false;

		// Mastery picks the master-soul passive by the reward's sex; a normal send raises the
		// soul-visited passive.
		if (mastery)
		{
			if (reward.Sex == VikingSex.Female)
			{
				vikingPlayer.Valkyrie.EventHub.Invoke(vikingPlayer.Valkyrie, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.ActivateValkyriePassiveSummonMasterSoul2));
			}
			else
			{
				vikingPlayer.Valkyrie.EventHub.Invoke(vikingPlayer.Valkyrie, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.ActivateValkyriePassiveSummonMasterSoul));
			}
		}
		else
		{
			vikingPlayer.Valkyrie.EventHub.Invoke(vikingPlayer.Valkyrie, new EventHubArgument<ValkyrieEvents>(ValkyrieEvents.ActivateValkyriePassiveSoulVisited));
		}
		
		// The Valkyrie stays marked as waiting until DelayedSpawn unmarks her after seducing the
		// new viking.
		vikingPlayer.Valkyrie.MarkAsWaitingForViking();
		StartCoroutine(DelayedSpawn(vikingPlayer, reward, mastery));
	}
	
	private void OnDeathAnimationFinished (Spine.AnimationState state, int trackIndex, int loopCount) {
		Spine.TrackEntry entry = state.GetCurrent(trackIndex);
		entry.Complete -= OnDeathAnimationFinished;
		StartCoroutine(DeathAnimationFinishedWait());
		
	}
	private IEnumerator DeathAnimationFinishedWait()
	{
		yield return null;
		yield return null; // Freezes sometimes if we do not wait one more frame: Cant Resolve Bone

		ParentSpineAnimation.enabled = false;
	}
	
	private IEnumerator DelayedSpawn(VikingPlayer vikingPlayer, VikingDefinition reward, bool mastery)
	{

		if (mastery)
		{
			yield return new WaitForSeconds(GameGod.I.MasteryRewardDelay);
		}
		else
		{
			yield return new WaitForSeconds(GameGod.I.RewardDelay);
		}

		// The soul or its Valkyrie may be gone after the delay, and either case ends the spawn.
		if (gameObject == null)
		{
			yield break;
		}

		if (!vikingPlayer.Valkyrie.IsAlive())
		{
			yield break;
		}
		
		Color hairColor;

		// With more than one viking player, the spawning player's beard colour is used; otherwise
		// the dead actor's hair colour; otherwise a random colour.
		if (GameplayPlayersManager.Instance.VikingPlayers.Count > 1)
		{
			hairColor = GameGod.I.GetBeardColor(vikingPlayer.PlayerProfile.colorType);
		}
		else if (_actor != null && _actor.HairColor != null) // Can be null in Editor
		{
			hairColor = _actor.HairColor.Value;
		}
		else //just  incase
		{
			hairColor = GameGlobals.EnumerableExtension.PickRandom(GameGlobals.Global.hairColors);
		}

		vikingPlayer.VibrateSummon();
		
		PossessableActorBrain possessable = null;

		// SpawnViking fills the container, which is read only after that coroutine has finished.
		var ret = new SimpleContainer<PossessableActorBrain>();
		yield return StartCoroutine(GameGod.I.SpawnViking(ret, reward.Type, reward.Sex, hairColor, vikingPlayer.Valkyrie.transform.position));
		possessable = ret.Value;
		
		possessable.MakeShortImmortal();
		if (_actor != null && !string.IsNullOrEmpty(_actor.StoryActorName))
		{
			possessable.SetStoryActorName(_actor.StoryActorName);
		}
		// This waits for the disire to pop, and the Valkyrie to animate into sacrifice before doing things like ECAPE_VELOCCITY
		yield return StartCoroutine(possessable.MarkAsGodSent());

		cameraScript.I.UnRegisterSoul(this);
		NeedSending = false;
		// Level up character to actual Valkyrie level
		int vl = Mathf.RoundToInt(vikingPlayer.Valkyrie.Actor.GetAdditiveBonus(Stat.Level));
		possessable.LevelManager.Init(possessable.SpineSkeletonAnimation);
		
		vl = Mathf.Clamp(vl, 0, possessable.LevelManager.LevelingData.Count - 1);
		while (possessable.LevelManager.CurrentLevel < vl)
		{
			possessable.LevelManager.ForceLevelUp();
		}
		
		// The Valkyrie is checked again because the spawn and god-sent waits span several frames.
		if (!vikingPlayer.Valkyrie.IsAlive())
		{
			yield break;
		}

		possessable.Seduce(mastery, vikingPlayer);
		vikingPlayer.Valkyrie.UnmarkWaitingForViking();
	}

	/// <summary>
	/// Clears and drops every event hub and listener list so subscribers are released along with
	/// the soul.
	/// </summary>
	protected virtual void OnDestroy()
	{
		nearbyValkyrie = null;
		
		ParentSpineAnimation = null;
		_actor = null;

		_eventsHub.Clear();
		_eventsHub = null;

		OnVikingSoulRewardsDefined.Clear();
		OnVikingSoulRewardsDefined = null;

		OnVikingSoulSent.Clear();
		OnVikingSoulSent = null;

		OnValkyrieNearbyChanged.Clear();
		OnValkyrieNearbyChanged = null;

		Transform = null;

		SendingSlider = null;
	}
}
