// Stand-in for DOTween (DG.Tweening): the namespace only. src imports it (PauseMenuScript) but calls nothing from it.
namespace DG.Tweening
{
    public static class DOTween { }
}
