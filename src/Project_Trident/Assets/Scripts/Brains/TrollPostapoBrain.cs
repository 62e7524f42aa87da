/*
 * Giant that, whenever a light action yields a combo step, triggers each AboutToHit effect at a
 * point AboutToHitDistance along its facing, 9 units ahead by default.
 */
using UnityEngine;

public class TrollPostapoBrain : frostGiantBrain
{
    public EffectDefinitionObject[] AboutToHit;
    public float AboutToHitDistance = 9f;

    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        var step = base.Act(a, canCombo, canActionGhost, isAI);
        
        if (a == ActionButton.Light && step != null)
        {
            for(int i = 0; i < AboutToHit.Length; i++)
            {
                EffectDefinition d = AboutToHit[i].Effect;
                GameGod.I.EffectTriggeredAtPosition(this, null, d, Transform.position + FacingVector * AboutToHitDistance);
            }
        }
        
        return step;
    }
}
