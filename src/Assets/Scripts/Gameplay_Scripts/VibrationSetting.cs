/// <summary>One controller rumble: motor speeds (0..1) for a duration in seconds.</summary>
[System.Serializable]
public class VibrationSetting
{
    public float Duration = .2f;
    public float LeftMotorSpeed = .5f;
    public float RightMotorSpeed = .5f;
}
