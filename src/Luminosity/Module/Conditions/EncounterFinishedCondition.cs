/// <summary>
/// Finishes when the assigned encounter raises its Finished event, which it listens to once from
/// start; its CheckHealth override does nothing.
/// </summary>
public class EncounterFinishedCondition : ModuleCondition
{
    public Encounter Encounter;

    public override string Name
    {
        get
        {
            return "EncounterFinishedCondition";
        }
    }

    protected override void Start()
    {
        Encounter.Finished.AddOneTime(EncounterFinished);
    }

    public override void CheckHealth()
    {
        
    }

    private void EncounterFinished(Encounter sender)
    {
        InvokeFinished();
    }
}
