/*
 * Base for the conditions used by GenericEffect and by stat bonuses. A check that is not
 * overridden always fails.
 */
using UnityEngine;

public abstract class GenericEffectCondition : MonoBehaviour
{
    protected virtual void Start()
    {
    }

    public virtual bool IsConditionMet(ActorBrain sender, ActorBrain target, EffectDefinition effect)
    {
        return false;
    }
}
