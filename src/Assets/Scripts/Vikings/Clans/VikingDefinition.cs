using UnityEngine;

/// <summary>A viking of a clan: its kind, sex and the prefab spawned for it.</summary>
[System.Serializable]
public class VikingDefinition
{
    public string Name;
    public VikingTypes Type;
    public VikingSex Sex;
    public GameObject Prefab;
    public string SkinName;
    public Sprite Icon;
}
