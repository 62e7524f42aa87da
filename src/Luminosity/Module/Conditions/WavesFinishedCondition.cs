/// <summary>
/// Finishes when the assigned waves manager raises its Finished event, which it listens to once
/// from start.
/// </summary>
public class WavesFinishedCondition : ModuleCondition
{
    public WavesManager WavesManager;

    public override string Name
    {
        get
        {
            return "WavesFinishedCondition";
        }
    }

    protected override void Start()
    {
        WavesManager.Finished.AddOneTime(WavesManagerFinishd);
    }

    private void WavesManagerFinishd(WavesManager sender)
    {
        InvokeFinished();
    }
}
