/*
 * Fires a particle effect when a named Spine event arrives. It either plays the particle system
 * with its own settings, or emits a set count spread over a duration. In both modes the particle
 * object is activated first, and a coroutine switches it off again once the particles finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class ParticleBurstOnEvent : MonoBehaviour
{
    public SkeletonAnimation Skeleton;
    public ParticleSystem ParticleSystem;
    public string EventName;
    [Tooltip("Plays using the particle system settings, count and duration are not taken into account")]
    public bool UsePlay;
    public float ParticleCount;
    public float Duration;

    // Use this for initialization
    void Start()
    {
        if (Skeleton == null)
        {
            var actor = GetComponentInParent<ActorBrain>();
            Skeleton = actor.SpineSkeletonAnimation;
        }

        // Subscribes through GenericEvent.Add, and OnDestroy removes the same handler through
        // GenericEvent.Remove.
        Skeleton.state.GenericEvent.Add(State_Event); 
    }

    private void State_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.Data.Name == EventName)
        {
            if (UsePlay)
            {
                ParticleSystem.gameObject.SetActive(true);
                ParticleSystem.Play(true);
                // Each matching event starts another watcher coroutine, so overlapping bursts each
                // wait on the same system before deactivating it.
                StartCoroutine(WatchIsPlayingAndTurnOff());
            }
            else
            {
                StartCoroutine(_emit(Duration, ParticleCount));
            }
        }
    }

    private IEnumerator WatchIsPlayingAndTurnOff()
    {
        // Two frames pass before IsAlive is polled, so the check begins after Play has started the
        // system.
        yield return null;
        yield return null;
        while (ParticleSystem.IsAlive(true))
        {
            yield return null;
        }

        ParticleSystem.gameObject.SetActive(false);
    }
    
    IEnumerator _emit(float duration, float count)
    {
        ParticleSystem.gameObject.SetActive(true);

        // Fractional particles accumulate across frames. For example, count 30 over duration 2
        // gives 15 per second, about 0.25 per frame at 60 fps, so one particle is emitted every
        // fourth frame and the remainder carries over.
        float emissionRatePerSecond = count / duration;
        float emissionSinceLastEmition = 0f;
        
        float timer = 0f;
        while (timer < duration)
        {
            float deltaTime = Time.deltaTime;
            timer += deltaTime;
            emissionSinceLastEmition += Time.deltaTime * emissionRatePerSecond;

            if (emissionSinceLastEmition >= 1)
            {
                int emitCount = Mathf.FloorToInt(emissionSinceLastEmition);
                ParticleSystem.Emit(emitCount);
                emissionSinceLastEmition -= emitCount;
            }

            yield return null;
        }

        while(ParticleSystem.isPlaying)
        {
            yield return null;
        }
        ParticleSystem.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if(Skeleton == null) { return; }
        if (Skeleton.state == null) { return; }
        Skeleton.state.GenericEvent.Remove(State_Event);
    }
}
