using UnityEngine;

/// <summary>
/// Answers condition and affiliation queries from the Stats given to the constructor or to Init.
/// Every check assumes Init has run and Clear has not.
/// </summary>
public class ConditionManager : IConditionManager 
{
	Stats _stats;

	public ConditionManager(Stats stats)
	{
		Init(stats);
	}

	public ConditionManager() 
	{

	}

	#region Conditions checks
	public bool CheckWalkState(WalkState flag)
	{
		return flag.IsFlagSet(_stats.WalkState);
	}

	public bool CheckWalkMode(WalkMode flag)
	{
		return flag.IsFlagSet(_stats.WalkMode);
	}

	/// <summary>
	/// GroundedMode is matched exactly, not as a flag. Any accepts every state.
	/// </summary>
	public bool CheckGrounded(GroundedMode flag)
	{
		if (flag == GroundedMode.Any)
		{
			return true;
		}

		if (_stats.GroundedMode == flag)
		{
			return true;
		}

		return false;
	}

	public bool CheckVikingState(ActorState flag)
	{
		return flag.IsFlagSet(_stats.ActorState);
	}
	#endregion


	public void Init(Stats stats)
	{
		_stats = stats;
	}

	/// <summary>
	/// All four conditions must pass, and the first failing one ends the check.
	/// </summary>
	public bool CheckComboConditions(ComboCondition conditions)
	{
		if(!CheckWalkState(conditions.WalkState))
		{
			return false;
		}

		if(!CheckVikingState(conditions.VikingState))
		{
			return false;
		}

		if(!CheckWalkMode(conditions.WalkMode))
		{
			return false;
		}

		if(!CheckGrounded(conditions.GroundedMode))
		{
			return false;
		}

		return true;
	}


	/// <summary>
	/// Rules are checked in order and the first match wins, so moving a block changes results.
	/// Ownership comes first, then creature types, then actor states.
	/// </summary>
	public bool IsFriendlyTowards(ActorBrain me, ActorBrain otherActor)
	{
		var otherStats = otherActor.AffectedStats;

		/** Owned actors that are on the same side are always friendly to each other */
		if (me.Player == otherActor.Player && me.Player != null)
		{
			return true;
		}

		if (me.Player == otherActor.OriginPlayer && me.Player != null)
		{
			return true;
		}

		
		if (me.OriginPlayer == otherActor.Player && me.OriginPlayer != null)
		{
			return true;
		}

		// Enemy and Npc actors return true for EnemyPlyable before friendly fire is considered.
		if (_stats.CreatureType == CreatureType.Enemy || _stats.CreatureType == CreatureType.Npc)
		{
			if (otherStats.CreatureType == CreatureType.EnemyPlyable)
			{
				return true;
			}
		}

		/** Evil buildings are always enemies */
		if (otherStats.CreatureType == CreatureType.EvilBuilding)
		{
			return false;
		}


		/** Now, lets see how the actors should be affected depending on friendly fire settings */
		bool isFriendly = GameGod.I.IsFriendlyFireOn();

		bool isMyActorOwned = me.Player != null;
		bool isOtherActorOwned = otherActor.Player != null;

		// The creature-type table below applies only while friendly fire is off. With it on,
		// control goes straight to the creep rule.
		if (false == isFriendly)
		{
			/** If my actor is owned, he should be affected by other actor affiliation */
			if (isMyActorOwned && _stats.CreatureType != CreatureType.EvilBuilding)
			{
				if (otherStats.CreatureType == CreatureType.Enemy)
				{
					return true;
				}

				if(otherStats.CreatureType == CreatureType.Npc)
				{
					return true;
				}
				
				if(otherStats.CreatureType == CreatureType.EnemyPlyable)
				{
					return true;
				}

				// An owned actor facing a creep returns false here. An unowned one reaches the
				// creep rule below.
				if (otherStats.CreatureType == CreatureType.Creep)
				{
					return false;
				}
			}


			/** Pures are enemy to other pures */
			if (_stats.CreatureType == CreatureType.Enemy && otherStats.CreatureType == CreatureType.Enemy)
			{
				return true;
			}

			/** Agressive NPCS are enemy with other agressive npcs */
			if (_stats.CreatureType == CreatureType.Npc && otherStats.CreatureType == CreatureType.Npc)
			{
				return true;
			}

			/** Agressive NPCs are enemy with pures */
			if (_stats.CreatureType == CreatureType.Npc && otherStats.CreatureType == CreatureType.Enemy)
			{
				return true;
			}

			/** Agressive NPCs are enemy with pures */
			if (_stats.CreatureType == CreatureType.Enemy && otherStats.CreatureType == CreatureType.Npc)
			{
				return true;
			}

			/** Agressive NPCs are enemy with playable pures */
			if (_stats.CreatureType == CreatureType.EnemyPlyable && otherStats.CreatureType == CreatureType.Enemy)
			{
				return true;
			}

			/** Agressive NPCs are enemy with playable pures */
			if (_stats.CreatureType == CreatureType.Enemy && otherStats.CreatureType == CreatureType.EnemyPlyable)
			{
				return true;
			}

			/** Agressive NPCs are enemy with playable pures */
			if (_stats.CreatureType == CreatureType.EnemyPlyable && otherStats.CreatureType == CreatureType.Npc)
			{
				return true;
			}

			/** Agressive NPCs are enemy with playable pures */
			if (_stats.CreatureType == CreatureType.Npc && otherStats.CreatureType == CreatureType.EnemyPlyable)
			{
				return true;
			}
		}

		// Unowned actors return true for creeps unless they are Enemy.
		if (otherStats.CreatureType == CreatureType.Creep && false == isMyActorOwned)
		{
			if (_stats.CreatureType == CreatureType.Enemy)
			{
				return false;
			}

			return true;
		}

		/** When I am incapacitated, natural hostility should not happen */
		if (_stats.ActorState == ActorState.Incapacitated)
		{
			return false;
		}

		// Like the check above, these compare ActorState exactly, unlike CheckVikingState, so a
		// combined flag value does not match.
		if (_stats.ActorState == ActorState.NonHostileTowardsEnemies)
		{
			return false;
		}

		/** When other actor is incapacitated, natural hostility should not happen */
		if (otherStats.ActorState == ActorState.NonHostileTowardsEnemies)
		{
			return false;
		}

		if (otherStats.ActorState == ActorState.Incapacitated)
		{
			return false;
		}
		
		/** Then naturally */

		if (isMyActorOwned && otherActor.ActorType == ActorType.Ranged)
		{
			return false;
		}

		/** Neutrals are not hostile towards neutrals if not forced */
		if (!isOtherActorOwned && !isMyActorOwned && me.ActorType == otherActor.ActorType && me.ActorType == ActorType.Ranged)
		{
			// Two unowned Ranged actors return false only when the other is my Threat.
			if (me.Threat == otherActor)
			{
				return false;
			}
			return true;
		}

		// Anything not matched above returns false.
		return false;
	}

	[System.Obsolete]
	public bool IsItHonorableToKill(AffectedStats other)
	{
		if (_stats.CreatureType == CreatureType.Enemy && other.CreatureType == CreatureType.Enemy)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Kept apart from Stats, so Init and Clear leave it unchanged.
	/// </summary>
	bool _ableToUlti = false;

	public void SetActorUlti(bool able)
	{
		_ableToUlti = able;
	}

	public bool IsAbleToUlti()
	{
		return _ableToUlti;
	}

	/// <summary>
	/// After Clear, any check throws NullReferenceException until Init runs again.
	/// </summary>
	internal void Clear()
	{
		_stats = null;
	}
}
