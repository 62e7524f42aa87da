using UnityEngine;

/// <summary>Kills an actor that stays outside the camera's view for too long (spawned enemies that were left behind).</summary>
public class DecayOffscreen : MonoBehaviour
{
    public float DecayAfter = 10f;
    public float Margin = 2f;

    private ActorBrain _actor;
    private float _offscreenTime;

    private void Awake()
    {
        _actor = GetComponent<ActorBrain>();
    }

    private void Update()
    {
        if (_actor == null || !_actor.IsAlive())
        {
            return;
        }

        _offscreenTime = GameGlobals.Global.IsVisible(transform.position, Margin) ? 0f : _offscreenTime + Time.deltaTime;

        if (_offscreenTime >= DecayAfter)
        {
            _offscreenTime = 0f;
            _actor.LifeBrain.KillMe();
        }
    }
}
