/*
 * A stage whose module is already present in the scene. It always reports itself loaded, returns
 * StartingModule, and its Load calls back immediately without a loader, ignoring the position.
 */
using System;
using UnityEngine;

public class StartingStage : LevelStage
{
    public Module StartingModule;

    public override bool IsLoaded
    {
        get { return true; }
        protected set { }
    }

    public override Module Module
    {
        get { return StartingModule; }
        protected set { }
    }

    public override void Load(float position, Action<ModuleLoader, Module> callback)
    {
        callback(null, StartingModule);
    }

    public override string GetModuleName()
    {
        return Module.name;
    }
    
}
