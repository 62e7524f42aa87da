/*
 * Combines several EncountersDataExpPrediction components. Each frame it first pushes its
 * PlayersCount into every prediction and runs InvokeUpdate on each, so they recompute even when
 * set to update on request only. It then sums their figures. Every output is a sum of the
 * per-prediction figures, so Median1000 here is the sum of the individual medians.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EncountersDataExpPredictionSum : MonoBehaviour
{
	public EncountersDataExpPrediction[] Prediction;

	public float Value;
	public float Median1000;
	public float Average1000;
	public float Max;
	public float Min;

	public int PlayersCount;

	public float GetAverage1000()
	{
		float result = 0f;

		for(int i = 0; i < Prediction.Length; i++)
		{
			result += Prediction[i].Average1000;
		}

		return result;
	}

	public float GetMedian1000()
	{
		float result = 0f;

		for (int i = 0; i < Prediction.Length; i++)
		{
			result += Prediction[i].Median1000;
		}

		return result;
	}

	public float GetMax()
	{
		float result = 0f;

		for (int i = 0; i < Prediction.Length; i++)
		{
			result += Prediction[i].Max;
		}

		return result;
	}

	public float GetMin()
	{
		float result = 0f;

		for (int i = 0; i < Prediction.Length; i++)
		{
			result += Prediction[i].Min;
		}

		return result;
	}

	public float GetValue()
	{
		float result = 0f;

		for (int i = 0; i < Prediction.Length; i++)
		{
			result += Prediction[i].Value;
		}

		return result;
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (Prediction == null || Prediction.Length == 0)
		{
			return;
		}

		foreach(var item in Prediction)
		{
			// The count is set before InvokeUpdate so that each simulation uses the shared value.
			item.PlayersCount = PlayersCount;
			item.InvokeUpdate();
		}

		// Summing happens after all the updates, so it reads fresh figures.
		Value = GetValue();
		Median1000 = GetMedian1000();
		Average1000 = GetAverage1000();
		Max = GetMax();
		Min = GetMin();
	}
}
