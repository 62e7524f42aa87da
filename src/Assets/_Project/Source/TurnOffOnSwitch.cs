/*
 * A component whose empty Start gives it no runtime behaviour.
 */
using UnityEngine;

public class TurnOffOnSwitch : MonoBehaviour 
{
    void Start () 
    {
	}
}
