/*
 * Mirrors an actor's running effects in a fixed row of icons. It listens for effects applied to
 * the actor, keeps those with an icon in arrival order, drops each one when its timer reports
 * removal, and every frame drains each icon's fill as its timer progresses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>HUD strip of the timed effects with an icon active on an actor; each slot empties as its effect runs out.</summary>
public class EffectUI : MonoBehaviour
{
    public Image[] Icons = new Image[0];

    private ActorBrain _actor;
    private readonly List<IEffectTimer> _timers = new List<IEffectTimer>();

    /// <summary>
    /// Detaches from the previous actor and every tracked timer before attaching to the new actor,
    /// so switching actors or passing null leaves no handlers behind.
    /// </summary>
    public void Init(ActorBrain actor)
    {
        if (_actor != null)
        {
            _actor.EffectApplied.Remove(OnEffectApplied);
        }
        for (int i = 0; i < _timers.Count; i++)
        {
            _timers[i].OnRemoved.Remove(OnEffectRemoved);
        }
        _timers.Clear();

        _actor = actor;
        if (_actor != null)
        {
            _actor.EffectApplied.Add(OnEffectApplied);
        }
        Refresh();
    }

    private void OnEffectApplied(ActorBrain actor, IEffectTimer timer)
    {
        if (timer == null || timer.Effect == null || timer.Effect.Icon == null || _timers.Contains(timer))
            return;
        _timers.Add(timer);
        timer.OnRemoved.AddOneTime(OnEffectRemoved);
        Refresh();
    }

    private void OnEffectRemoved(IEffectTimer timer)
    {
        _timers.Remove(timer);
        Refresh();
    }

    private void Refresh()
    {
        for (int i = 0; i < Icons.Length; i++)
        {
            // Slot i shows timer i, so a removal shifts later icons left; timers beyond the icon
            // count are tracked but not shown.
            bool shown = i < _timers.Count;
            Icons[i].gameObject.SetActive(shown);
            if (shown)
            {
                Icons[i].sprite = _timers[i].Effect.Icon;
            }
        }
    }

    private void Update()
    {
        for (int i = 0; i < Icons.Length && i < _timers.Count; i++)
        {
            // E.g. a Progress of 0.25 leaves the icon three-quarters full.
            Icons[i].fillAmount = 1f - _timers[i].Progress;
        }
    }

    private void OnDestroy()
    {
        Init(null);
    }
}
