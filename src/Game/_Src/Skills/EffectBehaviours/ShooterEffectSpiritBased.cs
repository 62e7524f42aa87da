/*
 * Fires one projectile along a fixed Direction from the caster's position, with damage equal to
 * the effect value rounded up, and then schedules its own destruction.
 */
using UnityEngine;
using MCStorage;

public class ShooterEffectSpiritBased : EffectBehaviour
{
	public pociskBrain Projectile;
	public Vector3 Direction;

	/// <summary>
	/// Does not call base Play. It raises Played, moves to the actor and activates itself directly.
	/// </summary>
	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Played));

		transform.position = actor.Transform.position;
		gameObject.SetActive(true);

		// With no projectile it logs an error and returns before scheduling destruction.
		if (Projectile == null)
		{
			Debug.LogErrorFormat("ShooterEffect: {0}. Projectile is null.", gameObject.name);
			return;
		}

        PlayerProfile playerProf = null;
        if (actor.Player != null)
        {
            playerProf = actor.Player.PlayerProfile;
        }
        Shoot(actor, Projectile, Direction, Mathf.CeilToInt(effect.GetValue(playerProf, null)));
        StartCoroutine(DelayedDestroy(0f));
	}
	
	void Shoot(ActorBrain actor, pociskBrain projectile, Vector3 direction, int atk)
	{
		var projectileB = projectile;

		GameObject projectileObject; 

		// Pooled projectiles are fetched by pool name, and other projectiles are instantiated from
		// the prefab.
		if (projectileB.UsePooling)
		{
			projectileObject = GameObjectPool.I.GetObjectForType(projectileB.ObjectPoolName);
		}
		else
		{
			projectileObject = Instantiate(projectile.gameObject);
		}

		bool isCrit = false;

		var pociskB = projectileObject.GetComponent<pociskBrain>();
		pociskB.dmg = atk;
		pociskB.UseDmg = true;
		pociskB.isCrit = isCrit;
		pociskB.sender = actor.gameObject;
		pociskB.senderActor = actor;

		projectileObject.transform.position = actor.Transform.position + pociskB.StartingOffset;

		// A non-unit Direction scales the projectile speed along with ammoSpeed.
		pociskB.Shoot(direction * pociskB.ammoSpeed, 1);
	}
}
