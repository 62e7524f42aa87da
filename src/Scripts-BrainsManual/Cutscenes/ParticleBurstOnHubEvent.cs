/*
 * On a matching hub event, either plays the ParticleSystem with its own settings or emits
 * ParticleCount particles spread over Duration seconds. Either way it then waits until no
 * particles are alive and deactivates the system's object. Each event starts a new coroutine, so
 * events that arrive close together run side by side.
 */
using System.Collections;
using UnityEngine;

/// <summary>The hub-event version of ParticleBurstOnEvent: plays the system, or emits ParticleCount over Duration.</summary>
public class ParticleBurstOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
    where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
    where T2 : IEventHubArgument<T3>
{
    public ParticleSystem ParticleSystem;
    [Tooltip("Plays using the particle system settings, count and duration are not taken into account")]
    public bool UsePlay;
    public float ParticleCount;
    public float Duration;

    protected override void OnEvent(T1 actor, T2 args)
    {
        if (ParticleSystem == null)
        {
            Debug.LogErrorFormat("ParticleBurstOnEvent {0} was not assigned a ParticleSystem", gameObject.name);
            return;
        }

        if (UsePlay)
        {
            // The object is switched on before Play, because an inactive particle system does not
            // play. The watcher switches it back off.
            ParticleSystem.gameObject.SetActive(true);
            ParticleSystem.Play(true);
            StartCoroutine(WatchIsPlayingAndTurnOff());
        }
        else
        {
            StartCoroutine(Emit(Duration, ParticleCount));
        }
    }

    private IEnumerator WatchIsPlayingAndTurnOff()
    {
        // Waiting two frames before polling IsAlive keeps the watcher from ending at once if the
        // system has not yet reported live particles.
        yield return null;
        yield return null;
        while (ParticleSystem.IsAlive(true))
        {
            yield return null;
        }

        ParticleSystem.gameObject.SetActive(false);
    }

    private IEnumerator Emit(float duration, float count)
    {
        ParticleSystem.gameObject.SetActive(true);

        // Example: 30 particles over 2 seconds is 15 per second. At 60 fps each frame adds 0.25 to
        // pending, so one particle is emitted every fourth frame. With Duration zero or less the
        // loop never runs and nothing is emitted.
        float emissionRatePerSecond = count / duration;
        float pending = 0f;
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            pending += Time.deltaTime * emissionRatePerSecond;

            if (pending >= 1)
            {
                int emitCount = Mathf.FloorToInt(pending);
                ParticleSystem.Emit(emitCount);
                // Only whole particles are emitted. The fraction carries over to later frames, so
                // low rates still emit.
                pending -= emitCount;
            }

            yield return null;
        }

        while (ParticleSystem.IsAlive(true))
        {
            yield return null;
        }
        ParticleSystem.gameObject.SetActive(false);
    }
}
