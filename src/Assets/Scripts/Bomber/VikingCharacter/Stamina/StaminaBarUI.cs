/*
 * Shows a stamina manager's value across segment widgets. Start is a coroutine that waits frame by
 * frame for the parent actor's StaminaManager and AffectedStats, then subscribes to both. Update
 * redraws only when the value changes. Visibility follows the actor's state and death. Segments
 * must hold at least MaxStamina entries.
 */
using System.Collections;
using UnityEngine;

public class StaminaBarUI : MonoBehaviour
{
    public StaminaSegment[] Segments;

    protected PossessableActorBrain _actor;

    protected IStaminaManagerActorBrainAware _staminaManager;

    public Color FullColor;

    public Color LoadingColor;

    private Transform Transform;

    /// <summary>
    /// Starts at zero, so a manager that also starts at zero draws nothing until its value moves.
    /// </summary>
    private float _previousStamina;

    private void Awake()
    {
        Transform = base.transform;
    }

    protected virtual IEnumerator Start()
    {
        _actor = GetComponentInParent<PossessableActorBrain>();
        while (_actor.StaminaManager == null)
        {
            yield return null;
        }
        _staminaManager = _actor.StaminaManager;
        _staminaManager.SegmentFilled.Add(OnSegmentFilled);
        _staminaManager.SegmentUsed.Add(OnSegmentUsed);
        _staminaManager.Reinited.Add(OnReinited);
        OnReinited();
        while (_actor.AffectedStats == null)
        {
            yield return null;
        }
        _actor.AffectedStats.ActorStateChanged.Add(OnVikingStateChanged);
        _actor.LifeBrain.Died.AddOneTime(OnDied);
        // An actor already dead when setup finishes hides the bar at once and skips the rotation.
        if (_actor.AffectedStats.ActorState == ActorState.Dead)
        {
            Hide();
            yield break;
        }
        // Resets the parent's rotation and turns it about the grandparent's position by the camera
        // angle around the z axis.
        Transform.parent.rotation = Quaternion.identity;
        Transform.parent.RotateAround(base.transform.parent.parent.position, Vector3.forward, cameraScript.I.CameraAngle);
    }

    /// <summary>
    /// Turns on exactly MaxStamina segments, fills them and turns the rest off.
    /// </summary>
    private void OnReinited()
    {
        int count = _staminaManager.MaxStamina;
        for (int i = 0; i < count; i++)
        {
            Segments[i].gameObject.SetActive(value: true);
            // SetValue returns true only when it wrote a value, and only then is the color set.
            if (Segments[i].SetValue(1f))
            {
                Segments[i].SetColor(FullColor);
            }
        }
        for (int j = count; j < Segments.Length; j++)
        {
            Segments[j].gameObject.SetActive(value: false);
        }
    }

    public void Update()
    {
        if (!(_staminaManager == null) && !Mathf.Approximately(_previousStamina, _staminaManager.CurrentStamina))
        {
            _previousStamina = _staminaManager.CurrentStamina;
            int full = Mathf.FloorToInt(_staminaManager.CurrentStamina);
            // At 2.6 of 4, segments 0 and 1 are full, segment 2 shows 0.6 in the loading color,
            // and segment 3 is set to zero.
            float remainder = _staminaManager.CurrentStamina - (float)full;
            int max = _staminaManager.MaxStamina;
            for (int i = 0; i < full; i++)
            {
                StaminaSegment segment2 = Segments[i];
                if (segment2.SetValue(1f))
                {
                    segment2.SetColor(FullColor);
                }
            }
            // When every segment is full there is no partial segment, and this guard keeps the
            // index in range.
            if (full != max && Segments[full].SetValue(remainder))
            {
                Segments[full].SetColor(LoadingColor);
            }
            // Stops here when no empty segments are left.
            if (full + 1 >= max)
            {
                return;
            }
            for (int j = full + 1; j < max; j++)
            {
                StaminaSegment segment = Segments[j];
                segment.SetValue(0f);
            }
        }
    }

    protected virtual void OnDied(DeathHandler died)
    {
        Hide();
    }

    /// <summary>
    /// The index comes from the manager's events and is passed on to that segment.
    /// </summary>
    protected void OnSegmentUsed(int index)
    {
        Segments[index].Used();
    }

    protected void OnSegmentFilled(int index)
    {
        Segments[index].Filled();
    }

    protected virtual void Show()
    {
        Transform.parent.rotation = Quaternion.identity;
        Transform.parent.RotateAround(base.transform.parent.parent.position, Vector3.forward, cameraScript.I.CameraAngle);
        base.gameObject.SetActive(value: true);
    }

    protected virtual void Hide()
    {
        base.gameObject.SetActive(value: false);
    }

    /// <summary>
    /// Other states leave visibility as it is.
    /// </summary>
    protected virtual void OnVikingStateChanged(Stats stats, ActorState state)
    {
        if (state == ActorState.Active)
        {
            Show();
        }
        else if (state == ActorState.Defeated)
        {
            Hide();
        }
        else if (state == ActorState.Dead)
        {
            Hide();
        }
    }
}
