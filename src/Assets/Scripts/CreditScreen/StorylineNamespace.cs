// The storyline namespace that PlayerStoryStatus.cs imports; the story flags themselves are StoryStatus (global).
namespace VikingChallenge.Storyline
{
}
