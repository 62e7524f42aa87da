/*
 * Boss health bar that is bound by an explicit call instead of in Start. AttachToBrain drops the
 * previous actor's subscriptions, then, after the end of the frame, runs Init on the new actor,
 * waits until it is allowed to appear, and shows the bar 0.2 seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HPBarUIBoss : HPBarUI
{
	public Text desc;

	/// <summary>
	/// An empty Start keeps the base class from binding to a parent ActorBrain.
	/// </summary>
	protected override void Start() { }

	public void AttachToBrain(ActorBrain actorBrain, string description) {
		Deactivate();
		actorBrain.StartCoroutine(AttachedToBrainCoroutine(actorBrain));
		desc.text = description;
	}

	private IEnumerator AttachedToBrainCoroutine(ActorBrain actorBrain) {
		yield return new WaitForEndOfFrame();
		_actor = actorBrain;
		yield return GameGod.I.StartCoroutine(Init());
		UpdateValue();

		// Waits until the actor has been visible once, unless its LifeBrain does not delay the
		// bar.
		while (!_actor.WasEverVisible && _actor.LifeBrain.DelayHpBarVisibilitynUntilMet) {
			yield return null;
		}

		yield return new WaitForSeconds(0.2f);
		Show();
	}
}
