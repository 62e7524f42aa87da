/*
 * Runs an actor along a fixed direction with Apex steering and attacks the nearest actor in its
 * range on the way. Start randomizes Speed by up to ±SpeedVariation, sets running speed, plays the
 * forward walk and sets the destination. The destination is just past the camera's right boundary
 * when it is right-bounded, otherwise 1.2 screen widths along Direction. Update halts the unit
 * while its animation is frozen and re-issues the destination at most once per second, only when
 * it has nearly stopped.
 */
using UnityEngine;
using Apex;
using Apex.Steering.Components;
using Com.LuisPedroFonseca.ProCamera2D;
using Apex.Steering;
using Apex.Units;

[RequireComponent(typeof(ActorBrain))]
public class HorizontalRunner : MonoBehaviour
{
    private ActorBrain _actor;
    private IUnitFacade _unit;

    public float DirectionMultiplier = 20.0f;
    public Vector3 Direction = new Vector3(1,0,0);

    private float _repathTimer;
    private float _repathEverySeconds = 1.0f;

    public float Speed;
    public float SpeedVariation;

    private bool _animationFrozenLastFrame;

    void Start()
    {
        _actor = GetComponent<ActorBrain>();
        _unit = this.GetUnitFacade();

        if (SpeedVariation != 0)
            Speed += UnityEngine.Random.Range(-SpeedVariation, SpeedVariation);

        HumanoidSpeedComponent speedComponent = this.GetComponent<HumanoidSpeedComponent>();
        speedComponent.Run();

        // Without a forward walk animation, no initial destination is set. Only the repath in
        // Update can start the unit.
        if (string.IsNullOrEmpty(_actor.ForwardWalkAnimation))
            return;
        _actor.SpineSkeletonAnimation.state.SetAnimation(0, _actor.ForwardWalkAnimation, true);
        this.SetDestination();
    }

    private void SetDestination()
    {
        if (ProCamera2D.Instance.IsCameraPositionRightBounded)
        {
            ProCamera2DNumericBoundaries bounds = ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>();
            Vector3 position = this.transform.position;
            position.x = bounds.RightBoundary + 0.75f;
            this._unit.MoveTo(position, false);
        }
        else
        {
            // With a 20-unit-wide screen and Direction (1,0,0), the target is 24 units to the
            // right.
            _unit.MoveTo(this.transform.position + (Direction * ProCamera2D.Instance.ScreenSizeInWorldCoordinates.x) * 1.2f, false);
        }
    }

    void Update()
    {
        if (_actor.LifeBrain.hp <= 0)
            return;

        _repathTimer += Time.deltaTime;

        if (_actor.AnimationFrozen)
        {
            _animationFrozenLastFrame = true;
            _unit.Stop();
            _unit.Wait(null);
            // Setting the timer to one period while frozen, plus one more period on the first
            // unfrozen frame, guarantees the repath check passes immediately after unfreezing.
            _repathTimer = _repathEverySeconds;
            return;
        }
        else if (_animationFrozenLastFrame)
        {
            _animationFrozenLastFrame = false;
            _repathTimer += _repathEverySeconds;
        }

        if (_repathTimer > _repathEverySeconds)
        {
            _repathTimer -= _repathEverySeconds;
            // Repaths only when the unit has almost stopped, so a unit already moving keeps its
            // path.
            if (_unit.velocity.magnitude < 0.05f)
            {
                _unit.Resume();
                this.SetDestination();
            }
        }

        // The search radius is the actor's rng. Attack is attempted on any frame CanAttack allows.
        ActorBrain viking = cameraScript.I.GetClosestViking(this.transform, _actor.rng);
        if (viking != null)
        {
            if (_actor.CanAttack())
                _actor.Attack(viking.transform);
        }
    }
}
