/*
 * Makes an actor flee from nearby vikings. While its hp is above zero, each frame picks idle or
 * backward-walk animation from its speed. Every 1.2 s it looks for a viking within 7 units that is
 * not attacking. If one is found, it orders the unit to a point RunDistance further along +x. The
 * path-result handler follows complete or partial paths.
 */
using UnityEngine;
using Apex.Steering;
using Apex;
using Apex.PathFinding;

[RequireComponent( typeof( ActorBrain ) )]
public class runawayGoblin : MonoBehaviour
{
    private ActorBrain _actor;
	private Apex.Units.IUnitFacade _unit;
	public float lerpSpeed = 0.01f;
	private Vector3 startPos;
	private Vector3 targetPos;
	private string _animationState;
	protected float _updateChaseTimer;
	/// <summary>
	/// Seconds between flee checks. The timer resets only when a viking was found.
	/// </summary>
	protected float _updateChaseEvery = 1.2f; // once every 1.2 sec.
	public float RunDistance = 5f;


	private void Start()
	{
		_actor = GetComponent<ActorBrain>();
		_unit = UnityExtensions.GetUnitFacade( this, true );
		startPos = this.transform.position;
		_animationState = _actor.IdleAnimation;
		_actor.SpineSkeletonAnimation.state.SetAnimation( 0, _actor.IdleAnimation, true );
	}

	private void Update()
	{
		if( _actor.LifeBrain.hp > 0 )
		{
			// Between 0.05 and 0.15 speed the current animation is kept, so small speed changes do
			// not flicker between idle and backward walk.
			if( _actor.Velocity.magnitude < 0.05f && _animationState != _actor.IdleAnimation )
			{
				_actor.SpineSkeletonAnimation.state.SetAnimation( 0, _actor.IdleAnimation, true );
				_animationState = _actor.IdleAnimation;
			}
			else if( _actor.Velocity.magnitude > 0.15f && _animationState != _actor.BackwardWalkAnimation )
			{
				_actor.SpineSkeletonAnimation.state.SetAnimation( 0, _actor.BackwardWalkAnimation, true );
				_animationState = _actor.BackwardWalkAnimation;
			}
			_updateChaseTimer += Time.deltaTime;
			if( _updateChaseTimer > _updateChaseEvery )
			{
				var actor = cameraScript.I.GetClosestViking( transform, 7f, IsNotAttackingAutomatically );
				// When no viking is found, it returns without resetting the timer, so the search
				// repeats every frame until one appears.
				if( actor == null )
					return;

				_updateChaseTimer = 0f;
				startPos = this.transform.position;
				// Flees RunDistance along +x from the current spot. It keeps y and takes z from a
				// random ground position.
				targetPos = new Vector3( startPos.x + RunDistance, startPos.y, Ground.I.GetRandomPosition().z );
				_unit.MoveTo( targetPos, false );
				if( _animationState != _actor.BackwardWalkAnimation )
				{
					_actor.SpineSkeletonAnimation.state.SetAnimation( 0, _actor.BackwardWalkAnimation, true );
					_animationState = _actor.BackwardWalkAnimation;
				}

			}
		}
	}

	private void _pathCreated( PathResult result )
	{
		// A complete or partial result with a path object is followed. A missing path logs an
		// error, and other statuses are ignored.
		if( result.status == PathingStatus.Complete )
		{
			if( result.path == null )
			{
				Debug.LogError( "PathingStatus.Complete. Path is null. Error info: " + result.errorInfo );
				return;
			}

			if( this.transform != null )
			{
				_unit.MoveAlong( result.path );
			}

		}
		else if( result.status == PathingStatus.NotComplete )
		{
			if( result.path == null )
			{
				Debug.LogError( "PathingStatus.Complete. Path is null. Error info: " + result.errorInfo );
				return;
			}

			if( this.gameObject != null && this.transform != null )
			{
				_unit.MoveAlong( result.path );
			}

		}
		else
		{
		}
	}

	/// <summary>
	/// Filter for GetClosestViking that skips vikings in the Attacking state. The explicit cast
	/// requires every candidate to be a PossessableActorBrain.
	/// </summary>
	public bool IsNotAttackingAutomatically( ActorBrain actor, Vector3 actorPosition )
	{
		// Allows the Vikings to run with clear mind, unless they attack.

		var player = (PossessableActorBrain)actor;

		if( player.AffectedStats.ActorState == ActorState.Attacking )
		{
			return false;
		}

		return true;
	}
}
