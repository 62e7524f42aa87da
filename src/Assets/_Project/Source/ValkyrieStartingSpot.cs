/*
 * Registers this spot with GameplayPlayersManager in Start and marks it in the editor with a blue
 * sphere of radius 0.7.
 */
using UnityEngine;

public class ValkyrieStartingSpot : MonoBehaviour 
{
    public int rank;
    public bool ignoreCameraBoundries;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, 0.7f);
    }

    void Start()
    {
        GameplayPlayersManager.Instance.RegisterValkyrieSpot(this);
    }
}
