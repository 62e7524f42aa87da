/*
 * Hands Renderer to WorldJumpManager as the ground renderer each time this component is enabled.
 */
using UnityEngine;

public class WorldJumpRegisterGround : MonoBehaviour
{
    public MeshRenderer Renderer;

    private void OnEnable()
    {
        WorldJumpManager.I.RegisterGroundRenderer(Renderer);
    }
}
