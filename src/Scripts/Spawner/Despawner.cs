/*
 * When disabled, hands its GameObject back to the spawner given to SetSpawner, if there is one.
 */
using UnityEngine;
public class Despawner : MonoBehaviour
{
    Spawner _spawner;

    public void SetSpawner(Spawner spawner)
    {
        _spawner = spawner;
    }

    void OnDisable()
    {
        if (_spawner != null)
        {
            _spawner.ReturnObject(gameObject);
        }
    }
}
