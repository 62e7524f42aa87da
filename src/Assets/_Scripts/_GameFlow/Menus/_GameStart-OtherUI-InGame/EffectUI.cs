using UnityEngine;

/// <summary>HUD strip of the effects active on an actor.</summary>
public class EffectUI : MonoBehaviour
{
    private ActorBrain _actor;

    public void Init(ActorBrain actor)
    {
        _actor = actor;
    }
}
