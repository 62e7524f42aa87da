/// <summary>
/// Carries the module being left and the one being entered.
/// </summary>
public class ModuleChangedArgs
{
    public Module Previous;
    public Module Next;

    public ModuleChangedArgs(Module previous, Module next)
    {
        Previous = previous;
        Next = next;
    }
}
