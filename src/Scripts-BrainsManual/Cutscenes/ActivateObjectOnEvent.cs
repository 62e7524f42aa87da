/*
 * On each event it receives through OnEventHandler, this sets Target active or inactive according
 * to SetActive. If Target is unset, it logs an error and changes nothing.
 */
using UnityEngine;

public class ActivateObjectOnEvent<T1,T2,T3> : OnEventHandler<T1,T2,T3>
	where T1 : MonoBehaviour, IHaveEventHub<T1,T2,T3>
	where T2 : IEventHubArgument<T3>
{
	public GameObject Target;
	public bool SetActive;

	protected override void OnEvent(T1 actor, T2 args)
	{
		if (Target == null)
		{
			Debug.LogErrorFormat("ActiavteObjectOnEvent {0} was not assigned Target",gameObject.name);
			return;
		}
		Target.SetActive(SetActive);
	}
}
