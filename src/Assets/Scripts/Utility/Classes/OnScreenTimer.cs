/*
 * Scene-wide countdown and title display. StartTimer arms a seconds counter that Update drains by
 * frame time. Whenever the whole-second value changes, Update redraws an MM:SS label and
 * dispatches events keyed to specific seconds through the event hub. The count stops at zero. A
 * separate title label can be shown with its own timeout.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

// HACK: StartCountdown (destineted only for a round), will subscribe events 10, 5, 1 and go.
public class OnScreenTimer : MonoBehaviour, IHaveEventHub<OnScreenTimer, EventHubArgument<OnScreenTimerEvents>, OnScreenTimerEvents>

{

	/// <summary>
	/// Set by the first Awake. Later instances only log, and their EventHub stays unset.
	/// </summary>
	public static OnScreenTimer Instance;
	public TextMeshProUGUI timerLabel;
	public TextMeshProUGUI titleLabel;
	private float _counter;
	public virtual EventHub<OnScreenTimer, EventHubArgument<OnScreenTimerEvents>, OnScreenTimerEvents> EventHub { get; protected set; }
	private bool _started;
	private float _titleTimeout;
	private bool _titleShowing;
	/// <summary>
	/// The last whole-second value drawn. It starts at -1, so the first Update always draws and
	/// dispatches.
	/// </summary>
	private int _previousCounter = -1;

	public bool Started
	{
		get
		{
			return _started;
		}
	}

	void Awake()
	{
		if (Instance != null)
		{
			Debug.LogError("More than one instance of OnScreenTimer in the scene.");
		}
		else
		{
			Instance = this;
			EventHub = new EventHub<OnScreenTimer, EventHubArgument<OnScreenTimerEvents>, OnScreenTimerEvents>();
		}

	}

	public void StartTimer(float seconds)
	{
		// Example: StartTimer(10) stores 10.9, so 10 shows for about 0.9 s. Each lower value then
		// lasts a full second down to 0.
		_counter = seconds + 0.9f; // + 1f second for start count
		timerLabel.gameObject.SetActive(true);
		_started = true;
	}

	public void StopTimer()
	{
		_started = false;
		timerLabel.gameObject.SetActive(false);
		_counter = 0f;
	}

	public void ShowTitle(string text, float time)
	{
		if (_titleShowing)
		{
			HideTitle();
		}
		titleLabel.gameObject.SetActive(true);
		titleLabel.text = text;
		_titleTimeout = time;
		_titleShowing = true;
	}

	public void HideTitle()
	{
		titleLabel.gameObject.SetActive(false);
		_titleShowing = false;
	}

	public float GetCounter()
	{
		return _counter;
	}

	// Warning: Better not to touch it, 'cos it's timing events works perfect
	private void HandlerEventsDispatch(int floredCounter)
	{
		// Only the floored values 11, 10, 6, 5 and 1 raise events. Because Update calls this only
		// when the value changes, each fires at most once per count. A frame longer than a second
		// can skip one.
		if (floredCounter > 11)
		{
			return;
		}

		if (floredCounter == 11)
		{
			EventHub.Invoke(this, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Started));
		}
		else if (floredCounter == 10)
		{
			EventHub.Invoke(this, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Secs10));
		}
		else if (floredCounter == 6)
		{
			EventHub.Invoke(this, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Secs5));
		}
		else if (floredCounter == 5)
		{
			EventHub.Invoke(this, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Secs1));
		}
		else if (floredCounter == 1)
		{
			EventHub.Invoke(this, new EventHubArgument<OnScreenTimerEvents>(OnScreenTimerEvents.Go));
		}
	}

	void Update()
	{
		if (_started)
		{
			int floredCounter = Mathf.FloorToInt(_counter);
			if (_previousCounter != floredCounter)
			{
				HandlerEventsDispatch(floredCounter);
				TimeSpan t = TimeSpan.FromSeconds(floredCounter);
				// TimeSpan splits the whole seconds, so 75 becomes 01:15. Only the Minutes
				// component is shown, which wraps at 60.
				timerLabel.text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			}

			_previousCounter = floredCounter;

			_counter -= Time.deltaTime;
			// Stops once the counter reaches zero or below, hiding the label and zeroing the
			// counter.
			if (_counter <= 0f)
			{
				StopTimer();
			}
		}

		// A title shown with a time of 0 or less never times out. It stays until HideTitle or
		// another ShowTitle.
		if (_titleShowing && _titleTimeout > 0f)
		{
			_titleTimeout -= Time.deltaTime;
			if (_titleTimeout < 0f)
			{
				HideTitle();
			}
		}
	}

	void OnDestroy()
	{
		// Clears the static reference only if it points at this object.
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
