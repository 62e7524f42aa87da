/*
 * Turns command-line switches into cheat flags and lists the active ones on screen. Each argument
 * is compared, ignoring case, with the four configurable switch strings and sets at most one flag.
 * Unknown arguments, including the executable path, are ignored, and nothing here clears a flag
 * once set.
 */
using UnityEngine;
using System;

public class HandleCmdArgs : MonoBehaviour {
    public string valkiriaTimeOutMode = "-valkiriaTimeout";
    public string godMode = "-godMode";
    public string levelUnlocking = "-levelUnlocking";
    public string recording = "-recording";

    void Start () {
        var cmdArgs = Environment.GetCommandLineArgs();

        foreach (var cmdArg in cmdArgs)
        {
            if (cmdArg.ToLower().Equals(valkiriaTimeOutMode.ToLower()))
            {
                GameGlobals.Cheats.valkiriaTimeoutMode = true;
            }
            else if (cmdArg.ToLower().Equals(godMode.ToLower()))
            {
                GameGlobals.Cheats.godMode = true;
            }
            else if (cmdArg.ToLower().Equals(levelUnlocking.ToLower()))
            {
                GameGlobals.Cheats.levelUnlocking = true;
            }
            else if (cmdArg.ToLower().Equals(recording.ToLower()))
            {
                GameGlobals.Cheats.recording = true;
            }
        }

        // Start also hides the mouse cursor.
        Cursor.visible = false;
    }
	
	void Update () {
	
	}

    /// <summary>
    /// Each label has a fixed position at x 10, with the rows 20 pixels apart. With only recording
    /// on, its label still sits at y 70.
    /// </summary>
    void OnGUI()
    {
        if (GameGlobals.Cheats.valkiriaTimeoutMode)
        {
            GUI.Label(new Rect(10, 10, 200, 20), "Valkiria timeout enabled");
        }
        if (GameGlobals.Cheats.godMode)
        {
            GUI.Label(new Rect(10, 30, 200, 20), "God Mode enabled");
        }
        if (GameGlobals.Cheats.levelUnlocking)
        {
            GUI.Label(new Rect(10, 50, 200, 20), "Level unlocking enabled");
        }
        if (GameGlobals.Cheats.recording)
        {
            GUI.Label(new Rect(10, 70, 200, 20), "GIF recording enabled");
        }
    }
}
