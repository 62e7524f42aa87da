using UnityEngine;

public class bestScoreShow : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        // PlayerPrefs returns 0 when "HighScore" has never been saved, so a fresh install shows 0.
        this.GetComponent<UnityEngine.UI.Text>().text = PlayerPrefs.GetInt( "HighScore" ).ToString();
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
