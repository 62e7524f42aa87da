/*
 * Runs child waves one at a time. Start subscribes to every wave, inactive ones included, and
 * activates the first. When a wave finishes and the optional delay has passed, it is deactivated
 * and the next in hierarchy order is activated. After the last wave, the manager raises its own
 * Finished instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WavesManager : MonoBehaviour 
{
    public float WaveDelay;

    private List<Wave> _waves = new List<Wave>();
    public GenericEvent<WavesManager> Finished = new GenericEvent<WavesManager>();

    void Start()
    {
        GetComponentsInChildren(true, _waves);

        for (int i = 0; i < _waves.Count; i++)
        {
            _waves[i].Finished.Add(WaveFinished);
        }

        // Requires at least one child wave.
        _waves[0].gameObject.SetActive(true);
    }

    private void WaveFinished(Wave finishedWave)
    {
        StartCoroutine(StartNextWave(finishedWave));
    }

    private IEnumerator StartNextWave(Wave previousWave)
    {
        if (WaveDelay > 0f)
        {
            yield return new WaitForSeconds(WaveDelay);
        }

        var index = _waves.IndexOf(previousWave);
        index++;

        // The final wave is left active when the sequence ends.
        if (index >= _waves.Count)
        {
            Finished.Invoke(this);    
            yield break;
        }

        previousWave.gameObject.SetActive(false);
        _waves[index].gameObject.SetActive(true);
    }

    void Update () 
    {
		
	}
}
