/*
 * Shows a possessable actor's experience on a slider with level markers. Init, or Start when a
 * parent brain exists, drops any earlier actor's subscriptions and runs a setup coroutine. That
 * coroutine waits for the actor's level manager and stats, subscribes to level, experience, state,
 * death and enable events, sizes the slider and places the markers. Experience gains show the bar
 * and set its value, level-ups darken markers, death empties the bar, and a re-enable subscribes
 * again from scratch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class XpBarUI : MonoBehaviour 
{
	public Slider Slider;
	public Image Fill;
	protected PossessableActorBrain _actor;
    public Image[] sliderMarkers;
    private Transform Transform;
    public RectTransform fillArea;

    public bool IsInWorldSpace = true;

    void Awake()
    {
        Transform = transform;
    }

    public void Start()
    {
        PossessableActorBrain brain = GetComponentInParent<PossessableActorBrain>();
        if ( brain != null )
        {
            Init( brain );
        }
    }

    /// <summary>
    /// The coroutine runs on GameGod, so it keeps going while this bar's own object is inactive
    /// after Hide. Bar sizing and marker placement are skipped when the level manager has no
    /// leveling data.
    /// </summary>
    IEnumerator InitCourotine()
	{
        Slider.value = 0;
        while ( _actor.LevelManager == null  )
        {
            yield return null;
        }
        _actor.LevelManager.LevelUp.Add( OnLeveled );
        _actor.LevelManager.GainedExp.Add( OnGainedExp );
        _actor.LevelManager.AddExp(0);
        if ( _actor.LevelManager.LevelingData != null )
        {
            Slider.maxValue = _actor.LevelManager.MaxExp();
            PlaceLevelMarkers();
        }

        while ( _actor.AffectedStats == null )
        {
            yield return null;
        }

        _actor.AffectedStats.ActorStateChanged.Add(OnVikingStateChanged);
        // Death is subscribed as a one-time handler, while the other handlers stay until removed.
        _actor.LifeBrain.Died.AddOneTime( OnDied );
        _actor.OnActorEnabled.Add(OnActorEnabled);
        // A bar for an actor in the Normal state starts hidden until experience is gained.
        if ( _actor.AffectedStats.ActorState == ActorState.Normal )
        {
            Hide();
        }
        // In world space, the rotation is reset and then turned around the parent by the camera
        // angle.
        if ( IsInWorldSpace )
        {
            Transform.rotation = Quaternion.identity;
            Transform.RotateAround(transform.parent.position, Vector3.forward, cameraScript.I.CameraAngle);
        }

    }

    /// <summary>
    /// Every subscription is removed before the setup coroutine runs again, so re-enabling does not
    /// register handlers twice.
    /// </summary>
    public void OnActorEnabled(ActorBrain actorBrain)
    {
        if ( actorBrain != _actor )
        {
            Debug.LogErrorFormat("XpBarUI OnActorEnabled for actor I am not observing anymore. {0} {1}",actorBrain.name,_actor.name);
            return;
        }
        if ( _actor == null )
        {
            Debug.LogError( "XpBarUI OnActorEnabled _actor is null." );
            return;
        }
        _actor.LifeBrain.Died.Remove(OnDied);
        _actor.LevelManager.LevelUp.Remove( OnLeveled );
        _actor.LevelManager.GainedExp.Remove( OnGainedExp );
        _actor.AffectedStats.ActorStateChanged.Remove(OnVikingStateChanged);   
        _actor.LifeBrain.Died.Remove( OnDied );
        _actor.OnActorEnabled. Remove(OnActorEnabled);
        Show();
        GameGod.I.StartCoroutine( InitCourotine() );
    }
    
    public void Init(PossessableActorBrain actorBrain)
    {
		// leaving from a previous registration
		if ( _actor != null )
		{
			_actor.LifeBrain.Died.Remove(OnDied);
			_actor.LevelManager.LevelUp.Remove( OnLeveled );
			_actor.LevelManager.GainedExp.Remove( OnGainedExp );
			_actor.AffectedStats.ActorStateChanged.Remove(OnVikingStateChanged);   
			_actor.LifeBrain.Died.Remove( OnDied );
			_actor.OnActorEnabled. Remove(OnActorEnabled);
		}
	
        _actor = actorBrain;

        GameGod.I.StartCoroutine( InitCourotine() );
    }

    /// <summary>
    /// Each marker sits at the running total of experience needed for the levels so far, converted
    /// to pixels by fill width over MaxExp. With MaxExp 300, a width of 150 and the first two
    /// levels needing 100 and 200, markers land at 50 and 150. There is one marker per level except
    /// the last, and markers below the current level are painted black.
    /// </summary>
    private void PlaceLevelMarkers()
    {
        int barSize = _actor.LevelManager.MaxExp();
        int _playersInBattle = GameplayPlayersManager.Instance.VikingPlayers.Count;
        float _vikingLevelingScale = GameGod.I.BalancingData.GetVikingLevelingScale(GameGod.I.Level.RegionName);
        float markerPos = 0;

        for ( int i = 0 ; i<  _actor.LevelManager.LevelingData.Count - 1; i++)
        {
            markerPos += _actor.LevelManager.LevelingData[i].GetExpNeededToGainNextLevel(_playersInBattle,_vikingLevelingScale) * fillArea.rect.width/barSize;
            sliderMarkers[i].gameObject.SetActive(true);
            sliderMarkers[i].color = Color.white;
            sliderMarkers[i].rectTransform.anchoredPosition = new Vector2(markerPos, 0 ) ;
        }
        for(int i = 0; i < _actor.LevelManager.CurrentLevel; i++)
        {
            sliderMarkers[i].color = Color.black;
        }

    }

	protected virtual void OnDied(DeathHandler died)
    {
		Slider.value = 0;
        foreach(Image marker in sliderMarkers)
        {
            marker.gameObject.SetActive( false );
        }
    }
    
	/// <summary>
	/// Unlike PlaceLevelMarkers, this also paints the current level's marker, covering indices 0
	/// through CurrentLevel.
	/// </summary>
	protected virtual void OnLeveled(LevelDefinition level)
    {
        for(int i = 0; i <= _actor.LevelManager.CurrentLevel; i++)
        {
            sliderMarkers[i].color = Color.black;
        }

    }
    
	protected virtual void OnGainedExp(LevelManager levelManager)
    {
        Show();
        Slider.value = levelManager.CurrentTotalExp();
    }
    
    /// <summary>
    /// Does nothing for a dead actor, so experience events cannot bring back a dead actor's bar.
    /// </summary>
    protected virtual void Show()
    {
        if ( !_actor.IsAlive() )
        {
            return;
        }

        if ( IsInWorldSpace )
        {
            Transform.rotation = Quaternion.identity;
            Transform.RotateAround(transform.parent.position, Vector3.forward, cameraScript.I.CameraAngle);
        }
        gameObject.SetActive( true );
    }

    protected virtual void Hide()
    {
        gameObject.SetActive( false );
    }

    protected virtual void OnVikingStateChanged(Stats stats, ActorState state)
    {
    }
    
	void OnDestroy()
	{
		if ( _actor != null )
		{
			_actor.LifeBrain.Died.Remove(OnDied);
			_actor.LevelManager.LevelUp.Remove(OnLeveled);
			_actor.LevelManager.GainedExp.Remove(OnGainedExp);
			_actor.AffectedStats.ActorStateChanged.Remove(OnVikingStateChanged);
			_actor.LifeBrain.Died.Remove(OnDied);
			_actor.OnActorEnabled.Remove(OnActorEnabled);
		}
		_actor = null;
	}
}
