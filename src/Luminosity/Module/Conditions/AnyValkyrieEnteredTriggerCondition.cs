/*
 * Finishes when a hitbox whose actor is a player-controlled valkyrie enters this object's trigger
 * collider. The object is moved to layer 21 at start and on inspector validation.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class AnyValkyrieEnteredTriggerCondition : ModuleCondition
{
    public override string Name
    {
        get
        {
            return "AnyValkyrieEnteredTriggerCondition";
        }
    }

    #region UNITY

    protected override void Start()
    {
        if (gameObject.layer != 21)
        {
            gameObject.layer = 21;
        }
    }

    void OnValidate()
    {
        gameObject.layer = 21;
    }

    #endregion UNITY    

    public void OnTriggerEnter(Collider other)
    {
        if (IsFinished)
            return;

        HitBox hitbox = other.GetComponent<HitBox>();
        ValkyrieActor valkyrieInTrigger = null;
        if (hitbox != null)
        {
            valkyrieInTrigger = hitbox.Actor as ValkyrieActor;
        }

        // Valkyries without a player are ignored, so only a player-controlled one completes the
        // condition.
        if (valkyrieInTrigger != null && valkyrieInTrigger.Player != null)
        {
            InvokeFinished();
        }
    }

}
