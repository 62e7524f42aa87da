/*
 * Gives a canvas that has no camera the Camera from the object tagged UICam, if such an object
 * exists. A canvas that already has a camera is left alone.
 */
using UnityEngine;

public class AttachRenderCameraToCanvas : MonoBehaviour {
	void Awake () {
        Canvas cnv = GetComponent<Canvas>();

        if (cnv.worldCamera == null)
        {
            GameObject camObj = GameObject.FindGameObjectWithTag("UICam"); 
            if (camObj != null)
            {
                cnv.worldCamera = camObj.GetComponent<Camera>();
            }
        }
    }
}
