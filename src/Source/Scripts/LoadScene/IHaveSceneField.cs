/// <summary>An object naming the scenes it loads, so they can be validated.</summary>
public interface IHaveSceneField
{
    SceneField[] GetScenes();
    bool ValidateSceneField();
}
