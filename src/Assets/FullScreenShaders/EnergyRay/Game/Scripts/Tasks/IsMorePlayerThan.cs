/*
 * Succeeds when the lobby holds at least playerMoreOrEqual players.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	[TaskCategory("DieForValhalla")]
    public class IsMorePlayerThan : Conditional
    {
		/// <summary>
		/// Inclusive minimum. A value of 0 or less makes the check always succeed.
		/// </summary>
		public int playerMoreOrEqual;

        public override TaskStatus OnUpdate()
        {
			if(LobbyPlayersManager.Instance.LobbyPlayers.Count >= playerMoreOrEqual)
            {
				return TaskStatus.Success;
            }
			return TaskStatus.Failure;
		}
    }
}
