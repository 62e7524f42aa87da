/*
 * Start runs as a coroutine. It copies the direct children, waits DelayInFrames frames, then
 * activates one child per frame in hierarchy order. For example, a delay of 2 with three children
 * activates them two, three and four frames after Start.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DistributeActivationForRandomSpawn : MonoBehaviour
{
    public int DelayInFrames = 0;

    private List<Transform> _children = new List<Transform>();

    private IEnumerator Start()
    {
        var delay = DelayInFrames;

        foreach (Transform child in transform)
        {
            _children.Add(child);
        }

        while (delay > 0)
        {
            delay--;

            yield return null;
        }


        for (int i = 0; i < _children.Count; i++)
        {
            var child = _children[i];

            child.gameObject.SetActive(true);

            yield return null;
        }

    }
}
