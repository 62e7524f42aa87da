using UnityEngine;
using Fenlemex;


//A specialization of NestedPrefabActor that loads a random VikingPrefab on Awake (i.e. meant for when there's 5+ villagers per level).
public class NestedPrefabViking : NestedPrefabActor
{
	/// <summary>
	/// The random villager is chosen before base.Awake, and any existing Instance is destroyed.
	/// This lets base build from the new Prefab.
	/// </summary>
	protected override void Awake()
	{
		VikingDefinition definition = ClanManager.Instance.GetRandomViking( VikingTypes.Villager );
		Prefab = definition.Prefab;
		if( Instance != null )
		{
			Destroy( Instance );
			_nestedPrefabInstance = null;
		}
		base.Awake();
	}

	public override void Expand()
	{
		// Only picks a random villager when no Prefab is set yet.
		if( Prefab == null )
		{
			VikingDefinition definition = ClanManager.Instance.GetRandomViking( VikingTypes.Villager );
			Prefab = definition.Prefab;
		}
		base.Expand();
	}
}
