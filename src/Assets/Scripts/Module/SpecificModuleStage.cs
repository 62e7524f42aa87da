/*
 * A stage for a single module scene. The SceneField supplies the module name, which ToString
 * appends when it is not empty.
 */
using System;
using UnityEngine;

public class SpecificModuleStage : LevelStage
{
    public SceneField scene;

    public override string GetModuleName()
    {
        return scene;
    }

    public override string ToString()
    {
        if (!String.IsNullOrEmpty(GetModuleName()))
        {
            return base.ToString() + GetModuleName();
        }
        else
        {
            return base.ToString();
        }
    }
}
