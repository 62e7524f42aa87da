using UnityEngine;

/// <summary>A difficulty button of the new-game panel: the balancing data a new slot is made with.</summary>
public class DifficultyLevelInfo : MonoBehaviour
{
    public BalancingData balancingData;
}
