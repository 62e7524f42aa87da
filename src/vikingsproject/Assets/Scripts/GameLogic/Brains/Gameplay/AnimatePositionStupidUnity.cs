using UnityEngine;

/// <summary>Moves its object back and forth between two local positions while enabled (Unity animations can't be relative).</summary>
public class AnimatePositionStupidUnity : MonoBehaviour
{
    public Vector3 From;
    public Vector3 To;
    public float Duration = 0.5f;

    float _time;

    void OnEnable()
    {
        _time = 0;
        transform.localPosition = From;
    }

    void Update()
    {
        _time += Time.deltaTime;
        var t = Duration > 0 ? Mathf.PingPong(_time / Duration, 1f) : 1f;
        transform.localPosition = Vector3.Lerp(From, To, t);
    }

    void OnDisable()
    {
        transform.localPosition = From;
    }
}
