/*
 * Sets up one tick on a chart axis: its label text, alignment and position, with its line tinted
 * in this decorator's colour. LineChart.SetAxisScale instantiates it and then calls SetDecorator
 * with the text, the coordinate along the axis and which axis it belongs to.
 */
using UnityEngine;
using TMPro;

public class AxisChartScaleDecorator : MonoBehaviour
{
	public Color Color;
	public TextMeshPro TextMeshPro;
	public LineChart Axis;

	Vector3[] _points = new Vector3[2];

	public float AxisLength = 600;

	public void SetDecorator(string text, float value, DecoratorAxis axis)
	{
		TextMeshPro.text = text;
		Axis.Color = this.Color;

		switch (axis)
		{
			case DecoratorAxis.Y:

				// On the Y axis the label is right-aligned 6 units left of the tick, and on the X
				// axis it is centred 6 units below it.
				TextMeshPro.alignment = TextAlignmentOptions.MidlineRight;

				TextMeshPro.rectTransform.localPosition = new Vector3(-6, value, 0);
				
				_points[0] = new Vector3(0, value, 0);
				_points[0] = new Vector3(AxisLength, value, 0);

				break;
			case DecoratorAxis.X:

				TextMeshPro.alignment = TextAlignmentOptions.Center;

				TextMeshPro.rectTransform.localPosition = new Vector3(value, -6, 0);

				_points[0] = new Vector3(value, 0, 0);
				_points[0] = new Vector3(value, AxisLength, 0);

				break;
		}

	}

}
