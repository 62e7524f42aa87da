using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A timed speech bubble. ShowMessage starts the countdown, Update runs it down, and OnTextTimeout
/// hides everything.
/// </summary>
public class messagesBrain : MonoBehaviour, IHaveEventHub<messagesBrain, MessageBrainEventsArgs, MessageBrainEvents>
{
    public Text Text;
    public Image Image;
    public Outline Outline;
    public Shadow Shadow;
    public GameObject TextParent;
    public void SetBackgroundColor(Color color)
    {
        Image.color = color;
    }
    public virtual void SetOutlineColor(Color color)
    {
        Outline.effectColor = color;
    }
    /// <summary>
    /// Sets shadow color. Shadow must be made visible in Unity editor.
    /// </summary>
    /// <param name="color">Color.</param>
    public void SetShadowColor(Color color)
    {
        if (Shadow != null)
        {
            Shadow.effectColor = color;
        }
    }
    public virtual void SetTextColor(Color color)
    {
        Text.color = color;
    }


	protected ActorBrain _actor;

    protected float timeout;
    protected bool showing;
    protected Vector2 startPos;
    protected RectTransform rectTransf;

	// Use this for initialization
	void Start ()
    {
		// Registers itself on the parent actor, which then routes messages here.
		_actor = GetComponentInParent<ActorBrain>();
		if (_actor != null)
		{
			_actor.MessageBrain = this;
		}
        TextParent.SetActive(false);
        if (Text != null)
        {
            Text.gameObject.SetActive(false);
        }
        Transform cameraTransf = Camera.main.transform;
        transform.rotation = Quaternion.identity;
        // Resets rotation, then rolls the bubble around the parent by the camera's z angle so it
        // lines up with a tilted camera.
        transform.RotateAround(transform.parent.position, Vector3.forward, cameraTransf.rotation.eulerAngles.z);
        rectTransf = Image.GetComponent<RectTransform>();
        // Kept so timeout can undo any tweened offset.
        startPos = rectTransf.anchoredPosition;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (showing)
        {
            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                OnTextTimeout();
            }
        }
	}

    protected virtual void OnTextTimeout()
    {
        // Tweens are cancelled before the position reset, otherwise a running tween would move the
        // image again.
        LeanTween.cancel(Image.gameObject);
        rectTransf.anchoredPosition = startPos;
        // Timeout fires while the text is still set, so listeners can still read it.
        this.EventHub.Invoke(this, new MessageBrainEventsArgs(MessageBrainEvents.Timeout));

        Text.text = string.Empty;
        TextParent.SetActive(false);
        Text.gameObject.SetActive(false);
        Image.enabled = false;
        showing = false;
    }
    /// <summary>
    /// Use it if you wish a message to disappear immediately. For messages which were
    /// made to last for a couple of seconds it's more practical to use 'timeout' parameter in ShowMessage().
    /// because you use them only by refreshing the message.
    /// </summary>
    public void HideMessage()
    {
        // Hides on the next Update, because timeout drops below 0 after deltaTime is subtracted.
        // It has no effect if nothing is showing.
        timeout = 0;
    }
    /// <summary>
    /// Shows message. If message is already shown, will refresh it for another of 'timeout' seconds, otherwise will show it for 'timeout' seconds.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="timeout">Timeout.</param>
    public virtual void ShowMessage(string text, float timeout = 2f, Sprite glyph = null, int actionId = -1, bool ignoreIsAliveCheck = false)
    {
		// Dead actors show nothing unless ignoreIsAliveCheck is set. Bubbles without an actor
		// always show.
		if (_actor == null || _actor.IsAlive() || ignoreIsAliveCheck)
        {
            this.EventHub.Invoke(this, new MessageBrainEventsArgs(MessageBrainEvents.Show));

            showing = true;
            this.timeout = timeout;
            Image.enabled = true;
            if (Text != null)
            {
                // Glyphs are registered only on TextPic, keyed by actionId as a string.
                if (glyph != null)
                {
                    if (this.Text is TextPic)
                    {
                        (this.Text as TextPic).AddIcon(actionId.ToString(), glyph);
                    }
                }
                Text.text = text;
                Text.gameObject.SetActive(true);
                TextParent.SetActive(true);
            }
        }
    }

	/// <summary>
	/// Detaches from the actor and stops the countdown without hiding what is on screen.
	/// </summary>
	internal void Clear()
	{
		_actor = null;
		showing = false;
	}

    



    public EventHub<messagesBrain, MessageBrainEventsArgs, MessageBrainEvents> 
        _eventHub = new EventHub<messagesBrain, MessageBrainEventsArgs, MessageBrainEvents>(new MessageBrainEventsComparer());
    public EventHub<messagesBrain, MessageBrainEventsArgs, MessageBrainEvents> EventHub
    {
        get
        {
            return _eventHub;
        }
    }
}
