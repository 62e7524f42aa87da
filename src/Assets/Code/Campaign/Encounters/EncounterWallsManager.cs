/*
 * Places and shows two wall objects at the left and right edges of a set of camera boundaries, and
 * hides them again through Off. Encounter start and finish call On and Off. Both On overloads do
 * nothing when given null boundaries, so the walls stay as they were.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class EncounterWallsManager : MonoBehaviour
{
    public GameObject LeftWall;
    public GameObject RightWall;
    
    public void On(ProCamera2DNumericBoundaries boundaries)
    {
        if(boundaries == null)
        {
            return;
        }
        Vector3 offset = Vector3.zero;

        Vector3 p = offset;

        // World-based: the walls go to x equal to the boundary values, with y and z at zero.
        p.x += boundaries.LeftBoundary;

        Vector3 p2 = offset;

        p2.x += boundaries.RightBoundary;
        LeftWall.transform.position = p;

        RightWall.transform.position = p2;

        LeftWall.SetActive(true);
        RightWall.SetActive(true);
    }

    public void On(Encounter encounter)
    {
        ProCamera2DTriggerBoundaries boundaries = encounter.Boundaries;

        if (boundaries == null)
        {
            return;
        }

        // Offsets are taken from the encounter's x position, with y and z zeroed. Example:
        // encounter at x 100, LeftBoundary -10 and RightBoundary 10 put the walls at x 90 and x
        // 110.
        var parentPosition = encounter.transform.position;
        parentPosition.z = 0;
        parentPosition.y = 0f;
        Vector3 offset = parentPosition;

        Vector3 p = offset;

        p.x += boundaries.LeftBoundary;

        Vector3 p2 = offset;

        p2.x += boundaries.RightBoundary;
        LeftWall.transform.position = p;

        RightWall.transform.position = p2;

        LeftWall.SetActive(true);
        RightWall.SetActive(true);
    }

    public void Off()
    {
        LeftWall.SetActive(false);
        RightWall.SetActive(false);
    }
}
