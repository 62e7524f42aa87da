/*
 * Draws an actor's health as a slider fill and shows or hides its canvas in response to the
 * actor's events. Start finds the parent ActorBrain and runs Init as a coroutine. Init waits for
 * the LifeBrain, claims LifeBrain.hpBarReference (deactivating any other bar holding it), then
 * subscribes to damage, heal, effect, power-up, death, enable and hp-reset events. While Init
 * runs, _initializationRunning makes OnActorEnabled ignore events. Deactivate undoes the
 * subscriptions, and OnDestroy calls it.
 */
using System.Collections;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class HPBarUI : MonoBehaviour
{
	public Slider Slider;
	public Image Fill;

	public Canvas Canvas;
	protected ActorBrain _actor;

	public GameObject Container;

	/// <summary>
	/// The Container is switched on at most once, by the first Show that runs while this is false.
	/// When DefaultVisible is true, Awake sets this to true, so Show never touches the Container.
	/// </summary>
	private bool _wasContainerEverVisible;
	protected bool _visible = true;
	public bool DefaultVisible = true;
	protected bool _initializationRunning;
	
	private Transform Transform;
	
	private void Awake()
	{
		Transform = transform;
		// Awake runs before Start, so the starting visibility is set before any event handler can
		// call Show or Hide. Those methods return early when _visible already matches, so this
		// value decides whether the first call has any effect.
		_wasContainerEverVisible = _visible = DefaultVisible;
	}

	protected virtual void Start()
	{
		_actor = GetComponentInParent<ActorBrain>();
		_initializationRunning = true;
		// The coroutine runs on GameGod.I rather than on this component, so deactivating the bar's
		// own GameObject does not stop it.
		GameGod.I.StartCoroutine(Init());
	}
	
	protected virtual IEnumerator Init()
	{
		if(Transform == null) Transform = transform;
		
        // Polls once per frame until the LifeBrain exists. _actor must already be set when Init
        // starts.
        while (_actor.LifeBrain == null)
        {
            yield return null;
        }

        if (Fill == null) {
            _initializationRunning = false;  // hack for oos actors
            yield break;
        }
        
        if (_actor.LifeBrain.hpBarReference != null)
        {
            // When this same bar is initialising again, it first removes its own handlers, so that
            // the Add calls below do not register them twice.
            if (_actor.LifeBrain.hpBarReference == this)
            {
                _actor.LifeBrain.Damaged.Remove(OnDamaged);
                _actor.LifeBrain.Healed.Remove(OnHealed);
                _actor.EffectApplied.Remove(OnEffectApplied);
                _actor.OnNewPowerUpGenericEvent.Remove(OnPowerUpApplied);
                _actor.Died.Remove(OnDied);
                _actor.OnActorEnabled.Remove(OnActorEnabled);
                _actor.OnHpReset.Remove(UpdateValue);
            }
            else
            {
                // Another bar held the slot. It is hidden and unsubscribed, so only one bar per
                // LifeBrain reacts to events.
                _actor.LifeBrain.hpBarReference.Deactivate();
            }
        }
        
        _actor.LifeBrain.hpBarReference = this;

        _actor.LifeBrain.Damaged.Add(OnDamaged);
        _actor.EffectApplied.Add(OnEffectApplied);
        _actor.OnNewPowerUpGenericEvent.Add(OnPowerUpApplied);
        _actor.LifeBrain.Healed.Add(OnHealed);
        _actor.Died.Add(OnDied);
        // This is a one-time subscription. OnActorEnabled re-adds itself each time it handles the
        // event for the same bar.
        _actor.OnActorEnabled.AddOneTime(OnActorEnabled);
        _actor.OnHpReset.Add(UpdateValue);
        

        UpdateValue();
        Transform.rotation = Quaternion.identity;
        // The rotation is reset and then turned about the parent's position by the camera angle,
        // which keeps the bar aligned with the camera.
        Transform.RotateAround(transform.parent.position, Vector3.forward, cameraScript.I.CameraAngle);
        _initializationRunning = false;
	}

    protected virtual void OnActorEnabled(ActorBrain actor) {
        if (_initializationRunning) return;

        // If the same live actor is still bound to this bar, the bar only refreshes. Otherwise the
        // bar rebinds to the given actor and runs Init again.
        if (_actor != null && _actor == actor && _actor.IsAlive() &&
            _actor.LifeBrain.hpBarReference == this) {
            
            _actor.OnActorEnabled.AddOneTime(OnActorEnabled);
            EnsureCorrectVisibility();
            if (_visible) {
                Transform.rotation = Quaternion.identity;
                Transform.RotateAround(transform.parent.position, Vector3.forward, cameraScript.I.CameraAngle);
                UpdateValue();
            }
        } else {
            _actor = actor;
            
            // On rebind, out-of-combat actors are not shown.
            if(_actor.ActorType != ActorType.OutOfCombat) Show();

            GameGod.I.StartCoroutine(Init());
        }
    }

    // for the vikings only
    protected virtual void EnsureCorrectVisibility() { }

    protected virtual void OnHealed(DamageHandler damaged) {
        if(!_actor.IsAlive()) return;
        
        Show();
        UpdateValue();
    }

    protected virtual void OnPowerUpApplied() {
        if (!_actor.IsAlive()) return;

        if (!gameObject.activeInHierarchy && !(_actor is VikingBrain))  {
            return;
        }
        
        Show();
        UpdateValue();
    }
    
    protected virtual void OnEffectApplied(ActorBrain actor, IEffectTimer et) {
        if(!_actor.IsAlive()) return;

        if (!gameObject.activeInHierarchy && !(_actor is VikingBrain))  {
            return;
        }
        
        Show();
        UpdateValue();
    }

    protected virtual void OnDamaged(DamageHandler damaged)
    {
        if(!_actor.IsAlive()) return;

        // Damage that leaves hp at maxHp does not reveal the bar.
        if (_actor.LifeBrain.hp == _actor.LifeBrain.maxHp)
        {
            return;
        }
        
        // An inactive bar ignores the event unless its actor is a VikingBrain.
        if (!gameObject.activeInHierarchy && !(_actor is VikingBrain))  {
            return;
        }

        Show();
        UpdateValue();
    }
    
    protected virtual void OnDied(ActorBrain actor, DeathHandler died)
    {
        if (_visible)
        {
            UpdateValue();
            Hide();
        }
    }

    protected void UpdateValue() {
        if(_actor == null) return;

        lifeBrain brain = _actor.LifeBrain;
        if (brain == null) {
            return;
        }
        
        // For example, hp 30 and maxHp 120 give a slider value of 0.25.
        Slider.value = (float)brain.hp / (float)brain.maxHp;
    }

    protected virtual void Show() {
        if (_visible)
        {
            return;
        }

        _visible = true;

        if (!_wasContainerEverVisible) {
            _wasContainerEverVisible = true;
            if (Container != null) Container.SetActive(true);
        }

        Transform camTransform = Camera.main.transform;
        Transform.rotation = Quaternion.identity;
        // Show takes the angle from Camera.main's z rotation, while Init and OnActorEnabled use
        // cameraScript.I.CameraAngle.
        Transform.RotateAround(Transform.parent.position, Vector3.forward, camTransform.rotation.eulerAngles.z);
        Canvas.enabled = true;
    }

    protected virtual void Hide() {
        // Unity's overloaded == treats a destroyed component as null, so callbacks that arrive
        // after destruction return here.
        if (this == null) {
            return;
        }

        if (gameObject == null) {
            return;
        }

        if (!_visible)
        {
            return;
        }

        _visible = false;
        Canvas.enabled = false;
    }

    public virtual void Deactivate(bool destroy = false)
    {
        // When destroying, the bar is not hidden, but the handlers are still removed below.
        if(!destroy) Hide();

        if(_actor == null) return;

        if (_actor.LifeBrain != null) {
            _actor.LifeBrain.Damaged.Remove(OnDamaged);
            _actor.LifeBrain.Healed.Remove(OnHealed);
        }
        if(_actor.EffectApplied  != null) _actor.EffectApplied.Remove(OnEffectApplied);
        if(_actor.Died != null) _actor.Died.Remove(OnDied);
        if(_actor.OnNewPowerUpGenericEvent != null) _actor.OnNewPowerUpGenericEvent.Remove(OnPowerUpApplied);
        if(_actor.OnActorEnabled != null) _actor.OnActorEnabled.Remove(OnActorEnabled);
        if(_actor.OnHpReset != null) _actor.OnHpReset.Remove(UpdateValue);
    }

    protected virtual void OnDestroy()
    {
        Deactivate(true);
        _actor = null;
    }
}
