/// <summary>The hue/saturation/brightness ranges a player colour's beards are drawn from.</summary>
[System.Serializable]
public class VikingColorHSV
{
    public PlayerColorType type;
    public Range H = new Range(0f, 1f);
    public Range S = new Range(0f, 1f);
    public Range B = new Range(0f, 1f);
}
