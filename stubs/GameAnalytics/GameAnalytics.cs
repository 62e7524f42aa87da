// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): the namespace only. src imports it (LevelManager) but calls nothing from it.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics { }
}
