/*
 * Loads one module scene additively and moves each root object to a given x position while keeping
 * y and z. It takes the first Module component found on a root object, calls its Load, marks
 * itself loaded and reports through the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ModuleLoader
{
    public string SceneName;

    private Scene _scene;
    private AsyncOperation _loadingOperation;

    private List<GameObject> _rootGameObjects = new List<GameObject>(4);

    public ModuleLoader(string name)
    {
        SceneName = name;
    }

    public Module Module { get; protected set; }

    public bool IsLoaded { get; protected set; }

    public IEnumerator Load(float positionX, System.Action<ModuleLoader, Module> callback)
    {
        // When this returns early, the callback is never called and IsLoaded stays false.
        if (GameGlobals.Global.runesLoadingStarted)
        {
            Debug.Log("Tried to load module after Runes scene delayed load started.");
            yield break;
        }
        _loadingOperation = SceneManager.LoadSceneAsync(SceneName, LoadSceneMode.Additive);
        while (!_loadingOperation.isDone)
        {
            yield return null;
        }

        // Takes the newly loaded scene to be the last one in the scene list; a name mismatch is
        // only logged.
        int sceneIndex = SceneManager.sceneCount - 1;
        _scene = SceneManager.GetSceneAt(sceneIndex);

        if (_scene.name != SceneName)
        {
            Debug.LogError(_scene.name + " is different to " + SceneName);
        }

        _scene.GetRootGameObjects(_rootGameObjects);

        for (int i = 0; i < _rootGameObjects.Count; i++)
        {
            GameObject go = _rootGameObjects[i];
            Vector3 pos = go.transform.position;
            pos.x = positionX;
            go.transform.position = pos;

            // find module
            if (Module == null)
            {
                Module = go.GetComponent<Module>();
            }
        }

        // Needs at least one root object with a Module component.
        Module.Load();

        IsLoaded = true;

        callback?.Invoke(this, Module);
    }
}
