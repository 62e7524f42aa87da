using UnityEngine.UI;

/// <summary>The game's Text that can be told to rebuild at once after its font changed.</summary>
public class MonsterText : Text
{
    public void ForceSetDirty()
    {
        SetAllDirty();
    }
}
