/*
 * Drops from the configured table on every tick of the base ticking effect, at the position chosen
 * by the targeting setting.
 */
using UnityEngine;

public class DropTickingEffect : TickingEffect
{
    public ActorDropFile DropTable;
    public bool ExplodeLeft;
    public bool UseLuck = false;

    protected override void Tick()
    {
        base.Tick();


        // A missing table or definition is logged and skips only this tick's drop, so later ticks
        // try again.
        if(DropTable == null)
        {
            Debug.LogErrorFormat("DropTickingEffect.Tick() DropTable is null in {0}", gameObject.name);
            return;
        }
        if(_effect == null)
        {
            Debug.LogErrorFormat("DropTickingEffect.Tick() effect is null in {0}", gameObject.name);
            return;
        }

        // Luck is the effect value only when UseLuck is set, otherwise it is zero.
        DropTable.DoDrop(
            explodeLeft: ExplodeLeft,
            luck: UseLuck ? _effect.GetValue(_playerProfile, null, 0) : 0,
            position: this.GetEffectPosition(),
            pickUpDelegate: null,
            customDropDistanceFromCenter: 0f);
    }
}
