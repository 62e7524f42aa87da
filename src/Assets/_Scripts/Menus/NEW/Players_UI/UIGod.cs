/*
 * Scene singleton exposing the move-forward arrow object; the first instance wins, later ones log
 * an error, and only the owner clears it.
 */
using UnityEngine;

public class UIGod : MonoBehaviour
{
    public static UIGod I { get; private set; }

    void Awake()
    {
        if ( I != null )
        {
            Debug.LogError("More thane one UIGod in the scene.");
            return;
        }

        I = this;
    }

    void OnDestroy()
    {
        if ( I == this )
        {
            I = null;
        }
    }

    public GameObject MoveForwardArrow;
}
