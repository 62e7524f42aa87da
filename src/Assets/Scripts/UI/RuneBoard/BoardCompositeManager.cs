using UnityEngine;

/// <summary>The rune boards laid out for a number of players, one board object per player.</summary>
public class BoardCompositeManager : MonoBehaviour
{
    public GameObject[] boards = new GameObject[0];
}
