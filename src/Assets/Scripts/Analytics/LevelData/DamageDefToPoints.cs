/*
 * Every frame, in the editor as well, redraws how much of Damage is left after defense. It plots
 * one point for each defense value from 0 up to 1.5 × MaxDef, using
 * lifeBrain.GetDefModifiedDamage. It rebuilds the chart's markers each time.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class DamageDefToPoints : MonoBehaviour
{

	public LineChart Chart;
	public GameGod GameGod;

	public int Damage;
	public int Spacing = 1;

	void Update()
	{
		if (Chart == null)
		{
			return;
		}

		if (GameGod == null)
		{
			return;
		}

		if (Damage <= 0)
		{
			return;
		}

		Chart.ClearDataPoints();

		var points = new List<Vector3>();

		// For example, a MaxDef of 100 gives max = 150, so defenses 0 to 149 are plotted.
		int max = Mathf.CeilToInt(GameGod.MaxDef * 1.5f);

		for (int i = 0; i < max; i++)
		{
			var p = new Vector3(i * Spacing, lifeBrain.GetDefModifiedDamage(Damage, i, GameGod.MaxDef), 0);

			points.Add(p);

			if (Chart.DataPointPrefab != null)
			{
				Chart.SetDataPoint(p, null);
			}
		}

		Chart.Points = points.ToArray();
	}
}
