using System;

/// <summary>A named story flag a game slot collects (met a character, saw a cutscene, ...). Stored by its name.</summary>
[Serializable]
public class StoryStatus
{
    public string name;

    public StoryStatus()
    {
    }

    public StoryStatus(string name)
    {
        this.name = name;
    }

    public static implicit operator string(StoryStatus status)
    {
        return status != null ? status.name : null;
    }

    public static implicit operator StoryStatus(string name)
    {
        return new StoryStatus(name);
    }

    public override string ToString()
    {
        return name;
    }
}
