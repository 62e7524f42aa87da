/*
 * Adds the expected kill bonuses to an amount of experience. Each bonus factor from GameGod is
 * weighted by the share of kills assumed to earn it.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class EncountersDataExpBonuses : MonoBehaviour
{
	public GameGod GameGod;
	[Range(0f, 1f)]
	public float PercentOfOrderlyKills;
	[Range(0f, 1f)]
	public float PercentOfKillStealBonus;
	[Range(0f, 1f)]
	public float PercentOfMultikills;
	[Range(0f, 1f)]
	public float PercentOfTeamKills;

	// Use this for initialization
	void Start() { }

	public float GetExpWithBonuses(float exp)
	{
		// For example, with exp 100, KillOrderBonus 0.5 and PercentOfOrderlyKills 0.2, and every
		// other term zero, the result is 100 + 10 = 110.
		return exp
			+ GameGod.KillOrderBonus * PercentOfOrderlyKills * exp
			+ GameGod.KillStealBonus * PercentOfKillStealBonus * exp
			+ GameGod.MultikillBonusMultiplier * PercentOfMultikills * exp
			+ GameGod.TeamKillBonus * PercentOfTeamKills * exp;
	}
}
