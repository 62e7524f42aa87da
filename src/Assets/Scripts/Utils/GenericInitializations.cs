/*
 * Its AOTPregenerateDummy method builds and calls members of many concrete types, so each of those
 * closed types and methods is referenced from code. These are a set of event classes, plus
 * FloatPriorityQueue, CleanUpQueueBase, AlmostStack and DamageTable closed over Coroutine,
 * ActorBrain, pociskBrain and VikingPlayer. Running the method has real effects on this object: it
 * starts a coroutine by an empty name and adds an ActorBrain and a VikingPlayer component.
 */
using UnityEngine;
using Apex.DataStructures;
using UnityEngine.SceneManagement;
//This class is used for initializing common IL2CPP generics, so AOT can pick them up
public class GenericInitializations : MonoBehaviour
{
	/// <summary>
	/// Each event object is built and its OnDestroy called, one pair per event type, and no result
	/// is kept.
	/// </summary>
	public void AOTPregenerateDummy()
	{
		ActivateObjectOnActorEvent activateObjectOnActorEvent = new ActivateObjectOnActorEvent();
		activateObjectOnActorEvent.OnDestroy();

		ActivateObjectOnSoulEvent activateObjectOnSoulEvent = new ActivateObjectOnSoulEvent();
		activateObjectOnSoulEvent.OnDestroy();

		ActivateObjectOnValkyrieEvent activateObjectOnValkyrieEvent = new ActivateObjectOnValkyrieEvent();
		activateObjectOnValkyrieEvent.OnDestroy();

		CardDropOnActorEvent cardDropOnActorEvent = new CardDropOnActorEvent();
		cardDropOnActorEvent.OnDestroy();

		DropOnActorEvent dropOnActorEvent = new DropOnActorEvent();
		dropOnActorEvent.OnDestroy();

		ActionOnActorEvent actionOnActorEvent = new ActionOnActorEvent();
		actionOnActorEvent.OnDestroy();

		ActionOnInteractiveElementEvent actionOnInteractiveElementEvent = new ActionOnInteractiveElementEvent();
		actionOnInteractiveElementEvent.OnDestroy();

		ActionOnProjectileEvent actionOnProjectileEvent = new ActionOnProjectileEvent();
		actionOnProjectileEvent.OnDestroy();

		ActionOnStaminaSegmentEvent actionOnStaminaSegmentEvent = new ActionOnStaminaSegmentEvent();
		actionOnStaminaSegmentEvent.OnDestroy();

		ParticleBurstOnActorEvent particleBurstOnActorEvent = new ParticleBurstOnActorEvent();
		particleBurstOnActorEvent.OnDestroy();

		ParticleBurstOnSoulEvent particleBurstOnSoulEvent = new ParticleBurstOnSoulEvent();
		particleBurstOnSoulEvent.OnDestroy();

		ParticleBurstOnValkyrieEvent particleBurstOnValkyrieEvent = new ParticleBurstOnValkyrieEvent();
		particleBurstOnValkyrieEvent.OnDestroy();

		ParticleStartStopOnActorEvent particleStartStopOnActorEvent = new ParticleStartStopOnActorEvent();
		particleStartStopOnActorEvent.OnDestroy();

		ParticleStartStopOnRuneBoardEvent particleStartStopOnRuneBoardEvent = new ParticleStartStopOnRuneBoardEvent();
		particleStartStopOnRuneBoardEvent.OnDestroy();

		ParticleStartStopOnSoulEvent particleStartStopOnSoulEvent = new ParticleStartStopOnSoulEvent();
		particleStartStopOnSoulEvent.OnDestroy();

		ParticleStartStopOnValkyrieEvent particleStartStopOnValkyrieEvent = new ParticleStartStopOnValkyrieEvent();
		particleStartStopOnValkyrieEvent.OnDestroy();

		SoundOnActorEvent soundOnActorEvent = new SoundOnActorEvent();
		soundOnActorEvent.OnDestroy();

		SoundOnSoulEvent soundOnSoulEvent = new SoundOnSoulEvent();
		soundOnSoulEvent.OnDestroy();

		SoundOnValkyreEvent soundOnValkyreEvent = new SoundOnValkyreEvent();
		soundOnValkyreEvent.OnDestroy();

		SoundOnRuneBoardEvent soundOnRuneBoardEvent = new SoundOnRuneBoardEvent();
		soundOnRuneBoardEvent.OnDestroy();

		SpawnOnActorEvent spawnOnActorEvent = new SpawnOnActorEvent();
		spawnOnActorEvent.OnDestroy();

		SpineAnimationOnActorEvent spineAnimationOnActorEvent = new SpineAnimationOnActorEvent();
		spineAnimationOnActorEvent.OnDestroy();

		SpineAnimationOnSoulEvent spineAnimationOnSoulEvent = new SpineAnimationOnSoulEvent();
		spineAnimationOnSoulEvent.OnDestroy();

		SpineAnimationOnValkyrieEvent spineAnimationOnValkyrieEvent = new SpineAnimationOnValkyrieEvent();
		spineAnimationOnValkyrieEvent.OnDestroy();

		UnityAnimationOnActorEvent unityAnimationOnActorEvent = new UnityAnimationOnActorEvent();
		unityAnimationOnActorEvent.OnDestroy();

		UnityAnimationOnRuneBoardEvent unityAnimationOnRuneBoardEvent = new UnityAnimationOnRuneBoardEvent();
		unityAnimationOnRuneBoardEvent.OnDestroy();

		UnityAnimationOnSoulEvent unityAnimationOnSoulEvent = new UnityAnimationOnSoulEvent();
		unityAnimationOnSoulEvent.OnDestroy();

		UnityAnimationOnValkyrieEvent unityAnimationOnValkyrieEvent = new UnityAnimationOnValkyrieEvent();
		unityAnimationOnValkyrieEvent.OnDestroy();
		ActionOnPlayerMapEvent actionOnPlayerMapEvent = new ActionOnPlayerMapEvent();
		actionOnPlayerMapEvent.OnDestroy();

		ActionOnMapExpEvent actionOnMapExpEvent = new ActionOnMapExpEvent();
		actionOnMapExpEvent.OnDestroy();


		// Calls the FloatPriorityQueue members for Coroutine on a min-ordered queue of capacity
		// 16. The empty-named StartCoroutine only supplies a Coroutine value.
		FloatPriorityQueue<Coroutine> floatPriorityQueue = new FloatPriorityQueue<Coroutine>(16, QueueType.Min);
		var coroutine = StartCoroutine(string.Empty);
		floatPriorityQueue.Enqueue(coroutine, 1.0f);
		floatPriorityQueue.Dequeue();
		floatPriorityQueue.Peek();
		// A standalone FloatQueueItem gives Remove and the two reheapify calls an argument of the
		// nested generic type.
		var floatQueue = new FloatPriorityQueue<Coroutine>.FloatQueueItem(coroutine, 1f);
		floatPriorityQueue.Remove(floatQueue);
		floatPriorityQueue.ReheapifyUpFrom(floatQueue);
		floatPriorityQueue.ReheapifyDownFrom(floatQueue);
		floatPriorityQueue.Resize();
		floatPriorityQueue.Clear();

		CleanUpQueueBase<ActorBrain> actorManager = new CleanUpQueueBase<ActorBrain>();
		// Reading ActualLimit into an unused local references the property getter for this closed
		// type.
		var lim1 = actorManager.ActualLimit;
		actorManager.CleanUp();
		actorManager.CleanUpFirst(false);
		actorManager.Init();

		// A queue whose element is the cleanup queue itself and a queue of plain ActorBrain cover
		// two more closings over ActorBrain.
		FloatPriorityQueue<CleanUpQueueBase<ActorBrain>> floatPriorityQueue4 = new FloatPriorityQueue<CleanUpQueueBase<ActorBrain>>(1, QueueType.Min);
		floatPriorityQueue4.Enqueue(new CleanUpQueueBase<ActorBrain>(), 0f);
		floatPriorityQueue4.Dequeue();
		floatPriorityQueue4.Peek();

		FloatPriorityQueue<ActorBrain> floatPriorityQueue5 = new FloatPriorityQueue<ActorBrain>(1, QueueType.Min);
		floatPriorityQueue5.Enqueue(new ActorBrain(), 1f);
		floatPriorityQueue5.Dequeue();
		floatPriorityQueue5.Peek();

		// The same calls are repeated with pociskBrain as the element type.
		CleanUpQueueBase<pociskBrain> pocisManager = new CleanUpQueueBase<pociskBrain>();
		var lim2 = pocisManager.ActualLimit;
		pocisManager.CleanUp();
		pocisManager.CleanUpFirst(false);
		pocisManager.Init();

		FloatPriorityQueue<CleanUpQueueBase<pociskBrain>> floatPriorityQueue6 = new FloatPriorityQueue<CleanUpQueueBase<pociskBrain>>(1, QueueType.Min);
		floatPriorityQueue6.Enqueue(new CleanUpQueueBase<pociskBrain>(), 0f);
		floatPriorityQueue6.Dequeue();
		floatPriorityQueue6.Peek();

		FloatPriorityQueue<pociskBrain> floatPriorityQueue7 = new FloatPriorityQueue<pociskBrain>(1, QueueType.Min);
		floatPriorityQueue7.Enqueue(new pociskBrain(), 1f);
		floatPriorityQueue7.Dequeue();
		floatPriorityQueue7.Peek()
		    ;


		AlmostStack<DamageTableIem<ActorBrain>> stack = new AlmostStack<DamageTableIem<ActorBrain>>();
		// A real component is added because AddDmg below takes an ActorBrain instance.
		var actorBrain = gameObject.AddComponent<ActorBrain>();
		// Push, Peek and Pop run with a DamageTableIem<ActorBrain> built from null and zeros.
		stack.Push(new DamageTableIem<ActorBrain>(null, 0, 0));
		var gg = stack.Peek();
		gg = stack.Pop();

		// Held through the DamageTable<ActorBrain> base type, so AddDmg and GetTop are called on
		// that closed generic.
		DamageTable<ActorBrain> damageTable = new DamageTableActor();
		damageTable.AddDmg(actorBrain, 10);
		var gg2 = damageTable.GetTop();


		// The same stack and damage-table calls are repeated for VikingPlayer through
		// DamageTablePlayer.
		AlmostStack<DamageTableIem<VikingPlayer>> stack2 = new AlmostStack<DamageTableIem<VikingPlayer>>();
		var vikingPlayer = gameObject.AddComponent<VikingPlayer>();
		stack2.Push(new DamageTableIem<VikingPlayer>(null, 0, 0));
		var gg3 = stack2.Peek();
		gg3 = stack2.Pop();

		DamageTable<VikingPlayer> damageTable2 = new DamageTablePlayer();
		damageTable2.AddDmg(vikingPlayer, 10);
		var gg5 = damageTable2.GetTop();

	}
	void Update()
	{

	}
}
