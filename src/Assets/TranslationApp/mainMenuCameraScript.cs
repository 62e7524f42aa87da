/*
 * Drives the title screen: Start hides the cursor, and each frame the camera moves along x at
 * cameraSpeed scaled to 60 fps while the music fades in by 0.01 per frame until full volume. The
 * first Enter, keypad Enter or Space press removes the menu objects and shows the tutorial; later
 * presses set fadeOutMusic, which here only stops the fade-in.
 */
using UnityEngine;

public class mainMenuCameraScript : MonoBehaviour {

	public float cameraSpeed = 0.01f;
	bool showTutorial = false;
	AudioSource audioSource;
	bool fadeOutMusic = false;
	void Start () {
		audioSource = GetComponent<AudioSource>();
		Cursor.visible = false;
	}
	void Update () {
		if (audioSource.volume < 1 && fadeOutMusic == false)
		{
			audioSource.volume += 0.01f;
		}
		transform.position += new Vector3(cameraSpeed,0,0)*Time.deltaTime*60;
				
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Space))
		{
			if (showTutorial == true)
			{
				fadeOutMusic = true;
			}
			else	
			{
				showTutorial = true;
				Destroy(GameObject.Find("logo").gameObject);
				Destroy(GameObject.Find("Start").gameObject);
				Destroy(GameObject.Find("gloryPanel"));
				Destroy(GameObject.Find("credits"));
				GameObject.Find("Canvas").transform.Find("Tutorial").gameObject.SetActive(true);
			}
		}
		

	}
}
