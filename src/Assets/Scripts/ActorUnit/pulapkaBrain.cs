/*
 * A one-shot trap. The first time a collider on physics layer 23 enters its trigger, it plays its
 * attack animation. When the animation reaches its "attackStart" Spine event, it damages the
 * closest viking within rng. The trapDisabled flag stops any later entry from starting the attack
 * again.
 */
using UnityEngine;

public class pulapkaBrain : MonoBehaviour
{

	public int hp = 2000, atk = 500, def = 100;
	public float rng = 1f;
	public int points = 100, xpForKill = 2, xpForSupport = 1;

	public float tim;

	public string attackAnim;

	bool trapDisabled;

	// Use this for initialization
	void Start ()
	{
		var spine = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

		// The handler is subscribed once and receives every Spine event, but it acts only on
		// "attackStart".
		spine.state.Event += (state, trackIndex, e) => {
			if(e.Data.Name == "attackStart") {
				var closerstViking = cameraScript.I.GetClosestViking(transform, rng);

				if(closerstViking != null) {
					bool gloriousDeath = closerstViking.IsItHonorableToKill(closerstViking);

					// The hit always deals exactly atk: it is never a crit, cannot be shielded, is
					// not reduced by defense and triggers no effects.
					var dmgInfo = new DmgInfo();
					dmgInfo.dmg = atk;
					dmgInfo.isCrit = false;
					dmgInfo.gloriousDeath = gloriousDeath;
					dmgInfo.damageSource = null;
					dmgInfo.canBeShielded = false;
					dmgInfo.decreasedByDef = false;
					dmgInfo.triggerEffects = false;
					closerstViking.DoDamage(dmgInfo);
				}
			}
		};
	}

	void OnTriggerEnter(Collider coll) {

		if(coll.gameObject.layer == 23 && !trapDisabled) {
			// Plays on track 1 without looping.
			gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.SetAnimation(1, attackAnim, false);
			trapDisabled = true;
		}
	}
}
