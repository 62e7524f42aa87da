/*
 * Fills the map's glory bar with the upgrade points left over after whole levels, read from the
 * global profile every frame. For example, 23 points at 10 per level gives 23 % 10 = 3, so the
 * fill is 0.3.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The glory bar of the map: the upgrade points collected towards the next rune board level.</summary>
public class MapExpSlider : MonoBehaviour, IHaveEventHub<MapExpSlider, GloryBarEventArgs, GloryBarEvents>
{
    public Image Fill;
    public int PointsPerLevel = 10;

    private readonly EventHub<MapExpSlider, GloryBarEventArgs, GloryBarEvents> _eventHub = new EventHub<MapExpSlider, GloryBarEventArgs, GloryBarEvents>();

    public EventHub<MapExpSlider, GloryBarEventArgs, GloryBarEvents> EventHub
    {
        get { return _eventHub; }
    }

    void Update()
    {
        // The PointsPerLevel check keeps the modulo and division below from running with zero.
        if (Fill == null || GameProfileManager.Instance == null || PointsPerLevel <= 0)
        {
            return;
        }
        int points = GameProfileManager.Instance.globalProfile.UpgradePoints;
        Fill.fillAmount = (points % PointsPerLevel) / (float)PointsPerLevel;
    }
}
