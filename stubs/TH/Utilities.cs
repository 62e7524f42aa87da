// Stand-in for the TH utilities library (TH.Utilities): the namespace only. src imports it (ReinforcementsCaller) but uses nothing from it (RandomElement there resolves to the game's own global extension); the type name is a placeholder.
namespace TH.Utilities
{
    public static class Utilities { }
}
