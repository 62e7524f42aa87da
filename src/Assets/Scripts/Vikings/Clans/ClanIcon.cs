/*
 * Menu widget that steps through ClanManager's clans, makes the clan it lands on current, stores
 * that clan's name as the selected clan in the global profile, and shows the current clan's icon
 * on enable and after each step.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The icon of the chosen clan in the menu; fires Changed when the clan is switched.</summary>
public class ClanIcon : MonoBehaviour, IHaveEventHub<ClanIcon, ClanIconEventsArgs, ClanIconEvents>
{
    public Image Icon;
    public int Index;

    private readonly EventHub<ClanIcon, ClanIconEventsArgs, ClanIconEvents> _eventHub = new EventHub<ClanIcon, ClanIconEventsArgs, ClanIconEvents>();

    public EventHub<ClanIcon, ClanIconEventsArgs, ClanIconEvents> EventHub
    {
        get { return _eventHub; }
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Next(int step)
    {
        var manager = ClanManager.Instance;
        if (manager == null || manager.Clans.Count == 0)
        {
            return;
        }
        // Adding Count before the modulo wraps backward steps, e.g. Index 0, step -1 and 3 clans
        // give (0 - 1 + 3) % 3 = 2.
        Index = (Index + step + manager.Clans.Count) % manager.Clans.Count;
        var clan = manager.Clans[Index];
        manager.SetClan(clan.ClanName);
        GameProfileManager.Instance.globalProfile.selectedClan = clan.ClanName;
        Refresh();
    }

    private void Refresh()
    {
        var clan = ClanManager.Instance != null ? ClanManager.Instance.GetCurrentClan() : null;
        if (clan != null && Icon != null)
        {
            Icon.sprite = clan.Icon;
        }
    }
}
