/*
 * A chart component. It draws its Points as a gizmo polyline offset by its own position, and it
 * owns the DataPoint markers and axis decorators that plotting scripts clear and recreate. Those
 * scripts call ClearDataPoints, then SetDataPoint or SetAxisScale for each entry, and then assign
 * Points.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class LineChart : MonoBehaviour
{
	public UnityEngine.Vector3[] Points;
	public Color Color;
	public DataPoint DataPointPrefab;
	public AxisChartScaleDecorator AxisScalePrefab;

	List<DataPoint> _dataPoints = new List<DataPoint>();
	List<AxisChartScaleDecorator> _axes = new List<AxisChartScaleDecorator>();

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnDrawGizmos()
	{
		if (Points == null)
		{
			return;
		}

		// A line needs at least two points, so shorter arrays draw nothing.
		if (Points.Length < 2)
		{
			return;
		}

		Gizmos.color = Color;

		Vector3 previous = Points[0];

		Vector3 next;

		var position = transform.position;

		for (int i = 1; i < Points.Length; i++)
		{
			next = Points[i];


			Gizmos.DrawLine(position + previous, position + next);

			previous = next;
		}
	}

	internal void ClearDataPoints()
	{
		for (int i = 0; i < _dataPoints.Count; i++)
		{
			DestroyObject(_dataPoints[i]);
		}

		for (int i = 0; i < _axes.Count; i++)
		{
			DestroyObject(_axes[i]);
		}

		// Also destroys matching children that are not held in the lists, such as markers left
		// over in the scene.
		foreach (Transform child in this.transform)
		{
			MonoBehaviour comp = child.GetComponent<DataPoint>();

			if (comp == null)
			{
				comp = child.GetComponent<AxisChartScaleDecorator>();
			}

			DestroyObject(comp);
		}

		_dataPoints.Clear();
	}

	private void DestroyObject(MonoBehaviour point)
	{
		// Unity does not allow Destroy in edit mode, so DestroyImmediate is used there. Play mode
		// uses the deferred Destroy.
		if (Application.isPlaying)
		{
			if (point != null && point.gameObject != null)
			{
				UnityEngine.Object.Destroy(point.gameObject);
			}
		}
		else
		{
			if (point != null && point.gameObject != null)
			{
				UnityEngine.Object.DestroyImmediate(point.gameObject);
			}
		}
	}

	internal void SetDataPoint(Vector3 position, UnityEngine.ScriptableObject item)
	{
		// The given position is relative to the chart. The marker is parented under the chart,
		// which lets ClearDataPoints find it among the children.
		var newPoint = UnityEngine.Object.Instantiate<DataPoint>(DataPointPrefab, this.transform.position + position, UnityEngine.Quaternion.identity, this.transform);

		newPoint.Color = this.Color;
		newPoint.Data = item;

		_dataPoints.Add(newPoint);
	}

	internal void SetAxisScale(string text, float value, DecoratorAxis axis)
	{
		var newPoint = UnityEngine.Object.Instantiate<AxisChartScaleDecorator>(AxisScalePrefab, this.transform.position, UnityEngine.Quaternion.identity, this.transform);

		newPoint.Color = this.Color;

		newPoint.SetDecorator(text, value, axis);

		_axes.Add(newPoint);
	}
}
