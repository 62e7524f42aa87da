/*
 * Registers this GameObject as the grid foreground of the world named WorldName on every enable
 * and again in Start. By default it then deactivates the object until a world jump turns it on.
 */
using UnityEngine;

public class WorldJumpRegisterForeground : MonoBehaviour
{
    public string WorldName;
    public bool TurnOff = true;

    void Start()
    {
        WorldJumpManager.I.RegisterGridForegroundToDestination(WorldName, gameObject);

        if (TurnOff)
        {
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        WorldJumpManager.I.RegisterGridForegroundToDestination(WorldName, gameObject);
    }
}
