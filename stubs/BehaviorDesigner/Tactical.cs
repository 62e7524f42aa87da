// Stand-in for Behavior Designer Tactical Pack (BehaviorDesigner.Runtime.Tactical): the agent interfaces the game's tactical code talks to.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tactical
{
    /// <summary>Something that can attack a target: the tactical agent asks its range, facing tolerance and readiness, then attacks.</summary>
    public interface IAttackAgent
    {
        float AttackDistance();
        float AttackAngle();
        bool CanAttack();
        void Attack(Transform target);
    }

    /// <summary>Something a tactical agent can target; the game names it only as a type.</summary>
    public interface IDamageable { }
}
