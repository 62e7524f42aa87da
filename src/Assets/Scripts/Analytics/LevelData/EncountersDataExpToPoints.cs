/*
 * Plots the experience points of every encounter in EncountersData on a LineChart, rebuilding the
 * chart each frame, in the editor as well. The nested static calculator turns an encounter's waves
 * into points. It caches each result per encounter together with the inputs used to compute it.
 * Outside play mode the cached entry is dropped before every lookup, so edited assets are always
 * recomputed.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class EncountersDataExpToPoints : MonoBehaviour
{
	public LineChart Chart;
	public EncountersDataExpBonuses EncountersDataExpBonuses;

	public EncountersData EncountersData;
	public ActorsData ActorsData;
	public BalancingData BalancingData;

	public int PlayersCount = 1;
	public int Spacing = 10;

	public float ScaleY = 0.1f;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (EncountersData == null)
		{
			return;
		}

		if (Chart == null)
		{
			return;
		}

		if (BalancingData == null)
		{
			return;
		}

		if (ActorsData == null)
		{
			return;
		}

		if (PlayersCount < 1)
		{
			return;
		}

		Chart.ClearDataPoints();

		var points = new List<Vector3>();

		for (int i = 0; i < EncountersData.Encounters.Count; i++)
		{
			var encounter = EncountersData.Encounters[i];

			// For example, 1200 points with ScaleY 0.1 is drawn at a height of 120, at x = i ×
			// Spacing.
			var p = new Vector3(i * Spacing, GetPoints(encounter) * ScaleY, 0);
			points.Add(p);

			if (Chart.DataPointPrefab != null)
			{
				Chart.SetDataPoint(p, encounter);
			}
		}

		Chart.Points = points.ToArray();
	}

	private int GetPoints(EncounterWavesData data)
	{
		return EncounterWaveDataPointsCalculator.GetPoints(data, ActorsData, BalancingData, PlayersCount, EncountersDataExpBonuses);
	}

	public static class EncounterWaveDataPointsCalculator
	{
		private static void Remove(EncounterWavesData data)
		{
			_pointCache.Remove(data);
		}


		private class PointsParams
		{
			public int Total;
			public ActorsData ActorsData;
			public BalancingData BalancingData;
			public int PlayersCount;
			public EncountersDataExpBonuses EncountersDataExpBonuses;
		}
		/// <summary>
		/// Keyed by encounter asset. An entry is returned only when all four stored inputs are the
		/// same references as the current call's.
		/// </summary>
		private static Dictionary<EncounterWavesData, PointsParams> _pointCache = new Dictionary<EncounterWavesData, PointsParams>();
		/// <summary>
		/// This is shared across calls and is replaced only when ActorsData is non-null, so a call
		/// with a null ActorsData uses the previous call's cache.
		/// </summary>
		private static ActorsData.ActorsDataCache ad = null;
		public static int GetPoints(EncounterWavesData data, ActorsData ActorsData, BalancingData BalancingData, int PlayersCount, EncountersDataExpBonuses EncountersDataExpBonuses)
		{
			int total = 0;

			PointsParams cacheResult;

			if (!Application.isPlaying)
			{
				Remove(data);
			}

			if (_pointCache.TryGetValue(data, out cacheResult))
			{
				if (
					cacheResult.ActorsData == ActorsData
					&& cacheResult.BalancingData == BalancingData
					&& cacheResult.PlayersCount == PlayersCount
					&& cacheResult.EncountersDataExpBonuses == EncountersDataExpBonuses)
				{
					return cacheResult.Total;
				}
				else
				{
					// An entry made with different inputs is discarded, so the Add below never
					// meets an existing key.
					_pointCache.Remove(data);
				}
			}

			if(ActorsData != null)
			{
				ad = ActorsData.GetCache();
			}

			foreach (var wave in data.Waves)
			{
				var rs = wave.Wave.Reinforcments;

				for (int i = 0, count = rs.Count; i < count; ++i)
				{
					var reinforcement = rs[i];

					int p = 0;

					if (ad != null)
					{
						// An actor missing from the cache contributes 0 points.
						var actorBrain = ad.Get(reinforcement.Name);
						if (actorBrain != null)
						{
							p = actorBrain.points;
						}
					}

					switch (reinforcement.SpecialType)
					{
						case SpecialType.Normal:
							break;
						case SpecialType.Champion:
							// Champion and unique bonuses multiply the base points and round up,
							// before the per-player multiplier is applied.
							p = Mathf.CeilToInt(p * BalancingData.Champions.Points);
							break;
						case SpecialType.Unique:
							p = Mathf.CeilToInt(p * BalancingData.Uniques.Points);
							break;
					}

					p = Mathf.CeilToInt(BalancingData.GetPointsMultiplier(PlayersCount) * p);

					// For example, base 10 points for a Champion with a 1.5 multiplier gives 15. A
					// player multiplier of 1.2 raises that to 18, and a TotalCount of 3 adds 54 to
					// the total.
					total += reinforcement.TotalCount(PlayersCount, BalancingData.EncounterCountMultiplier) * p;
				}
			}

			if (EncountersDataExpBonuses != null)
			{
				total = Mathf.CeilToInt(EncountersDataExpBonuses.GetExpWithBonuses(total));
			}

			// Doubling happens after the bonuses, and the doubled value is what gets cached.
			total = total * 2;

			var pp = new PointsParams();
			pp.ActorsData = ActorsData;
			pp.BalancingData = BalancingData;
			pp.PlayersCount = PlayersCount;
			pp.EncountersDataExpBonuses = EncountersDataExpBonuses;
			pp.Total = total;

			_pointCache.Add(data, pp);

			return total;
		}
	}
}
