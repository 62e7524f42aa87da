// Stand-in for I2 Localization (I2.Loc): the namespace only. src imports it (PauseMenuScript) but calls nothing from it; the game localises through its own LocalizationDictionary.
namespace I2.Loc
{
    public static class LocalizationManager { }
}
