using UnityEngine;

/// <summary>A range of vectors, each axis picked between Min and Max.</summary>
[System.Serializable]
public struct Range3
{
    public Vector3 Min;
    public Vector3 Max;

    public Vector3 RandomValue
    {
        get
        {
            return new Vector3(Random.Range(Min.x, Max.x), Random.Range(Min.y, Max.y), Random.Range(Min.z, Max.z));
        }
    }
}
