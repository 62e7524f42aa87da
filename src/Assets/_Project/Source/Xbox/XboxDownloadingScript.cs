/*
 * Destroys its own GameObject as soon as it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class XboxDownloadingScript : MonoBehaviour
{
    public Text label;

    void OnEnable()
    {
        Destroy(gameObject);
    }

    void OnDisable()
    {
    }
}
