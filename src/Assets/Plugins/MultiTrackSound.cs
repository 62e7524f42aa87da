/*
 * Describes a layered sound as an asset whose clip list maps by index onto the AudioSources of a
 * MultiAudioSource. startVolume is applied when the clips are assigned, and volume is the level a
 * fade-in reaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "MultiTrackSound", menuName = "MultiTrackSound", order = 1)]
public class MultiTrackSound : ScriptableObject
{
    public string bundleName;
    public List<AudioClipDefinition> clips;
}

[Serializable]
public class AudioClipDefinition
{
    public AudioClip clip;

    [Range(0f, 1f)]
    public float startVolume;

    [Range(0f, 1f)]
    public float volume;
}
