using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A set of clips of one sound; one is picked at random for each play.</summary>
[CreateAssetMenu(fileName = "NewSFXClip")]
public class SFXClip : ScriptableObject
{
    public List<AudioClip> Clips = new List<AudioClip>();
    public float Volume = 1f;

    public AudioClip GetClip()
    {
        return Clips.RandomElement();
    }
}

/// <summary>A sound played through this object's AudioSource.</summary>
public class SoundEffect : MonoBehaviour
{
    public AudioSource Source;
    public AudioClip Clip;

    protected virtual void Awake()
    {
        if (Source == null)
        {
            Source = GetComponent<AudioSource>();
        }
        if (Source == null)
        {
            Source = gameObject.AddComponent<AudioSource>();
            Source.playOnAwake = false;
        }
    }

    public virtual void Play()
    {
        Play(Clip, 1f, 1f);
    }

    protected float Play(AudioClip clip, float volume, float pitch)
    {
        if (clip == null)
        {
            return 0f;
        }
        Source.clip = clip;
        Source.volume = volume;
        Source.pitch = pitch;
        Source.Play();
        return clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
    }
}

/// <summary>A pooled sound object: plays an SFXClip with a random volume and pitch, then goes back to its pool.</summary>
public class SoundEffectSFXClip : SoundEffect
{
    public SFXClip SFX;
    public Range Volume = new Range(1, 1);
    public Range Pitch = new Range(1, 1);

    public override void Play()
    {
        if (SFX == null)
        {
            return;
        }
        Play(SFX.GetClip(), SFX.Volume * Volume.RandomValue, Pitch.RandomValue);
    }

    public void PlayAndReturn(string poolName)
    {
        float length = SFX == null ? 0f : Play(SFX.GetClip(), SFX.Volume * Volume.RandomValue, Pitch.RandomValue);
        StartCoroutine(ReturnAfter(poolName, length));
    }

    private IEnumerator ReturnAfter(string poolName, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Source.Stop();
        if (GameObjectPool.I != null)
        {
            GameObjectPool.I.PoolObject(poolName, gameObject, null);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}

/// <summary>A sound with one clip set per tier (e.g. per slider progress step).</summary>
public class SoundEffectSFXClipTiered : SoundEffect
{
    public List<SFXClip> Tiers = new List<SFXClip>();

    public void PlayTiered(int tier)
    {
        if (Tiers.Count == 0)
        {
            return;
        }
        var sfx = Tiers[Mathf.Clamp(tier, 0, Tiers.Count - 1)];
        if (sfx != null)
        {
            Play(sfx.GetClip(), sfx.Volume, 1f);
        }
    }
}

/// <summary>The hit (or kill) sounds: one SFXClip per creature size, played from the "SFX" pool.</summary>
[System.Serializable]
public class HitSoundSystem
{
    public SFXClip Small;
    public SFXClip Medium;
    public SFXClip Large;

    public void Play(CreatureSize size, Vector3 position)
    {
        var sfx = size == CreatureSize.Small ? Small : size == CreatureSize.Medium ? Medium : Large;
        if (sfx == null || GameObjectPool.I == null)
        {
            return;
        }
        var go = GameObjectPool.I.GetObjectForType("SFX", true);
        if (go == null)
        {
            return;
        }
        go.transform.position = position;
        var clip = go.GetComponent<SoundEffectSFXClip>();
        if (clip != null)
        {
            clip.SFX = sfx;
            clip.PlayAndReturn("SFX");
        }
    }
}
