using UnityEngine;
using UnityEngine.UI;

public class buttonChangeSelection : MonoBehaviour , UnityEngine.EventSystems.ISelectHandler {
   
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// The EventSystem calls this when the object becomes the selected UI element. It only logs.
    /// </summary>
    public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        Debug.Log( "test" );

    }

    void OnMouseEnter()
    {
        Debug.Log( "Mouse enter" );
        
    }


}
