/*
 * The base for one slot in a level. It keeps a ModuleLoader that loads the module named by the
 * subclass at a given x, and it exposes that loader's Module and IsLoaded. Stages created by a
 * random stage point back to it through Parent, so processing after a load is handed to the
 * parent's ProcessChildLoadedModule. Subclasses may override the getters or Load to skip the
 * loader entirely.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public abstract class LevelStage : MonoBehaviour
{
    protected ModuleLoader _moduleLoader;

    public virtual bool IsLoaded
    {
        get { return _moduleLoader != null && _moduleLoader.IsLoaded; }
        // The setters are empty, so assigning has no effect and the values always come from the
        // loader.
        protected set { }
    }

    public virtual Module Module
    {
        get { return _moduleLoader != null ? _moduleLoader.Module : null; }
        protected set { }
    }

    [HideInInspector]
    public LevelStage Parent;

    public abstract string GetModuleName();

    public virtual void Load(float position, Action<ModuleLoader, Module> callback)
    {
        // A Unity object compares equal to null once it has been destroyed, so a destroyed stage
        // does nothing.
        if (this == null)
            return;

        // A loader that has finished is reused and the callback fires immediately. Otherwise a new
        // loader replaces any unfinished one.
        if (_moduleLoader != null && _moduleLoader.IsLoaded)
        {
            callback(_moduleLoader, _moduleLoader.Module);
            return;
        }

        _moduleLoader = new ModuleLoader(GetModuleName());
        StartCoroutine(_moduleLoader.Load(position, callback));
    }

    public virtual IEnumerator LoadSynchronously(float position, Action<ModuleLoader, Module> callback)
    {
        if (this == null)
            yield break;

        var moduleName = GetModuleName();
        if (_moduleLoader != null && _moduleLoader.IsLoaded)
        {
            // Unlike Load, this version accepts a null callback.
            if (callback != null)
            {
                callback(_moduleLoader, _moduleLoader.Module);
            }

            yield break;
        }

        _moduleLoader = new ModuleLoader(moduleName);
        
        // An inactive GameObject is only logged, and loading continues.
        if(!gameObject.activeInHierarchy)
        {
            Debug.LogErrorFormat("Stage: {0} is probably not added to the scene. Fix it!", moduleName);
        }

        yield return StartCoroutine(_moduleLoader.Load(position, callback));
    }

    public virtual void ProcessLoadedModule(Level level)
    {
        if (Parent != null)
        {
            Parent.ProcessChildLoadedModule(level, Module);
        }
    }

    /// <summary>
    /// Empty here. Parent stages override it to act on a child's loaded module.
    /// </summary>
    public virtual void ProcessChildLoadedModule(Level level, Module module)
    {
    }
}
