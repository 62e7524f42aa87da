using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadStartupScene : MonoBehaviour {
    public SceneField startupScene;
    // Start is called before the first frame update
    private IEnumerator Start()
    {
        // Waits 0.4 seconds, then starts the additive load without waiting for it to finish.
        yield return new WaitForSeconds(0.4f);
        SceneManager.LoadSceneAsync(startupScene, LoadSceneMode.Additive);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
