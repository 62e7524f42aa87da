/*
 * Persistent singleton holding the clan list and the chosen clan; callers ask it for the current
 * clan's vikings, either at random or by kind and sex. If no clan was chosen, or the chosen name
 * matched nothing, the first listed clan stands in. The fallback clan is used when the list is
 * empty, and also for vikings the current clan lacks.
 */
using System.Collections.Generic;
using ClansTools;
using UnityEngine;

/// <summary>The clan chosen in the menu; answers which vikings can be spawned, falling back to the fallback clan.</summary>
public class ClanManager : MonoBehaviour
{
    public static ClanManager Instance;

    public List<ClanDefinitonsData> Clans = new List<ClanDefinitonsData>();
    public ClanDefinitonsData FallbackClan;

    private ClanDefinitonsData _current;

    void Awake()
    {
        // A later duplicate destroys its own object, so the first instance and its chosen clan
        // survive scene loads.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetClan(string clanName)
    {
        // Cleared first, so an unknown name leaves no clan chosen; the loop does not stop at a
        // match, so when several clans match, the last one wins.
        _current = null;
        for (int i = 0; i < Clans.Count; i++)
        {
            if (Clans[i].ClanName == clanName || Clans[i].name == clanName)
            {
                _current = Clans[i];
            }
        }
    }

    public ClanDefinitonsData GetCurrentClan()
    {
        if (_current != null)
        {
            return _current;
        }
        return Clans.Count > 0 ? Clans[0] : FallbackClan;
    }

    public List<VikingDefinition> GetClanVikings()
    {
        var clan = GetCurrentClan();
        // Returns the clan's own list, so any change a caller makes alters the asset; a new empty
        // list is returned only when there is no clan at all.
        return clan != null ? clan.Vikings : new List<VikingDefinition>();
    }

    public VikingDefinition GetRandomViking()
    {
        var vikings = GetClanVikings();
        return vikings.Count > 0 ? vikings[Random.Range(0, vikings.Count)] : null;
    }

    public VikingDefinition GetRandomViking(VikingTypes except)
    {
        var candidates = new List<VikingDefinition>();
        foreach (var viking in GetClanVikings())
        {
            if (viking.Type != except)
            {
                candidates.Add(viking);
            }
        }
        return candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
    }

    public VikingDefinition GetSpecificViking(VikingTypes type, VikingSex sex)
    {
        ClanDefinitonsData clan;
        return GetSpecificViking(type, sex, out clan);
    }

    /// <summary>The viking from the current clan, else from the fallback clan; tells which clan it came from.</summary>
    public VikingDefinition GetSpecificViking(VikingTypes type, VikingSex sex, out ClanDefinitonsData clan)
    {
        clan = GetCurrentClan();
        var viking = clan != null ? clan.Find(type, sex) : null;
        if (viking == null && FallbackClan != null)
        {
            clan = FallbackClan;
            viking = FallbackClan.Find(type, sex);
        }
        return viking;
    }
}
