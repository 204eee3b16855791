using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named clips through this object's AudioSource.
/// </summary>
public class Sound : MonoBehaviour
{
    public static Sound Instance;

    [SerializeField] private List<AudioClip> _clips = new List<AudioClip>();

    private AudioSource _source;

    private void Awake()
    {
        if (Instance == null)
        {
            // The first instance to wake keeps the slot.
            Instance = this;
        }
        _source = GetComponent<AudioSource>();
    }

    public static void Play(string clipName, float volume, float pitch)
    {
        AudioClip clip = Instance._clips.Find(c => c.name == clipName);
        if (clip == null)
            return;

        Instance._source.pitch = pitch;
        Instance._source.PlayOneShot(clip, volume);
    }
}
