/*
 * Serializable vibration settings: a curve, an enable flag and a duration.
 */
using UnityEngine;

[System.Serializable]
public class HeatVibrationFormula {
	public CurveValue VibrationCurve;
	public bool Use = true;
	public float Duration = 0.2f;
}
