/*
 * Sends this object's ReinforcementData to GameGod when the timing box fires its callback. The
 * inspector's duration, delay and wave count go into the box once, at Start, and each frame's
 * delta time drives it. When enabled, a random viking player's possessed actor, or else its
 * valkyrie's actor, is passed as the target.
 */
using TH.Utilities;
using UnityEngine;

public class ReinforcementsCaller : MonoBehaviour
{
    public ReinforcementData ReinforcementData;

    [Tooltip("After this many seconds caller turns itself off.")]
    public float Duration = -1;
    public float Delay = -1;

    public int Waves = 1;

	public bool PlayerAsThreatOnStart = true;

    ReinforcementsCallerBlackBox _box = new ReinforcementsCallerBlackBox();

    void Start()
    {
        // These values are copied once, so inspector changes made after Start do not reach the
        // box.
        _box.Duration = Duration;
        _box.Delay = Delay;
        _box.Waves = Waves;
        _box.Callback = Call;
        _box.Start();
    }

    void Update()
    {
        _box.Update(Time.deltaTime);
    }

    private void Call()
    {
		ActorBrain target = null;
		// With the flag off, the target stays null and the reinforcements are called without one.
		if (PlayerAsThreatOnStart)
		{
			VikingPlayer p = GameplayPlayersManager.Instance.VikingPlayers.RandomElement();
			// A player that possesses nothing is represented by its valkyrie's actor.
			if (p.Possessed != null)
			{
				target = p.Possessed;
			}
			else
			{
				target = p.Valkyrie.Actor;
			}
		}
        GameGod.I.CallForReinforcmentsDistributed(this.ReinforcementData, target, null, null, null);
    }
}
