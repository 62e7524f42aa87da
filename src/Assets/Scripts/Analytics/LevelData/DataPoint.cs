using UnityEngine;

public class DataPoint : MonoBehaviour
{
	public UnityEngine.Color Color;

	public UnityEngine.ScriptableObject Data;

	public float Radius = 5;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Drawn only as an editor gizmo. Radius is in world units.
	/// </summary>
	public void OnDrawGizmos()
	{
		Gizmos.color = Color;
		Gizmos.DrawSphere(this.transform.position, Radius);
	}
}
