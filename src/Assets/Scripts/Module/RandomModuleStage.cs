/*
 * Turns a scene list into one concrete stage. A random scene goes into a new SpecificModuleStage
 * with this stage as its Parent, and the chosen scene is removed from the list unless it is the
 * only one left.
 */
using System.Collections.Generic;

public class RandomModuleStage : LevelStage
{
    public List<SceneField> SceneNames;

    public LevelStage GetRandom()
    {
        var sceneName = SceneNames.RandomElement();
        
        if (SceneNames.Count > 1)
        {
            SceneNames.Remove(sceneName);
        }

        var specific = gameObject.AddComponent<SpecificModuleStage>();
        specific.scene = sceneName;
        specific.Parent = this;
        return specific;
    }

    public override string GetModuleName()
    {
        return "RandomModuleStage";
    }
}
