/// <summary>
/// Adds nothing to PlaySoundAction; it behaves exactly like its base class.
/// </summary>
public class SoundAction : PlaySoundAction
{
}
