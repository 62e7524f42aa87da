/// <summary>Spine animation tracks of an actor: walking and actions below, effect overlays (going berserk) on top.</summary>
public enum spine_track
{
    TRACK_WALK = 0,
    TRACK_EFFECTS = 3
}
