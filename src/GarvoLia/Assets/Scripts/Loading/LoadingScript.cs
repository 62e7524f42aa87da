/*
 * A loading screen that blocks input and shows a random localized hint. After delayBefore, it
 * loads the target level additively with activation held back. Update waits for the load to reach
 * 0.9, then ActivateScene waits delayAfter and lets the scene activate. It then removes this
 * screen's AudioListener and turns on loadingEventGo once both event hubs exist.
 * SwitchToLoadedScene ends the screen and unblocks input.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Rewired;
using UnityEngine.UI;

public class LoadingScript : MonoBehaviour {

    public Text hintLabel;
    public RandomTextScriptableObj textList;
    
    private const string LOADING_LEVEL_KEY = "Loading Level";
    /// <summary>
    /// The field is static, so Start resets it to null before loading; otherwise Update could act
    /// on an earlier load.
    /// </summary>
    private static AsyncOperation operation;
    private bool finishing = false;

    public float delayBefore = 2;
    public float delayAfter = 2;

    public GameObject loadingEventGo;

    void Start()
    {
        //BlockInput
        GameGlobals.Global.blockUserInputLoading = true;
        GameGlobals.Global.blockUserInputPause = false;
        GameGlobals.Global.blockUserInputCinematic = false;

        hintLabel.text = LocalizationDictionary.I.Get(textList.randomText);

        if (GameObjectPool.I != null)
        {
            GameObjectPool.I.InvokeAboutToUnloadTheScene();
        }       

        operation = null;
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        yield return new WaitForSeconds(delayBefore);

        operation = SceneManager.LoadSceneAsync(GameGlobals.CustomSceneManager.levelToLoadWithLoading, LoadSceneMode.Additive);
        operation.allowSceneActivation = false;
    }

    void Update()
    {
        if (operation == null)
        {
            return;
        }
        if (finishing)
        {
            return;
        }
        // While activation is disabled, Unity holds progress at 0.9. The finishing flag makes sure
        // ActivateScene is started only once.
        if (operation.progress >= 0.9f)
        {
            StartCoroutine(ActivateScene());
            finishing = true;
        }
    }

    IEnumerator ActivateScene()
    {
        yield return new WaitForSeconds(delayAfter);

        operation.allowSceneActivation = true;
        yield return operation;

        AudioListener listener = gameObject.GetComponentInChildren<AudioListener>();
        if (listener != null)
        {
            GameObject.Destroy(listener);
        }

        // Waits for the loaded scene's LoadingManagerEventHub and the resolver to exist before
        // enabling loadingEventGo.
        while(LoadingManagerEventHub.I == null || GlobalEventHubResolver.I == null)
        {
            yield return null;
        }

        loadingEventGo.SetActive(true);
    }

    public void SwitchToLoadedScene()
    {
        GameObject.Destroy(gameObject);
        GameGlobals.Global.blockUserInputLoading = false;      
    }
}
