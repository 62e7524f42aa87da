using System;

/// <summary>A cutscene scene of the story, its title, and the story status it adds once watched.</summary>
[Serializable]
public class LevelCutscene
{
    public string title;
    public SceneField cutscene;
    public StoryStatus storyAddAfterCutscene;
}
