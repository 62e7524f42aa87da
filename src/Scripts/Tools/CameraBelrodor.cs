/*
 * Moves this object by Speed every frame once lobby players exist, keeping y between the global
 * ograniczenieDolne and ograniczenieGorne bounds. It registers the object as a ProCamera2D target
 * in Start and removes it when disabled.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class CameraBelrodor : MonoBehaviour
{
    public Vector3 Speed;

    // Use this for initialization
    void Start()
    {
        ProCamera2D.Instance.AddCameraTarget(transform, 1, 0.3f);
    }

    private void OnDisable()
    {
        var pc = ProCamera2D.Instance;
        if (pc != null)
            pc.RemoveCameraTarget(transform, 0);
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves while no lobby manager exists or it lists no players.
        if (LobbyPlayersManager.Instance == null || LobbyPlayersManager.Instance.LobbyPlayers.Count == 0)
            return;

        Vector3 pos = gameObject.transform.position + (Speed * Time.deltaTime);

        if (pos.y > GameGlobals.Global.ograniczenieGorne)
            pos.y = GameGlobals.Global.ograniczenieGorne;

        if (pos.y < GameGlobals.Global.ograniczenieDolne)
            pos.y = GameGlobals.Global.ograniczenieDolne;

        gameObject.transform.position = pos;
    }
}
