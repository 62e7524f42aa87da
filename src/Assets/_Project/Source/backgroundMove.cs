/*
 * Scrolls six parallax background layers, each made of two sprite tiles found by child name. Every
 * frame, both tiles of a layer move by the global cameraSpeed times that layer's factor. When a
 * layer's primary tile has been off-screen long enough, it leapfrogs: the primary jumps to its
 * companion's place and the companion moves one sprite width ahead. The result is a layer that
 * keeps repeating.
 */
using UnityEngine;

public class backgroundMove : MonoBehaviour
{
    /// <summary>
    /// Primary tile of each layer. The field with a trailing 1 holds its companion tile, which is
    /// the child with _1 appended to the name.
    /// </summary>
    GameObject background0;
    GameObject background1;
    GameObject background2;
    GameObject background3;
    GameObject background4;
    GameObject background5;
    GameObject background01;
    GameObject background11;
    GameObject background21;
    GameObject background31;
    GameObject background41;
    GameObject background51;
    /// <summary>
    /// Per-layer count of frames in which the primary tile was not visible, cleared after each
    /// leapfrog.
    /// </summary>
    int falseCount1;
    int falseCount2;
    int falseCount3;
    int falseCount4;
    int falseCount5;
    int falseCount0;

    // Use this for initialization
    void Start()
    {
        // Transform.Find searches direct children by exact name. If a child is missing, Find
        // returns null and the .gameObject access throws, so all twelve children must exist.
        background1 = this.gameObject.transform.Find("background1").gameObject;
        background2 = this.gameObject.transform.Find("background2").gameObject;
        background3 = this.gameObject.transform.Find("background3").gameObject;
        background4 = this.gameObject.transform.Find("background4").gameObject;
        background5 = this.gameObject.transform.Find("background5").gameObject;
        background0 = this.gameObject.transform.Find("background0").gameObject;
        background11 = this.gameObject.transform.Find("background1_1").gameObject;
        background21 = this.gameObject.transform.Find("background2_1").gameObject;
        background31 = this.gameObject.transform.Find("background3_1").gameObject;
        background41 = this.gameObject.transform.Find("background4_1").gameObject;
        background51 = this.gameObject.transform.Find("background5_1").gameObject;
        background01 = this.gameObject.transform.Find("background0_1").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        // background1
        if (!background1.GetComponent<SpriteRenderer>().isVisible)
        {
            // isVisible is true while any camera renders the sprite, including the Scene view
            // camera in the editor. The count is not cleared when the tile becomes visible again,
            // so the eleven invisible frames needed to trigger a leapfrog need not be consecutive.
            falseCount1++;
            if (falseCount1 > 10)
            {
                falseCount1 = 0;
                // Example: with the companion at x 10 and a sprite half-width of 5, the primary
                // moves to 10 and the companion to 20. The step is always along +x, and because
                // sprite bounds ignore the transform's scale, it equals the rendered width only at
                // scale 1.
                background1.transform.position = background11.transform.position;
                background11.transform.position = new Vector3(
                        background1.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2, 0, 0)
                    + background1.transform.position;
                Debug.Log("stalo sie");
            }
        }
        // Layers 2 to 5 and layer 0 repeat the same leapfrog, each with its own tiles and counter.
        if (!background2.GetComponent<SpriteRenderer>().isVisible)
        {
            falseCount2++;
            if (falseCount2 > 10)
            {
                falseCount2 = 0;
                background2.transform.position = background21.transform.position;
                background21.transform.position = new Vector3(
                        background2.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2, 0, 0)
                    + background2.transform.position;
                Debug.Log("stalo sie");
            }
        }
        if (!background3.GetComponent<SpriteRenderer>().isVisible)
        {
            falseCount3++;
            if (falseCount3 > 10)
            {
                falseCount3 = 0;
                background3.transform.position = background31.transform.position;
                background31.transform.position = new Vector3(
                        background3.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2, 0, 0)
                    + background3.transform.position;
                Debug.Log("stalo sie");
            }
        }
        if (!background4.GetComponent<SpriteRenderer>().isVisible)
        {
            falseCount4++;
            if (falseCount4 > 10)
            {
                falseCount4 = 0;
                background4.transform.position = background41.transform.position;
                background41.transform.position = new Vector3(
                        background4.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2, 0, 0)
                    + background4.transform.position;
                Debug.Log("stalo sie");
            }
        }
        if (!background5.GetComponent<SpriteRenderer>().isVisible)
        {
            falseCount5++;
            if (falseCount5 > 10)
            {
                falseCount5 = 0;
                background5.transform.position = background51.transform.position;
                background51.transform.position = new Vector3(
                        background5.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2, 0, 0)
                    + background5.transform.position;
                Debug.Log("stalo sie");
            }
        }
        if (!background0.GetComponent<SpriteRenderer>().isVisible)
        {
            falseCount0++;
            if (falseCount0 > 10)
            {
                falseCount0 = 0;
                background0.transform.position = background01.transform.position;
                background01.transform.position = new Vector3(
                        background0.GetComponent<SpriteRenderer>().sprite.bounds.extents.x * 2, 0, 0)
                    + background0.transform.position;
                Debug.Log("stalo sie");
            }
        }

        UpdateTilePosition(background1, background11);
        UpdateTilePosition(background2, background21);
        UpdateTilePosition(background3, background31);
        UpdateTilePosition(background4, background41);
        UpdateTilePosition(background5, background51);
        UpdateTilePosition(background0, background01);

        // Multiplying deltaTime by 60 keeps speed independent of frame rate, calibrated to 60 fps.
        // At 30 fps, factor 0.45 moves 0.9 times cameraSpeed in one frame, the same per second as
        // 0.45 per frame at 60 fps. Factor 0 leaves background1 still, and background0's negative
        // factor moves it opposite to cameraSpeed.
        background1.transform.position = background1.transform.position + GameGlobals.Global.cameraSpeed * 0f * Time.deltaTime * 60;
        background2.transform.position = background2.transform.position + GameGlobals.Global.cameraSpeed * 0.19999999f * Time.deltaTime * 60;
        background3.transform.position = background3.transform.position + GameGlobals.Global.cameraSpeed * 0.45f * Time.deltaTime * 60;
        background4.transform.position = background4.transform.position + GameGlobals.Global.cameraSpeed * 0.7f * Time.deltaTime * 60;
        background5.transform.position = background5.transform.position + GameGlobals.Global.cameraSpeed * 0.9f * Time.deltaTime * 60;
        background0.transform.position = background0.transform.position + GameGlobals.Global.cameraSpeed * -0.20000005f * Time.deltaTime * 60;

        // Companion tiles get the same motion as their primaries, so after a leapfrog each pair
        // stays one sprite width apart.
        background11.transform.position = background11.transform.position + GameGlobals.Global.cameraSpeed * 0f * Time.deltaTime * 60;
        background21.transform.position = background21.transform.position + GameGlobals.Global.cameraSpeed * 0.19999999f * Time.deltaTime * 60;
        background31.transform.position = background31.transform.position + GameGlobals.Global.cameraSpeed * 0.45f * Time.deltaTime * 60;
        background41.transform.position = background41.transform.position + GameGlobals.Global.cameraSpeed * 0.7f * Time.deltaTime * 60;
        background51.transform.position = background51.transform.position + GameGlobals.Global.cameraSpeed * 0.9f * Time.deltaTime * 60;
        background01.transform.position = background01.transform.position + GameGlobals.Global.cameraSpeed * -0.20000005f * Time.deltaTime * 60;
    }
    void UpdateTilePosition(GameObject from, GameObject to, int counter = 0)
    {
    }
}
