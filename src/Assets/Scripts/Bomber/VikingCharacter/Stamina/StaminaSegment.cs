/*
 * One bar segment: it shows a slider value that ignores small changes, caches its fill color, and
 * broadcasts Used and Filled on its event hub.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaminaSegment : MonoBehaviour, IHaveEventHub<StaminaSegment, EventHubArgument<StaminaSegmentEvents>, StaminaSegmentEvents>
{
    public Slider Slider;

    public Image Fill;

    private float _previousValue;

    private EventHub<StaminaSegment, EventHubArgument<StaminaSegmentEvents>, StaminaSegmentEvents> _hub = new EventHub<StaminaSegment, EventHubArgument<StaminaSegmentEvents>, StaminaSegmentEvents>();

    /// <summary>
    /// Starting at black means a first SetColor with black never writes the fill.
    /// </summary>
    private Color _color = Color.black;

    public EventHub<StaminaSegment, EventHubArgument<StaminaSegmentEvents>, StaminaSegmentEvents> EventHub => _hub;

    /// <summary>
    /// A change takes effect only when it is larger than 0.025 either way, or when the value
    /// reaches exactly 1. From 0.5, 0.52 is ignored and 0.53 is applied. Returns whether the slider
    /// changed.
    /// </summary>
    public bool SetValue(float v)
    {
        float diff = v - _previousValue;
        if (diff > 0.025f || diff < -0.025f)
        {
            _previousValue = v;
            Slider.value = v;
            return true;
        }
        if (v == 1f && _previousValue != 1f)
        {
            _previousValue = v;
            Slider.value = v;
            return true;
        }
        return false;
    }

    public void SetColor(Color color)
    {
        if (_color != color)
        {
            _color = color;
            Fill.color = color;
        }
    }

    public void Used()
    {
        this.EventHub.Invoke(this, new EventHubArgument<StaminaSegmentEvents>(StaminaSegmentEvents.Used));
    }

    public void Filled()
    {
        this.EventHub.Invoke(this, new EventHubArgument<StaminaSegmentEvents>(StaminaSegmentEvents.Filled));
    }
}
