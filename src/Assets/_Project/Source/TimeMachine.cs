using UnityEngine;

public class TimeMachine : MonoBehaviour
{
    public static TimeMachine I { get; protected set; }

    public float TimeScale { get; protected set; }

    void Awake()
    {
        // A second instance only logs and never becomes I; the first one registered stays.
        if (I != null)
        {
            Debug.LogErrorFormat("More than one TimeMachine defined in the scene.");
            return;
        }

        I = this;
    }

    void Start()
    {
        
    }

    void Update()
    {
        

    }
}
