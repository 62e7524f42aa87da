/*
 * Adds a story status to the game profile only when a named viking is found in a chosen possession
 * state. Act scans the camera's viking list for a live, visible VikingBrain whose story name
 * matches. It classifies that viking as not on scene, free running (no player) or possessed, logs
 * the result, and compares it with the configured state.
 */
using UnityEngine;

namespace StoryStatusUpdate
{
    public class SetStoryStatusIfVikingAlive : EventAction
    {

        public string VikingName;

        private VikingPossessionState _currentState;

        public VikingPossessionState state;

        public StoryStatus storyStatus;

        private ActorBrain viking;

        protected override void Act(EventActionArgs args = null)
        {
            // Cleared on each call so a viking found on an earlier call cannot carry over; if
            // several vikings match, the last one in the array wins.
            viking = null;
            var allVikings = cameraScript.I.GetAllVikings();

            for (int i = 0; i < allVikings.Length; i++)
            {
                
                if (allVikings[i] == null) continue;
                if (!allVikings[i].IsAlive()) continue;
                if (!allVikings[i].IsVisible()) continue;
                if (!(allVikings[i] is VikingBrain)) continue;

                if ((allVikings[i] as VikingBrain).StoryActorName == VikingName)
                {
                    viking = allVikings[i];
                }
            }

            if (viking == null)
            {
                _currentState = VikingPossessionState.NotOnScene;
            }
            else
            {
                if (viking.Player == null)
                {
                    _currentState = VikingPossessionState.FreeRunning;
                }
                else
                {
                    _currentState = VikingPossessionState.Possessed;
                }
            }
            
            Debug.Log("Viking "+VikingName+" state is "+_currentState);

            if (state == _currentState)
            {
                GameProfileManager.Instance.gameProfile.storyStatuses.Add(storyStatus);
            }
        }
    }
}
