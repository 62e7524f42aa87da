/*
 * After timeOut seconds from Start, raises LevelLoaded on the loading event hub without checking
 * whether loading has actually finished.
 */
using System.Collections;
using UnityEngine;

public class LoadingEventForce : MonoBehaviour
{
    public float timeOut;

    // Start is called before the first frame update
    private void Start()
    {
        StartCoroutine(MarkLoadingComplete());
    }

    private IEnumerator MarkLoadingComplete()
    {
        yield return new WaitForSeconds(timeOut);
        LoadingManagerEventHub.I.EventHub.Invoke(LoadingManagerEventHub.I,
            new EventHubArgument<LoadingManagerEvents>(LoadingManagerEvents.LevelLoaded));
    }
}
