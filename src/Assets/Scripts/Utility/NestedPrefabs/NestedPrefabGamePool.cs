using UnityEngine;

public class NestedPrefabGamePool : MonoBehaviour
{
    /// <summary>
    /// Prefab brany przez ten skrypt, np. barrel.prefab.
    /// </summary>
    public GameObject Prefab;

    /// <summary>
    /// Utworzona na podstawie "Prefab" instancja.
    /// </summary>
    public GameObject Instance;

    /// <summary>
    /// Empty. This class never fills Prefab or Instance itself.
    /// </summary>
    protected void Awake()
    {
    }
}
