/*
 * At Start, copies this object's direct children into a list and activates every one of them in
 * the same frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class DistributeActivation : MonoBehaviour
{
	public int DelayInFrames = 0;

	private List<Transform> _children = new List<Transform>();

	private void Start()
	{
		foreach (Transform child in transform)
		{
			_children.Add(child);
		}

		for (int i = 0; i < _children.Count; i++)
		{
			var child = _children[i];

		    child.gameObject.SetActive(true);
		}
	}
}
