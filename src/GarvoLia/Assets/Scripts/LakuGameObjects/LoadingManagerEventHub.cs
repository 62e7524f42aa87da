using UnityEngine;

public class LoadingManagerEventHub : MonoBehaviour, IHaveEventHub<LoadingManagerEventHub, EventHubArgument<LoadingManagerEvents>, LoadingManagerEvents> {
	public static LoadingManagerEventHub I;
	public EventHub<LoadingManagerEventHub, EventHubArgument<LoadingManagerEvents>, LoadingManagerEvents> GameGodEventsHub = new EventHub<LoadingManagerEventHub, EventHubArgument<LoadingManagerEvents>, LoadingManagerEvents> ();

	public virtual EventHub<LoadingManagerEventHub, EventHubArgument<LoadingManagerEvents>, LoadingManagerEvents> EventHub {
		get {
			return GameGodEventsHub;
		}
	}

	/// <summary>
	/// Every instance registers with the resolver. Only the first becomes I; later ones only log an
	/// error.
	/// </summary>
	void Awake() {
		GlobalEventHubResolver.I.RegisterEventHub<LoadingManagerEventHub>(this);
		if (I == null) {
			I = this;
		} else {
			Debug.LogError ("another instance of LoadingManagerEventHub on scene");
		}
	}
	void OnDestroy() {
		if (I == this) {
			I = null;
		}
	}
}
