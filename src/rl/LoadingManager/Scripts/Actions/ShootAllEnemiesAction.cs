/*
 * Component whose Start and Update bodies are empty, so it performs no work.
 */
using UnityEngine;

public class ShootAllEnemiesAction : MonoBehaviour
{

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
