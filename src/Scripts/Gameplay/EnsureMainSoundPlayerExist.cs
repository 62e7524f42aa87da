/*
 * Spawns the Prefab at the scene root in Awake whenever MainSoundPlayer.Instance is still null.
 */
using UnityEngine;

public class EnsureMainSoundPlayerExist : MonoBehaviour
{
    public GameObject Prefab;

    void Awake()
    {
        if (MainSoundPlayer.Instance == null)
        {
            var go = Instantiate(Prefab);
            go.transform.parent = null;
        }
    }
}
