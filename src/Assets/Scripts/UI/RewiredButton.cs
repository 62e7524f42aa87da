/*
 * Selection is tracked in IsSelected and shown by turning the optional Highlight image on and off.
 * Both Select and Deselect set the flag even when no Highlight is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A menu button driven by one Rewired player rather than the event system: highlighted when selected.</summary>
public class RewiredButton : MonoBehaviour, IHaveEventHub<RewiredButton, RewiredButtonEventsArgs, RewiredButtonEvents>
{
    public Image Highlight;
    public bool IsSelected { get; private set; }

    private readonly EventHub<RewiredButton, RewiredButtonEventsArgs, RewiredButtonEvents> _eventHub = new EventHub<RewiredButton, RewiredButtonEventsArgs, RewiredButtonEvents>();

    public EventHub<RewiredButton, RewiredButtonEventsArgs, RewiredButtonEvents> EventHub
    {
        get { return _eventHub; }
    }

    public void Select()
    {
        IsSelected = true;
        if (Highlight != null)
        {
            // With no Highlight image assigned, only IsSelected changes.
            Highlight.enabled = true;
        }
    }

    public void Deselect()
    {
        IsSelected = false;
        if (Highlight != null)
        {
            Highlight.enabled = false;
        }
    }
}
