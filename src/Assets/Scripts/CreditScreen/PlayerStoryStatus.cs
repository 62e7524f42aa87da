/*
 * Declares a three-value enum of viking possession states.
 */
using UnityEngine;
using VikingChallenge.Storyline;

namespace StoryStatusUpdate
{
    public enum VikingPossessionState { Possessed, FreeRunning, NotOnScene }
}
