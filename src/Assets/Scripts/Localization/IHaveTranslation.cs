/// <summary>Something on screen that re-reads its texts or fonts when the language changes.</summary>
public interface IHaveTranslation
{
    void UpdateLocalization();
}
