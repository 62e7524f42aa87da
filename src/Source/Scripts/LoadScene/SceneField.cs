/*
 * A scene name serialized from the inspector. It converts implicitly to a string and compares
 * equal by name.
 */
using System;
using UnityEngine;

/// <summary>A scene reference set in the inspector; passed where a scene name is wanted.</summary>
[Serializable]
public class SceneField
{
    [SerializeField]
    private string sceneName = "";

    public SceneField() { }

    /// <summary>
    /// Lets code build a field from a known scene name without the inspector.
    /// </summary>
    public SceneField(string sceneName)
    {
        this.sceneName = sceneName;
    }

    public string SceneName
    {
        get { return sceneName; }
    }

    public static implicit operator string(SceneField sceneField)
    {
        // Converting a null SceneField throws, since SceneName is read on it.
        return sceneField.SceneName;
    }

    public void Validate()
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("SceneField has no scene set");
        }
    }

    public override bool Equals(object obj)
    {
        var other = obj as SceneField;
        // Two fields are equal when their names match, whatever their instances. GetHashCode
        // hashes the same name.
        return other != null && other.sceneName == sceneName;
    }

    public override int GetHashCode()
    {
        return sceneName.GetHashCode();
    }
}
