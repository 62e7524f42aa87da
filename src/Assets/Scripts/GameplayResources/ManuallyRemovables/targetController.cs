/*
 * Moves a target marker with both the mouse and a second pair of input axes. On each frame a mouse
 * movement snaps the marker to the cursor. Then the Horizontal2 and Vertical2 axes nudge it at 6
 * units per second, with an extra rightward drift when targetFallowsCam is set. The result is
 * clamped to GameGlobals' upper, lower and left limits.
 */
using UnityEngine;

public class targetController : MonoBehaviour
{
       Vector3 screenPoint;
       public bool targetFallowsCam;
       Vector3 previousMousePos = Vector3.zero;
	void Start ()
    {
        Cursor.visible = true;   // Unity musi miec cursor pokazany, bo inaczej nie bedzie dzialal crosshair
        previousMousePos = Input.mousePosition;   // Jak gracz ruszy myszka, to zmieniamy pozycje
    }

	// Update is called once per frame
	void Update ()
    {
        {
            if (previousMousePos != Input.mousePosition)   // Jak gracz ruszy myszka, to zmieniamy pozycje
            {
                // Reusing the object's own screen depth makes ScreenToWorldPoint keep the object
                // at the same distance from the camera.
                screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);
                var mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
                var worldPos = Camera.main.ScreenToWorldPoint(mousePos);
                gameObject.transform.position = worldPos;
                previousMousePos = Input.mousePosition;
            }
            
            float h = Input.GetAxis("Horizontal2");
            float v = Input.GetAxis("Vertical2");

            Vector3 getpos;
            if (targetFallowsCam)
            {
                // The drift adds 0.02 units per frame without deltaTime scaling, for example 1.2
                // units per second at 60 frames per second.
                getpos = gameObject.transform.position + (new Vector3(h, v, 0)) * 6f * Time.deltaTime + (new Vector3(0.02f,0f,0f));
            }
            else
            {
                getpos = gameObject.transform.position + (new Vector3(h, v, 0)) * 6f * Time.deltaTime;
            }

            if (getpos.y > GameGlobals.Global.ograniczenieGorne)
            {
                getpos.y = GameGlobals.Global.ograniczenieGorne;
            }
            if (getpos.y < GameGlobals.Global.ograniczenieDolne)
            {
                getpos.y = GameGlobals.Global.ograniczenieDolne;
            }
            // Only the left edge bounds x.
            if (getpos.x < GameGlobals.Global.ograniczenieLewe)
            {
                getpos.x = GameGlobals.Global.ograniczenieLewe;
            }

            gameObject.transform.position = getpos;
        }
    }   
}
