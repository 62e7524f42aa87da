/*
 * Finishes once every enemy reported by the camera script is dead or destroyed, checking each
 * frame after an initial delay.
 */
using UnityEngine;

public class AllEnemiesKilledCondition : ModuleCondition
{
    public float DelayChecking = 3f;
    float _timeCounter = 0f;

    public override string Name
	{
		get
		{
			return "AllEnemiesKilledCondition";
		}
	}

    protected override void Start()
    {

    }

    protected override void Update()
    {
        base.Update();

        if (IsFinished)
            return;

        // Example: with DelayChecking 3, checks start only after about three seconds of scaled
        // time.
        if (_timeCounter < DelayChecking)
        {
            _timeCounter += Time.deltaTime;
            return;
        }

        if (AreAllDead(cameraScript.I.GetAllEnemies()))
        {
            InvokeFinished();
        }
    }

    bool AreAllDead(ActorBrain[] actors)
    {
        for (int i = 0; i < actors.Length; i++)
        {
            ActorBrain actor = actors[i];
            if (actor != null && actor.IsAlive())
            {
                return false;
            }
        }

        return true;
    }
	
	/// <summary>
	/// Unlike Update, this checks at once without the delay, and it counts as finished when no
	/// camera script exists; an empty enemy list also counts as all dead.
	/// </summary>
	public bool Check()
	{
		if (cameraScript.I == null)
			return true;
		
	    return AreAllDead(cameraScript.I.GetAllEnemies());
	}
}
