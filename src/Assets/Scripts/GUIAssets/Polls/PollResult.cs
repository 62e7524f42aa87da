using UnityEngine;

/// <summary>What a decided poll choice does to the game.</summary>
public abstract class PollResult
{
    public virtual string Label
    {
        get { return GetType().Name; }
    }

    public abstract void ApplyResult(GameGod god);
}

/// <summary>A viking of the voted kind (archer, warrior, berserk) with the given hair comes into the level.</summary>
public class PollResultViking : PollResult
{
    public string VikingType;
    public Color HairColor;

    public override string Label
    {
        get { return VikingType; }
    }

    public VikingTypes GetVikingType()
    {
        string name = (VikingType ?? string.Empty).ToLowerInvariant();
        foreach (VikingTypes type in System.Enum.GetValues(typeof(VikingTypes)))
        {
            string typeName = type.ToString().ToLowerInvariant();
            if (name.Length > 0 && (typeName.StartsWith(name) || name.StartsWith(typeName)))
            {
                return type;
            }
        }
        return VikingTypes.Warrior;
    }

    public override void ApplyResult(GameGod god)
    {
        var container = new SimpleContainer<PossessableActorBrain>();
        god.StartCoroutine(god.SpawnViking(container, GetVikingType(), VikingSex.male, HairColor, SpawnSide.Random));
    }
}
