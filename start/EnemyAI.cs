// The enemies' behaviour tree task: the Tactical pack's attack task (not in the first commit), written on the game's own
// dfvTacticalAgent: walk to the threat through the unit facade, face it, attack when in reach.
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.DieForValhalla.Tactical;
using UnityEngine;

public class AttackThreat : Action
{
    ActorBrain _me;
    dfvTacticalAgent _agent;

    public override void OnAwake()
    {
        _me = GetComponent<ActorBrain>();
    }

    public override TaskStatus OnUpdate()
    {
        if (_me == null || !_me.IsAlive()) return TaskStatus.Failure;
        if (_agent == null) _agent = new dfvTacticalAgent(transform);
        var target = _me.Threat;
        if (target == null || !target.IsAlive()) return TaskStatus.Running;
        var to = target.Transform.position - transform.position;
        to.y = 0;
        if (to.magnitude > _me.AttackDistance())
        {
            _agent.SetDestination(target.Transform.position - to.normalized * _me.AttackDistance() * 0.8f);
            return TaskStatus.Running;
        }
        _me.UnitFacade?.Stop();
        if (_agent.RotateTowards(Quaternion.LookRotation(to), target.Transform.position) && _agent.AttackAgent.CanAttack())
        {
            _agent.AttackAgent.Attack(target.Transform);
        }
        return TaskStatus.Running;
    }
}
