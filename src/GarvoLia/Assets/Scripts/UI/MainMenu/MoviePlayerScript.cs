/*
 * Plays an attract video after the menu sits idle. The idle timer grows only while nothing is
 * playing. Any button or negative axis press from any Rewired player resets the timer and returns
 * to the menu. After timeOut seconds without input, the menu canvas is hidden and the video object
 * is shown.
 */
using UnityEngine;
using UnityEngine.Video;
using Rewired;

public class MoviePlayerScript : MonoBehaviour
{
    public float timeOut = 2;
    public GameObject menuCanvas;

    private VideoPlayer videoPlayer;

    private float currentTimeOut;
    private bool isPlaying;

    void Start()
    {
        // Passing true includes inactive children, which is needed because the video object stays
        // inactive until PlayMovie. The video file sits in the folder above the data folder.
        videoPlayer = GetComponentInChildren<VideoPlayer>(true);
        videoPlayer.url = Application.dataPath + "/../SteamTrailer_KickstarterCutted.MP4";
    }

    void Update()
    {
        if (!isPlaying)
        {
            currentTimeOut += Time.deltaTime;
        }

        foreach (var player in ReInput.players.AllPlayers)
        {
            if(player.GetAnyButtonDown() || player.GetAnyNegativeButtonDown())
            {
                currentTimeOut = 0;
                StopPlaying();
            }
        }

        if(currentTimeOut > timeOut && !isPlaying)
        {
            PlayMovie();
        }
    }

    [ContextMenu("Play movie")]
    public void PlayMovie()
    {
        isPlaying = true;
        menuCanvas.SetActive(false);
        videoPlayer.gameObject.SetActive(true);
    }

    [ContextMenu("Stop")]
    public void StopPlaying()
    {
        isPlaying = false;

        menuCanvas.SetActive(true);
        videoPlayer.gameObject.SetActive(false);
    }
}
