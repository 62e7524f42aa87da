/*
 * Holds an inspector-set integer position, defaulting to 1; its lifecycle methods do nothing.
 */
using UnityEngine;

public class vikingCompanyScript : MonoBehaviour {

    public int position = 1;

	void Start () {
	
	}

    void OnEnable () {

    }
	
	void Update () {
	
	}
}
