/*
 * Base class for objects that players in range can interact with by filling a slider. Start waits
 * until InteractionGUI registers itself, then takes its slider and initialises it from
 * GameGod.I.InteractionBaseTime, and Update ticks that slider every frame. AddCanInteract and
 * RemoveCanInteract track which players are in range and switch the hints accordingly. Each
 * TryInteract adds the player's influence to the slider and raises InteractionStep, or, once the
 * slider reports completion, runs the subclass's OnInteract, hides the GUI and raises Interacted.
 * TurnOn and TurnOff flip the On/Off objects and raise events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class InteractiveElement : MonoBehaviour, IHaveEventHub<InteractiveElement, EventHubArgument<InteractiveElementEvents>, InteractiveElementEvents>, IInteractive
{
    public GameObject On;
    public GameObject Off;
    public InteractionGUI InteractionGUI { get; set; }

    /// <summary>
    /// Taken from InteractionGUI once it registers; null until then, so Update skips ticking it.
    /// </summary>
    protected PossessionSlider InteractionSlider;

    protected bool IsOn = false;

    protected abstract void OnInteract(VikingPlayer player);

    public EventHub<InteractiveElement, EventHubArgument<InteractiveElementEvents>, InteractiveElementEvents>
        _hub = new EventHub<InteractiveElement, EventHubArgument<InteractiveElementEvents>, InteractiveElementEvents>();
    public virtual EventHub<InteractiveElement, EventHubArgument<InteractiveElementEvents>, InteractiveElementEvents> EventHub {
        get { return _hub; }
    }

    public bool IsInteractive = true;
    public virtual void BreakInteractive()
    {
        // Unregisters from the camera script only when one exists; CanInteract reports false from
        // then on.
        IsInteractive = false;

        if (cameraScript.I != null)
        {
            cameraScript.I.UnRegisterInteractiveElement(this);
        }
    }

    // Actors in intereaction area
    private HashSet<VikingPlayer> _canInteract = new HashSet<VikingPlayer>();
    private HashSet<VikingPlayer> _canNotInteract = new HashSet<VikingPlayer>();
    
    

    public Transform Transform { get; protected set; }

    protected virtual void Awake()
    {
        Transform = transform;
    }
    
    protected virtual IEnumerator Start()
    {
        while (InteractionGUI == null)
        {
            yield return null;
        }
        InteractionSlider = InteractionGUI.InteractionSlider;
        // e.g. an InteractionBaseTime of 2 passes 0.5 as the first argument.
        InteractionSlider.Init(1f / GameGod.I.InteractionBaseTime, 1f);
    }

    private void Update()
    {
        if (InteractionSlider == null)
        {
            return;
        }
        InteractionSlider.Update(Time.deltaTime);
    }

    //************************************************
    // Handling triggers
    //************************************************
    public void AddCanInteract(VikingPlayer actor)
    {
        // Show Hints
        if (_canInteract.Count == 0 && InteractionGUI != null)
        {
            // Hints are shown only when the first player enters; players added later join the set
            // without changing the display.
            InteractionGUI.ShowInteractionHints(actor);
        }
        // Add actor
        _canInteract.Add(actor);
    }
    /// <summary>
    /// When the last player leaves, the can't-interact state is shown if any such players are
    /// tracked, otherwise everything is hidden; if others remain, the hints switch to one of them,
    /// in no guaranteed HashSet order.
    /// </summary>
    public void RemoveCanInteract(VikingPlayer actor)
    {
        // Remove actor
        _canInteract.Remove(actor);


        // Hide hints if none available and some could not interact
        if (_canInteract.Count == 0)
        {
            if (_canNotInteract.Count > 0)
            {
                if (InteractionGUI != null)
                {
                    InteractionGUI.ShowCantInteract();    
                }
                
            }
            else
            {
                HideInteractionGUI();
            }
        }
        else
        {
            InteractionGUI.ShowInteractionHints(_canInteract.First());
        }
    }

    
    //**************************************
    // InteractionAreaHandling
    //**************************************
    protected void HideInteractionGUI()
    {
        // Also forgets every player in range, so after an interaction players must be added again
        // before hints reappear.
        _canInteract.Clear();
        if (InteractionGUI != null)
        {
            InteractionGUI.Hide();
        }
    }

    public Transform T => Transform;

    public float InteractionValue => InteractionSlider.Value;

    public bool CanInteract()
    {
        return IsInteractive;
    }

    public bool TryInteract(VikingPlayer player)
    {
        // When Add returns true the interaction completes and Interacted is raised; otherwise
        // InteractionStep is raised and the player must keep trying.
        if (InteractionSlider.Add(player.GetSeduceInfluence(SeductionInteractions.Interaction)))
        {
            Interact(player);
            EventHub.Invoke(this, new EventHubArgument<InteractiveElementEvents>(InteractiveElementEvents.Interacted, player.Actor));
            return true;
        }
        else
        {
            EventHub.Invoke(this, new EventHubArgument<InteractiveElementEvents>(InteractiveElementEvents.InteractionStep, player.Actor));
            return false;
        }
    }

    public void Interact(VikingPlayer player)
    {
        // The slider is reset before the subclass action runs, so the next interaction starts from
        // zero.
        InteractionSlider.SetPercentage(0, true);
        OnInteract(player);

        HideInteractionGUI();
    }

    //**************************************
    // Utility
    //**************************************
    protected void Toggle()
    {
        if (IsOn)
        {
            TurnOff();
        }
        else
        {
            TurnOn();
        }
    }

    protected  virtual void TurnOff()
    {
        // The event fires before IsOn and the On/Off objects change, so listeners still see the
        // previous state.
        EventHub.Invoke(this, new EventHubArgument<InteractiveElementEvents>(InteractiveElementEvents.TurnedOff));
        IsOn = false;
        On.SetActive(false);
        Off.SetActive(true);
    }

    protected virtual void TurnOn()
    {
        // As in TurnOff, listeners run while IsOn still holds the old value.
        EventHub.Invoke(this, new EventHubArgument<InteractiveElementEvents>(InteractiveElementEvents.TurnedOn));
        IsOn = true;
        On.SetActive(true);
        Off.SetActive(false);
    }
}
