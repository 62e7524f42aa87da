/// <summary>
/// Event action that plays its introduction data through the IntroductionManager singleton.
/// </summary>
[System.Serializable]
public class PlayIntroductionAction : EventAction
{
    public IntroductionData Data;

    protected override void Act(EventActionArgs args = null)
    {
        IntroductionManager.I.PlayIntroduction(Data);
    }
}
