/*
 * Keeps one reachable instance that, while the recording cheat flag is set, adds the current game
 * time to SavedMoments each time Save is called; otherwise Save does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Marks highlight moments for the recording (replay) feature, when the recording cheat is on.</summary>
public class RecorderAdder : MonoBehaviour
{
    public static RecorderAdder I { get; private set; }

    public static bool Exist { get { return I != null; } }

    public List<float> SavedMoments = new List<float>();

    protected void Awake()
    {
        // The instance that woke most recently takes I.
        I = this;
    }

    protected void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }

    public void Save()
    {
        if (!GameGlobals.Cheats.recording)
        {
            return;
        }
        SavedMoments.Add(Time.time);
        Debug.LogFormat("RecorderAdder: highlight saved at {0:0.00}s", Time.time);
    }
}
