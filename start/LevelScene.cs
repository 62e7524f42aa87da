// The level scene: built from the first commit's gameplay components as the level's scene file would hold them.
using UnityEngine;

public static class LevelScene
{
    public const string Name = "Level_01";

    public static void Build()
    {
        Scenes.Make<GlobalEventHubResolver>("GlobalEventHubResolver");
        Scenes.Make<LoadingManagerEventHub>("LoadingManagerEventHub");
        Scenes.Make<LoadingEventForce>("LoadingEventForce").timeOut = 0.5f;
    }
}
