using UnityEngine;

/// <summary>A hint shown in the level (a tutorial object): once shown, the director starts its champion count over.</summary>
public class HintResetCounter : MonoBehaviour, IHint
{
    public bool Used { get; set; }

    void OnEnable()
    {
        if (Used || GameGod.I == null || GameGod.I.GameDirector == null)
        {
            return;
        }
        Used = true;
        GameGod.I.GameDirector.HintResetCounter(this);
    }
}
