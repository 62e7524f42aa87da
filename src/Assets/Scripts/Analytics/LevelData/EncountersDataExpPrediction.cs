/*
 * Estimates the experience a player collects by simulating play. Each run draws a number of
 * distinct main encounters plus random extra encounters and sums their points. InvokeUpdate
 * repeats this 1000 times to fill Value, Median1000, Average1000, Min and Max, and it can also
 * write an all-levels average into RegionExpData. Points come from the shared
 * EncounterWaveDataPointsCalculator.
 */
using UnityEngine;
using System;
using System.Linq;

[ExecuteInEditMode]
public class EncountersDataExpPrediction : MonoBehaviour
{
	public EncountersDataExpBonuses EncountersDataExpBonuses;

	public int PlayersCount = 1;

	public RegionExpData RegionExpData;
	public RegionName RegionName;
	public ActorsData ActorsData;
	public BalancingData BalancingData;

	public IntRange LevelsPlayed;
	public int RandomEncountersPerLevel;

	public EncountersData MainEncountersData;
	public EncountersData RandomEncountersData;

	public int Spacing = 10;

	public float Value;
	public float Median1000;
	public float Average1000;
	public float Max;
	public float Min;

	public bool UpdateOnRequestOnly;

	/// <summary>
	/// Holds one result per simulated run; its length sets the run count.
	/// </summary>
	float[] results = new float[1000];
	public float GetAverage1000(float[] results)
	{
		float result = 0f;
		for (int i = 0; i < results.Length; i++)
		{
			result += results[i];
		}

		result *= 1f / results.Length;

		return result;
	}

	public float GetMedian1000(float[] results)
	{
		// Sorts the caller's array in place. InvokeUpdate depends on this, because it reads Min
		// and Max from the two ends afterwards.
		Array.Sort(results);
		// For an even length this takes the upper of the two middle values, which is index 500 for
		// 1000 results.
		float result = results[results.Length / 2];
		return result;
	}

	/// <summary>
	/// Чем выше результаты тем лучше игрок. Игроку будет необходимо отыграть уровень столько раз сколько необходимо насобирать xp. 
	/// </summary>
	/// <returns></returns>
	public float GetExp()
	{
		// The shuffled indices can supply at most Encounters.Count distinct levels, so a larger
		// maximum gives a result of 0.
		if(LevelsPlayed.Max> MainEncountersData.Encounters.Count)
		{
			return 0;
		}

		int levelsPlayed = LevelsPlayed.RandomValue;

		int[] arr = Enumerable.Range(0, MainEncountersData.Encounters.Count).ToArray();

		// The first levelsPlayed entries of the shuffled index array select distinct main
		// encounters.
		ShuffleArray(arr);

		int points = 0;

		for(int i = 0; i < levelsPlayed; i++)
		{
			points += GetPoints(MainEncountersData.Encounters[arr[i]]);
		}

		// Random encounters are drawn with repetition; for example, 3 levels × 2 per level gives 6
		// draws.
		int multiplier = levelsPlayed * RandomEncountersPerLevel;

		for (int i = 0; i < multiplier; i++)
		{
			points += GetPoints(RandomEncountersData.Encounters[UnityEngine.Random.Range(0, RandomEncountersData.Encounters.Count)]);
		}

		return points;
	}

	/// <summary>
	/// Чем выше результаты тем лучше игрок. Игроку будет необходимо отыграть уровень столько раз сколько необходимо насобирать xp. 
	/// </summary>
	/// <returns></returns>
	public float GetExpFromARandomLevel()
	{
		if (LevelsPlayed.Max > MainEncountersData.Encounters.Count)
		{
			return 0;
		}

		int points = 0;

		// Draws a single main encounter plus its random extras. The LevelsPlayed check above only
		// gates the call here.
		points += GetPoints(MainEncountersData.Encounters[UnityEngine.Random.Range(0, MainEncountersData.Encounters.Count)]);

		int multiplier =  RandomEncountersPerLevel;

		for (int i = 0; i < multiplier; i++)
		{
			points += GetPoints(RandomEncountersData.Encounters[UnityEngine.Random.Range(0, RandomEncountersData.Encounters.Count)]);
		}

		return points;
	}

	public float GetAverageFromAllLevels()
	{
		float points = 0;

		for (int i = 0; i < MainEncountersData.Encounters.Count; i++)
		{
			points += GetPoints(MainEncountersData.Encounters[i]);

			int multiplier = RandomEncountersPerLevel;

			for (int x = 0; x < multiplier; x++)
			{
				points += GetPoints(RandomEncountersData.Encounters[UnityEngine.Random.Range(0, RandomEncountersData.Encounters.Count)]);
			}
		}

		// Each main encounter is counted once with its own random extras, so this is an average
		// per level.
		return points / MainEncountersData.Encounters.Count;
	}

	void ShuffleArray(int[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			// The Unity integer Random.Range excludes the upper bound, so temp is a valid index.
			int temp = UnityEngine.Random.Range(0, array.Length);
						
			int tempI = array[temp];

			array[temp] = array[i];

			array[i] = tempI;
		}
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// When set, results change only when InvokeUpdate is called from outside, as
		// EncountersDataExpPredictionSum does.
		if(UpdateOnRequestOnly)
		{
			return;
		}

		InvokeUpdate();
	}

	public void InvokeUpdate()
	{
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

		//1000 раз прогоняем симуляцю
		for (int i = 0; i < results.Length; i++)
		{
			results[i] = GetExp();
		}

		// Value is one further separate run and is not one of the 1000 results.
		Value = GetExp();
		Median1000 = GetMedian1000(results);
		Average1000 = GetAverage1000(results);
		// These are valid only because GetMedian1000 has already sorted results.
		Min = results[0];
		Max = results[results.Length - 1];

		if (RegionExpData != null && RegionName != RegionName.NOT_SET)
		{
			RegionExpData.SetData(RegionName, Mathf.CeilToInt(GetAverageFromAllLevels()));
		}
	}

	private int GetPoints(EncounterWavesData data)
	{
		int points = EncountersDataExpToPoints.EncounterWaveDataPointsCalculator.GetPoints(data, ActorsData, BalancingData, PlayersCount, EncountersDataExpBonuses);

		// Encounters with more than 8 waves are scaled down; for example, 1000 points becomes 600.
		if (data.Waves.Length > 8)
		{
			points = Mathf.CeilToInt(points * 0.6f);
		}

		return points;
	}
}
