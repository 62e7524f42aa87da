/*
 * Gives an actor visible feedback when it takes damage. When Master reports damage that has a
 * source, it slows the Spine animation for a while and applies a temporary material override
 * effect. It also implements IActorBrain. Pushed materials go into a priority queue, and whenever
 * an entry is removed, the highest-priority material left is restored.
 */
using System.Collections;
using System.Collections.Generic;
using Apex.DataStructures;
using Spine.Unity;
using UnityEngine;

public class DamageHighlighter : MonoBehaviour, IActorBrain
{
	[Header("Animations")]
	public SkeletonAnimation SpineSkeletonAnimation;

	public Material DamagedMaterial;
	
	public lifeBrain Master;

	protected MaterialOverrideEffect _damagedEffect;

	public float DefaultAnimationTimescale = 1;
	private FloatPriorityQueue<Material> _materialOverwrites = new FloatPriorityQueue<Material>(4, QueueType.Max);
	/// <summary>
	/// A negative value means no freeze is running, which stops the countdown.
	/// </summary>
	protected float _animationFreezeCounter = -1;
	protected EffectManager EffectManager = new EffectManager();
	private IEnumerator Start()
	{
		
		_damagedEffect = new MaterialOverrideEffect(DamagedMaterial, GameGod.I.DamagedMaterialDuration);

		yield return null;

		// The subscription and the actor assignment run one frame after Start begins, because of
		// the yield above.
		Master.Damaged.Add(DamagedHighlighter);

		EffectManager.Actor = Master.Owner;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		UpdateAnimatonFreezeCountdown(dt);

		EffectManager.Update(dt);
	}

	public void DamagedHighlighter(DamageHandler handler)
	{
		// Damage without a source triggers neither the freeze nor the highlight.
		if (handler.DamageSource == null)
		{
			return;
		}

		FreezeAnimation();

		EffectManager.ApplyEffect(_damagedEffect);
	}

	public virtual void FreezeAnimation()
	{
		_animationFreezeCounter = GameGod.I.AnimationFreezeDuration;

		SpineSkeletonAnimation.timeScale = GameGod.I.AnimationFrozenTimeScale;
	}

	private void UpdateAnimatonFreezeCountdown(float deltaTime)
	{
		if (_animationFreezeCounter < 0)
		{
			return;
		}

		_animationFreezeCounter -= deltaTime;

		// The unfreeze fires once, on the frame the counter first drops below zero.
		if (_animationFreezeCounter < 0)
		{
			UnFreezeAnimation();
		}
	}

	public void UnFreezeAnimation()
	{
		if (SpineSkeletonAnimation == null)
		{
			return;
		}

		SpineSkeletonAnimation.timeScale = DefaultAnimationTimescale;

		// Resets the speed of Spine tracks 0 to 4 as well as the skeleton's overall time scale.
		for (int i = 0; i < 4 + 1; i++)
		{
			var track = SpineSkeletonAnimation.state.GetCurrent(i);

			if (track != null)
			{
				track.TimeScale = 1f;
			}
		}
	}

	public Transform Transform
	{
		get
		{
			return transform;
		}
	}

	public GameObject GameObject
	{
		get
		{
			return gameObject;
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
	}

	public Spine.Unity.SkeletonAnimation Spine
	{
		get
		{
			return SpineSkeletonAnimation;
		}
	}

	public void PushMaterialOverwrite(Material material, float priority)
	{
		if (SpineSkeletonAnimation == null)
		{
			return;
		}

		// The pushed material shows at once whatever its priority. The queue's top material is
		// restored only when an entry is removed.
		SpineSkeletonAnimation.SetMaterialOvveride(material);

		_materialOverwrites.Enqueue(material, priority);
	}

	public void PopOrRemoveMaterialOverwrite(Material material = null)
	{
		if (_materialOverwrites.Count == 0)
		{
			Debug.LogError("Popping an empty PriorityQueue is an InvalidOperation");
			return;
		}

		Material top = _materialOverwrites.Peek().item;

		// The top entry is dequeued directly. Any other match is removed by comparison, and with
		// the default null argument the entries matching null are the ones removed.
		if(top == material)
		{
			_materialOverwrites.Dequeue();
		}
		else
		{
			_materialOverwrites.Remove(i => i.item == material);
		}

		if (_materialOverwrites.Count > 0)
		{
			top = _materialOverwrites.Peek().item;

			SpineSkeletonAnimation.SetMaterialOvveride(top);
		}
		else
		{
			// With no overrides left, the skeleton returns to its normal material.
			SpineSkeletonAnimation.ResetOvverideMaterial();
		}
	}

	public float GetDropChanceModificator()
	{
		return 1f;
	}
}
