/*
 * Collects points during a running encounter. Once they pass a goal based on player count, it
 * switches into a berserk mode that applies a randomly drawn effects event to living berserker
 * players and to enemies. Update dispatches through a delegate: CalmUpdate runs while counting and
 * BerserkUpdate runs while the mode is active. EnterBerserkMode and ExitBerserkMode swap that
 * delegate. The counter, goal and remaining event pool are static, so they carry over between
 * director instances. Listeners receive the enter and exit events through EventHub.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BerserkDirector : MonoBehaviour, IHaveEventHub<BerserkDirector, EventHubArgument<BerserkDirectorEvents>, BerserkDirectorEvents>
{
	public EffectsEventData[] Events;
	/// <summary>
	/// Pool of events not yet drawn. When it is empty it is refilled from Events and shuffled, so
	/// each event is used once before any repeats.
	/// </summary>
	private static List<EffectsEventData> _events;
	
	protected EventHub<BerserkDirector, EventHubArgument<BerserkDirectorEvents>, BerserkDirectorEvents> _eventsHub = new EventHub<BerserkDirector, EventHubArgument<BerserkDirectorEvents>, BerserkDirectorEvents>(new BerserkDirectorEventsComparer());
	public EventHub<BerserkDirector, EventHubArgument<BerserkDirectorEvents>, BerserkDirectorEvents> EventHub
	{
		get { return _eventsHub; }
	}

	public static bool Exist;

	public EffectsEventData CurrentEvent { get; protected set; }

	public static BerserkDirector I { get; protected set; }

	public float PointsPerPlayer = 500;
	public bool PlayEventIntroduction = true;

	/// <summary>
	/// -1 means the goal has not been computed yet; Start sets it only while it is negative.
	/// </summary>
	private static float _goal = -1;
	private static float _counter;
	private float _coolDown;

	public bool BerserkModeActivated { get; protected set; }

	private List<ActorBrain> _berserkers = new List<ActorBrain>();

	private System.Action _update;

	private Encounter _lastEncounterBerserked;

	private IEnumerator Start()
	{
		I = this;
		Exist = true;
		// Halves the counter carried over from an earlier director, e.g. 800 becomes 400.
		BerserkDirector._counter *= 0.5f;
		// Assigned before the wait below, so Update can run CalmUpdate during the frames Start
		// spends waiting.
		_update = CalmUpdate;

		// This coroutine yields one frame at a time until the lobby manager exists, because the
		// pool setup and subscriptions below need it.
		while (LobbyPlayersManager.Instance == null)
		{
			yield return null;
		}

		if (_events == null || _events.Count == 0)
		{
			_events = new List<EffectsEventData>(Events);
			_events.Shuffle();
		}

		LobbyPlayersManager.Instance.PlayerJoined.Add(OnPlayerCountChanged);
		LobbyPlayersManager.Instance.PlayerDisconnected.Add(OnPlayerCountChanged);

		if (BerserkDirector._goal < 0)
		{
			// Example: 3 lobby players × 500 PointsPerPlayer gives a goal of 1500.
			BerserkDirector._goal = LobbyPlayersManager.Instance.LobbyPlayers.Count * PointsPerPlayer;
		}
	}

	/// <summary>
	/// Recomputes the goal from the current lobby count, whichever player joined or left.
	/// </summary>
	private void OnPlayerCountChanged(LobbyPlayer p)
	{
		BerserkDirector._goal = LobbyPlayersManager.Instance.LobbyPlayers.Count * PointsPerPlayer;
	}
	
	/// <summary>
	/// Points are dropped while berserk mode is active or when no unfinished encounter is running.
	/// </summary>
	public void Add(float points)
	{
		if (BerserkModeActivated)
		{
			return;
		}
		Encounter encounter = EncounterManager.I.Encounter;
		if (encounter == null || encounter.IsFinished)
		{
			return;
		}

		_counter += points;
	}

	void CalmUpdate()
	{
		// The goal > 0 guard keeps the mode from triggering while the goal is still -1 or is 0 for
		// an empty lobby.
		if (_counter > BerserkDirector._goal && BerserkDirector._goal > 0)
		{
			Encounter encounter = EncounterManager.I.Encounter;
			if (encounter != null && !encounter.IsFinished)
			{
				// do not allow entering berserk mode two times during single encounter
				if (_lastEncounterBerserked == encounter)
				{
					return;
				}
				if (!encounter.CanEnterBerserkMode())
				{
					return;
				}
				// Entry needs an encounter below 70% progress that is past its first wave.
				if (encounter.GetProgress() < 0.7f && encounter.GetWaveNumber() > 1) // does not allow very long encounters cause the climax for 2 players in rune arena can last for 7 minutes...
				{
					List<VikingPlayer> vikings = GameplayPlayersManager.Instance.VikingPlayers;
					int berserkers = 0;
					foreach (VikingPlayer vikingPlayer in vikings)
					{
						if (vikingPlayer.Actor.ActorType == ActorType.Berserker && vikingPlayer.Actor.IsAlive())
						{
							berserkers += 1;
						}
					}
					// At least half of the vikings must be living berserkers. With 3 vikings the
					// threshold is 1.5, so 2 are needed.
					if (berserkers >= vikings.Count * 0.5f)
					{
						// The counter is reset and the encounter is remembered before entering, so
						// the check above blocks a second entry in the same encounter.
						BerserkDirector._counter = 0;
						_lastEncounterBerserked = encounter;
						EnterBerserkMode();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Ends the mode when the encounter finishes or when every tracked berserker has died.
	/// </summary>
	void BerserkUpdate()
	{
		if (EncounterManager.I.Encounter.IsFinished)
		{
			ExitBerserkMode();
			return;
		}
		if (_berserkers.Count == 0)
		{
			ExitBerserkMode();
			return;
		}
	}
	
	private void Update()
	{
		_update.Invoke();
	}

	/// <summary>
	/// ContextMenu lets this be run from the component's inspector menu.
	/// </summary>
	[ContextMenu("Manually enter berserk mode")]
	void EnterBerserkMode()
	{
		BerserkModeActivated = true;
		_berserkers.Clear();

		if (_events == null || _events.Count == 0)
		{
			_events = new List<EffectsEventData>(Events);
			_events.Shuffle();
		}

		// Drawing and then removing takes events without replacement from the shared pool.
		EffectsEventData cEvent = _events.RandomElement();
		_events.Remove(cEvent);
		CurrentEvent = cEvent;
		
		List<VikingPlayer> vikings = GameplayPlayersManager.Instance.VikingPlayers;
		foreach (VikingPlayer vikingPlayer in vikings)
		{
			if (vikingPlayer.Actor.ActorType == ActorType.Berserker && vikingPlayer.Actor.IsAlive())
			{
				vikingPlayer.Actor.UseDeathsDoor = CurrentEvent.UseDeathsDoor;
				// The one-time death subscription removes the berserker from _berserkers, and
				// BerserkUpdate exits once that list is empty.
				vikingPlayer.Actor.Died.AddOneTime(OnBerserkerDeath);
				_berserkers.Add(vikingPlayer.Actor);
				foreach (EffectDefinitionObject effectDefinition in cEvent.PlayersEffects)
				{
					EffectBehaviour effect = GameGod.I.EffectTriggered(vikingPlayer.Actor, null, effectDefinition.Effect, null);
				}
			}
		}

		if (cEvent.EnemiesEffects.Length > 0)
		{
			// Enemies that are null or not alive and active are skipped, as are those whose pool
			// name starts with dwarfGlory.
			ActorBrain[] enemies = cameraScript.I.GetAllEnemies(true);
			foreach (ActorBrain enemy in enemies)
			{
				if (enemy == null)
				{
					continue;
				}
				if (!enemy.IsAliveAndActive())
				{
					continue;
				}

				if (enemy.PoolName.StartsWith("dwarfGlory")) // exclude glory dwarf
				{
					continue;
				}

				foreach (EffectDefinitionObject effectDefinition in cEvent.EnemiesEffects)
				{
					EffectBehaviour effectBehaviour = GameGod.I.EffectTriggered(enemy, null, effectDefinition.Effect, null);
				}
			}
		}
		
		_eventsHub.Invoke(this, new EventHubArgument<BerserkDirectorEvents>(BerserkDirectorEvents.BerserkModeEntered));

		if (PlayEventIntroduction && CurrentEvent.Intro != null)
		{
			BerserkIntroductionManager.I.PlayIntroduction(CurrentEvent.Intro);
		}

		if (RecorderAdder.Exist)
		{
			RecorderAdder.I.Save();
		}
		
		_update = BerserkUpdate;
	}

	void OnBerserkerDeath(ActorBrain actor, DeathHandler handler)
	{
		_berserkers.Remove(actor);
	}

	void ExitBerserkMode()
	{
		// Only berserkers still tracked (the ones still alive) lose their BerserkMode effects and
		// are unsubscribed. UseDeathsDoor below is reset to true for every berserker viking, dead
		// or alive.
		foreach (ActorBrain berserker in _berserkers)
		{
			berserker.RemoveEffects(EffectSource.BerserkMode);
			berserker.Died.Remove(OnBerserkerDeath);
		}
		
		BerserkModeActivated = false;
		CurrentEvent = null;
		_berserkers.Clear();
		List<VikingPlayer> vikings = GameplayPlayersManager.Instance.VikingPlayers;
		foreach (VikingPlayer vikingPlayer in vikings)
		{
			if (vikingPlayer.Actor.ActorType == ActorType.Berserker)
			{
				vikingPlayer.Actor.UseDeathsDoor = true;
			}
		}
		
		_eventsHub.Invoke(this, new EventHubArgument<BerserkDirectorEvents>(BerserkDirectorEvents.BerserkModeExit));

		_update = CalmUpdate;
	}

	/// <summary>
	/// The static instance and Exist flag are cleared only if this object is the registered one, so
	/// a newer director is left in place.
	/// </summary>
	void OnDestroy()
	{
		if (I == this)
		{
			I = null;
			BerserkDirector.Exist = false;
		}

		_lastEncounterBerserked = null;
		
		if (LobbyPlayersManager.Instance != null)
		{
			LobbyPlayersManager.Instance.PlayerJoined.Remove(OnPlayerCountChanged);
			LobbyPlayersManager.Instance.PlayerDisconnected.Remove(OnPlayerCountChanged);
		}
	}

	/// <summary>
	/// Applies the active event's enemy effects to a single enemy, using the same dwarfGlory
	/// exclusion as EnterBerserkMode. It does nothing while CurrentEvent is null, which is the case
	/// outside berserk mode.
	/// </summary>
	public void ApplyEventToEnemy(ActorBrain enemy)
	{
		if (CurrentEvent == null)
		{
			return;
		}
		
		if (enemy.PoolName.StartsWith("dwarfGlory")) // exclude glory dwarf
		{
			return;
		}
		
		if (CurrentEvent.EnemiesEffects.Length > 0)
		{
			foreach (EffectDefinitionObject effectDefinition in CurrentEvent.EnemiesEffects)
			{
				EffectBehaviour effectBehaviour = GameGod.I.EffectTriggered(enemy, null, effectDefinition.Effect, null);
			}
		}
	}
}

/// <summary>
/// Equality comparer the EventHub uses for BerserkDirectorEvents keys; an event's hash is its enum
/// value cast to int.
/// </summary>
public struct BerserkDirectorEventsComparer : IEqualityComparer<BerserkDirectorEvents>
{
	public bool Equals(BerserkDirectorEvents x, BerserkDirectorEvents y)
	{
		return x == y;
	}

	public int GetHashCode(BerserkDirectorEvents obj)
	{
		return (int) obj;
	}
}
